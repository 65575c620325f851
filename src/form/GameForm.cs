using kairo.unity.ui;
using kairo.unity.surface;
using main;
using surface;

namespace form {

	/// <summary>ゲームのメイン画面（拠点）：各メニューと出撃の入り口</summary>
	public class GameForm : MyFormBase {
		private const int TOUCH_MENU_SELECT = 0x30000;

		private const int MENU_RANK = 8;
		private const int MENU_GAKKOU = 4;
		/// <summary>メニュー項目ごとに開く SubForm の種類（-1 は SubForm 以外）</summary>
		private static readonly int[] MENU_SUBFORMS = {
			SubForm.TYPE_MAPGROUP_LIST, SubForm.TYPE_MENU_RESIDENT, SubForm.TYPE_MENU_SHOP, SubForm.TYPE_MENU_OTHER,
			-1, SubForm.TYPE_TAKARABAKO_LIST, SubForm.TYPE_SYUGYOU_LIST, SubForm.TYPE_ZISSEKI, -1,
		};
		private static readonly string[] MENU_NAMES = { "出击", "斗士", "商店", "其他", "学校", "宝箱", "修行", "成就", "排名" };
		/// <summary>月額課金のログインボーナス（点券）</summary>
		private const int LOGIN_BONUS_MEDAL = 50;

		private int selMenu_;

		public GameForm() : base(FormId.GAME) {
		}

		public override bool Init() {
			base.Init();
			SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[0], null, null);
			dialog_ = null;
			SetTouchValue(0x60000, GetTouchValue(0x60000, 0));
			// 新しいゲーム：名前と最初の斗士を決める
			if (apdat_.newGame_) {
				apdat_.newGame_ = false;
				dialog_ = new SubForm(SubForm.TYPE_NEW_GAME);
				return Push(dialog_);
			}
			// 中断した戦闘（save_.bins[12]）があれば再開する
			if (apdat_.save_.bins[AppData.SAVEB_BATTLE] != null && apdat_.save_.bins[AppData.SAVEB_BATTLE].Length > 0) {
				return Push(BattleForm((int)apdat_.save_.ints[19]));
			}
			// ログインボーナスは Update で日付が進んでから確認する
			return true;
		}

		public override bool Resume() {
			base.Resume();
			SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[0], null, null);
			return true;
		}

		public override bool Update() {
			base.Update();
			apdat_.Update(1);
			if (dialog_ != null) {
				SubForm sub = dialog_;
				dialog_ = null;
				// マップを選んで出撃：マップグループの種類で戦闘画面を選ぶ
				if (sub.type_ == SubForm.TYPE_MAPGROUP_LIST && sub.result_ != -1) {
					apdat_.save_.ints[19] = sub.result_;
					return Push(BattleForm(sub.result_));
				}
				// 名前と最初の斗士が決まった新しいゲームを保存する（SubForm 55 は閉じても自動保存しない）
				if (sub.type_ == SubForm.TYPE_NEW_GAME) {
					system.BririlinService.GetInstance().SaveAll();
				}
				return true;
			}
			if (CheckLoginBonus()) {
				return true;
			}
			if (canvas_.CheckKeyRepeat(KEY_UP)) {
				selMenu_ = (selMenu_ - 1 + MENU_NAMES.Length) % MENU_NAMES.Length;
			}
			if (canvas_.CheckKeyRepeat(KEY_DOWN)) {
				selMenu_ = (selMenu_ + 1) % MENU_NAMES.Length;
			}
			if (canvas_.CheckKeyPulse(KEY_DECIDE)) {
				if (selMenu_ == MENU_GAKKOU) {
					return Push(new GakkouForm());
				}
				if (selMenu_ == MENU_RANK) {
					return Push(new RankForm());
				}
				dialog_ = new SubForm(MENU_SUBFORMS[selMenu_]);
				return Push(dialog_);
			}
			return true;
		}

		/// <summary>マップのグループが特殊なら団体戦、そうでなければステージの戦闘</summary>
		private MyFormBase BattleForm(int map) {
			if (apdat_.mapData_[map].GetMapGroupData().type_ == data.MapGroupData.TYPE_SPECIAL) {
				return apdat_.frmDantaisen_;
			}
			return apdat_.frmStage_;
		}

		/// <summary>月額課金中なら一日一回ログインボーナスを渡す</summary>
		private bool CheckLoginBonus() {
			if (!apdat_.IsSubscriptionBonus() || (long)apdat_.save_.lngs[3] == (long)apdat_.save_.lngs[2]) {
				return false;
			}
			apdat_.save_.lngs[3] = apdat_.save_.lngs[2];
			apdat_.AddMedal(LOGIN_BONUS_MEDAL, 0);
			system.BririlinService.GetInstance().SaveAll();
			SubForm sub = new SubForm(SubForm.TYPE_GETSUGAKU_LOGIN_BONUS);
			sub.value1_ = LOGIN_BONUS_MEDAL;
			return Push(sub);
		}

		public override void Draw(Graphics g) {
			base.Draw(g);
			if (apdat_.stageMap_ != null && formMan_.GetTopForm() != this && formMan_.GetTopForm() is StageForm) {
				return;
			}
			DrawFullScreenTitle(g, LT("放学后格斗俱乐部"));
			AppData.DrawString(g, system.friend.MyFriend.GetInstance().GetFriendName(), 8, 40, AppData.COLOR_WHITE, 0, 10);
			AppData.DrawString(g, LT("金钱") + " " + Unit((long)apdat_.save_.lngs[0], true), 8, 54, AppData.COLOR_WHITE, 0, 10);
			AppData.DrawString(g, LT("体力") + " " + apdat_.GetStamina() + "/" + apdat_.GetStaminaMax(), 8, 68, AppData.COLOR_WHITE, 0, 10);
			AppData.DrawString(g, LT("点券") + " " + apdat_.GetMedal(), 8, 82, AppData.COLOR_WHITE, 0, 10);
			for (int i = 0; i < MENU_NAMES.Length; i++) {
				int y = 96 + i * 20;
				AppData.DrawMenuBox(g, 60, y, 120, 18, selMenu_ == i, false);
				AppData.DrawString(g, LT(MENU_NAMES[i]), 120, y + 9, AppData.COLOR_BLACK, 1, 10);
				GameView.AddTouch(g, 2, 60, y, 120, 18, TOUCH_MENU_SELECT | i, TouchOption.Create(0));
			}
		}

		public override int GetTouchValue(int type, int index) {
			if ((type & unchecked((int)0xFFFF0000)) == TOUCH_MENU_SELECT) {
				return selMenu_;
			}
			return base.GetTouchValue(type, index);
		}

		public override void SetTouchValue(int type, int value) {
			if ((type & unchecked((int)0xFFFF0000)) == TOUCH_MENU_SELECT) {
				selMenu_ = value;
				canvas_.KeyClick(KEY_DECIDE);
				return;
			}
			base.SetTouchValue(type, value);
		}

		/// <summary>拠点はオフスクリーンを持たないので、画質の形式も描き直すものもない</summary>
		public void SetRenderTextureFormat(Image.Format format) {
		}

		public void ResetOffscreen() {
		}
	}
}
