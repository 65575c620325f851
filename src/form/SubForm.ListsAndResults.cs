using System;
using java.lang;
using java.util;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using game;
using main;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		// GameView から保存画面を開く番号
		public const int SAVE = TYPE_SAVE;

		// デバッグ画面から開く種類
		public enum Form
		{
			TIME = TYPE_DEBUG_TIMEADVANCE,
			RESULT = TYPE_STAGE_RESULT,
			NEW_SHINKA = TYPE_HONBU_LEVEL_UP,
			NEW_CHARACTER = TYPE_NEW_RESIDENT,
			GET_ITEM = TYPE_ITEM_GET,
			NEW_SKILL = TYPE_ITEM_SKILL_OBOETA,
			NEW_NOUYOKU = TYPE_ITEM_NOURYOKU_OBOETA,
		}

		/// <summary>
		/// Init の続き。メニューとリストの中身を作る。
		/// </summary>
		private bool Init2()
		{
			if (type_ == TYPE_MENU_RESIDENT) {
				for (int i = MENU_RESIDENT_00; i <= MENU_RESIDENT_05; i++) AddMenu(i, 0);
			}
			else if (type_ == TYPE_MENU_SHOP) {
				for (int i = MENU_SHOP_TICKET; i <= MENU_SHOP_RECYCLE; i++) AddMenu(i, 0);
			}
			else if (type_ == TYPE_MENU_OTHER) {
				for (int i = MENU_MENU_00; i <= MENU_MENU_05; i++) AddMenu(i, 0);
			}
			else if (type_ == TYPE_MENU_TYUUDAN) {
				AddMenu(MENU_BATTLE_00, 0);
				AddMenu(MENU_BATTLE_01, 0);
				AddMenu(MENU_MENU_02, 0);
				AddMenu(MENU_MENU_03, 0);
			}
			else if (type_ == TYPE_CONFIRM_CELL || type_ == TYPE_CONFIRM_CONTINUE || type_ == TYPE_TICKET_TARINAI || type_ == TYPE_CONFIRM_STAMINA_KAIHUKU || type_ == TYPE_CONFIRM_RESIDENT_BOX_KAKUTYOU) {
				selectButtons_ = StringUtil.Split(BUTTONSTR_HAI_IIE, "\t");
			}
			else if (type_ == TYPE_NEW_GAME) {
				// 最初に選べるキャラ
				ary1_ = new Vector();
				for (int i = 0; i < apdat_.characters_.Length; i++) {
					if (apdat_.characters_[i] != null && apdat_.characters_[i].Check(2)) {
						ary1_.AddElement(apdat_.characters_[i]);
					}
				}
				page_ = 0;
				text2_ = string.Empty;
			}
			else if (type_ == TYPE_MAPGROUP_LIST) {
				// 普通 (0 と 2) と特殊 (1)
				ary2_ = new Vector();
				ary2_.AddElement(new Vector<data.MapGroupData>());
				ary2_.AddElement(new Vector<data.MapGroupData>());
				for (int i = 0; i < apdat_.mapgroupData_.Length; i++) {
					data.MapGroupData mg = apdat_.mapgroupData_[i];
					if (mg == null || mg.GetMapList().Size() == 0) continue;
					((Vector<data.MapGroupData>)ary2_.ElementAt(mg.type_ == 1 ? 1 : 0)).AddElement(mg);
				}
				ary1_ = (Vector)ary2_.ElementAt(page_);
				SetList(ary1_.Size(), 1, VIEW_H - 46 - MAPGROUP_LIST_TOP - 4, 30);
			}
			else if (type_ == TYPE_MAP_LIST) {
				ary1_ = (Vector)apdat_.mapgroupData_[value1_].GetMapList();
				SetList(ary1_.Size(), 1, 6 * 31, 31);
			}
			else if (type_ == TYPE_FRIEND_SENTAKU_LIST) {
				// 好友 (0、FriendForm のあとで詰める) と入学した好友 (1)
				ary1_ = new Vector();
				ary1_.AddElement(new Vector());
				ary1_.AddElement(apdat_.GetResidentFriendList());
				ary3_ = (Vector)ary1_.ElementAt(0);
				SetList(0, 1, VIEW_H - 46 - 40 - 4, 30);
			}
			else if (type_ == TYPE_FRIEND_LIST || type_ == TYPE_FRIEND_OWAKARE_LIST) {
				// 好友の写し (ary3_)。select3_ は好友情報のボタン (押していなければ -1)
				ary1_ = new Vector();
				ary1_.AddElement(new Vector());
				ary3_ = (Vector)ary1_.ElementAt(0);
				for (int i = 0; i < apdat_.friends_.Size(); i++) ary3_.AddElement(apdat_.friends_.ElementAt(i));
				select3_ = -1;
				SetList(ary3_.Size(), 1, VIEW_H - 46 - 40 - 4, 30);
			}
			else if (type_ == TYPE_CANCEL || type_ == TYPE_FRIEND_TOUROKU_KAKUNIN) {
				// ステージをあきらめる確認と好友登録の確認: 是/否
				selectButtons_ = StringUtil.Split(BUTTONSTR_HAI_IIE, "\t");
			}
			else if (type_ == TYPE_STAGE_RESULT) {
				// 拾った斗士・宝箱・道具、金・研究点・経験値を数え始める時刻、渡す経験値
				ary1_ = new Vector();
				for (int i = 0; i < apdat_.stageMap_.rewards_.Size(); i++) {
					Reward r = apdat_.stageMap_.rewards_.ElementAt(i);
					if (r.state_ == Reward.STATE_GETTED && (r.type_ == Reward.TYPE_CHARA || r.type_ >= Reward.TYPE_TAKARABAKO_CHARA && r.type_ <= Reward.TYPE_ITEM)) ary1_.AddElement(r);
				}
				list1_ = new int[] { 10, 30, 50, 70 };
				value3_ = apdat_.stageMap_.mapData_.GetExp((int)apdat_.save_.ints[67]);
			}
			else if (type_ == TYPE_RESIDENT_INFO || type_ == TYPE_FRIEND_INFO) {
				ary2_ = (Vector)human_.GetEquipNouryokuList(true);
				SetList(ary2_.Size(), 2, 5 * 12, 12);
			}
			else if (type_ == TYPE_RESIDENT_LIST || type_ == TYPE_RESIDENT_CELL_LIST || type_ == TYPE_NOURYOKU_SYUUTOKU_RESIDENT_LIST
					|| type_ == TYPE_ITEM_RESIDENT_LIST || type_ == TYPE_SYUGYOU_RESIDENT_LIST || type_ == TYPE_GOUSEI_RESIDENT_LIST
					|| type_ == TYPE_RESIDENT_RECYCLE_LIST || type_ == TYPE_RESIDENT_LIST_SKILL_RESET || type_ == TYPE_RESIDENT_LIST_NOURYOKU_RESET
					|| type_ == TYPE_RESIDENT_POWERUP_LIST) {
				// 斗士の一覧 (ary3_)。ary1_/ary2_ は選んだ斗士
				if (ary1_ == null) ary1_ = new Vector();
				if (ary2_ == null) ary2_ = new Vector();
				if (ary4_ == null) ary4_ = new Vector();
				Vector list = new Vector();
				for (int i = 0; i < apdat_.residents_.Size(); i++) {
					list.AddElement(apdat_.residents_.ElementAt(i));
				}
				ary3_ = apdat_.SortResidentList(list, value1_);
				selectButtons_ = StringUtil.Split(TEXT_EDIT_SORT, "\t");
				if (text_ == null) {
					text_ = (type_ == TYPE_RESIDENT_LIST && value2_ == 1) ? LT("斗士BOX") : LT("选择斗士");
				}
				int listH = VIEW_H - 46 - 34 - 8;
				SetList(ary3_.Size(), (VIEW_W - 8 + 12) / 54, listH, 56);
			}
			else if (type_ == TYPE_SKILL_LIST) {
				ary1_ = (Vector)human_.skill_;
			}
			else if (type_ == TYPE_NOURYOKU_LIST) {
				ary1_ = (Vector)human_.nouryoku_;
			}
			else if (type_ == TYPE_EDIT_ITEM) {
				// 持っている道具 (戦闘用でないものは選ぶと断る)
				ary1_ = new Vector();
				for (int i = 0; i < apdat_.stageItemData_.Length; i++) {
					data.StageItemData d = apdat_.stageItemData_[i];
					if (d != null && d.GetStock() > 0) ary1_.AddElement(d);
				}
			}
			else if (type_ == TYPE_ITEM_LIST) {
				ary1_ = (Vector)apdat_.GetResidentItemList();
			}
			else if (type_ == TYPE_TAKARABAKO_LIST) {
				// 持っている宝箱と動画の宝箱 (動画の宝箱は閉じる時に外す)
				ary1_ = new Vector();
				for (int i = 0; i < apdat_.takarabako_.Size(); i++) ary1_.AddElement(apdat_.takarabako_.ElementAt(i));
				Takarabako douga = new Takarabako();
				douga.type_ = Takarabako.TYPE_DOUGA;
				ary1_.AddElement(douga);
			}
			else if (type_ == TYPE_ITEM_SHOP) {
				// 店の格までの売り物 (FLAG_PURCHASE)
				ary1_ = new Vector();
				int level = apdat_.GetItemShopLevel();
				for (int i = 0; i < apdat_.stageItemData_.Length; i++) {
					data.StageItemData d = apdat_.stageItemData_[i];
					if (d != null && d.price_ > 0 && d.level_ <= level && d.Check(data.StageItemData.FLAG_PURCHASE)) ary1_.AddElement(d);
				}
				ary2_ = new Vector();
				ary2_.AddElement(ary1_);
			}
			else if (type_ == TYPE_RESIDENT_POWERUP) {
				// 合成: 素材 (ary1_) ごとに経験値 value1_ を分けて届け (list2_ のフレームに list3_)、value2_ から斗士に入れる
				int n = ary1_.Size();
				qlist2_ = new int[n][];
				flist1_ = new float[n];
				list2_ = new int[n];
				list3_ = new int[n];
				for (int i = 0; i < n; i++) {
					qlist2_[i] = new int[2];
					list2_[i] = 10 + i * 10;
					list3_[i] = value1_ / n + (i == n - 1 ? value1_ % n : 0);
				}
				qlist3_ = new int[][] { new int[2] };
				value2_ = 20 + n * 10;
				value1_ = 0;
			}
			else if (type_ == TYPE_NOURYOKU_SYUUTOKU_LIST) {
				// 先生 (human_) の能力から習う能力 (ary3_) を選ぶ。習う斗士 (human2_) の能力 (ary2_) は選べない
				ary1_ = new Vector();
				ary2_ = new Vector();
				ary3_ = new Vector();
				ary4_ = new Vector();
				ary5_ = new Vector();
				for (int i = 0; i < human_.nouryoku_.Size(); i++) if (human_.nouryoku_.ElementAt(i).enable_) ary1_.AddElement(human_.nouryoku_.ElementAt(i).GetData());
				for (int i = 0; i < human2_.nouryoku_.Size(); i++) if (human2_.nouryoku_.ElementAt(i).enable_) ary2_.AddElement(human2_.nouryoku_.ElementAt(i).GetData());
			}
			else if (type_ == TYPE_ZISSEKI) {
				ary1_ = new Vector();
				for (int i = 0; i < apdat_.zissekiData_.Length; i++) {
					if (apdat_.zissekiData_[i] != null) ary1_.AddElement(apdat_.zissekiData_[i]);
				}
			}
			else if (type_ == TYPE_HEYA_LIST) {
				// 同じ大きさの、置けるほかの部屋 (FLAG_SAIHAICHI_KANOU)
				ary1_ = new Vector();
				data.HeyaData now = apdat_.heyaData_[value1_];
				for (int i = 0; i < apdat_.heyaData_.Length; i++) {
					data.HeyaData d = apdat_.heyaData_[i];
					if (d != null && d != now && d.size_ == now.size_ && d.Check(data.HeyaData.FLAG_SAIHAICHI_KANOU)) ary1_.AddElement(d);
				}
			}
			else if (type_ == TYPE_RESIDENT_GOUSEI) {
				// 素材の斗士 (最大 4、空きは -1)
				list1_ = new int[] { -1, -1, -1, -1 };
			}
			else if (type_ == TYPE_SYUGYOU_LIST) {
				ary1_ = (Vector)apdat_.syugyouList_;
			}
			else if (type_ == TYPE_SYUGYOU_MAPGROUP_LIST) {
				// 修行のできる地区
				ary1_ = new Vector();
				for (int i = 0; i < apdat_.mapgroupData_.Length; i++) {
					if (apdat_.mapgroupData_[i] != null && apdat_.mapgroupData_[i].Check(2)) ary1_.AddElement(apdat_.mapgroupData_[i]);
				}
			}
			else if (type_ == TYPE_SYUGYOU_CONFIRM) {
				ary1_ = new Vector();
				value1_ = -1;
			}
			else if (type_ == TYPE_SYUGYOU_RESULT) {
				apdat_.syugyouList_.ElementAt(value1_).Result();
			}
			else if (type_ == TYPE_RECYCLE_SHOP_TOP) {
				// 交換に出す数
				ary1_ = new Vector();
				for (int i = 0; i < AppData.RECYCLE_KOUKAN_TERM_VALUE.Length; i++) ary1_.AddElement("×" + AppData.RECYCLE_KOUKAN_TERM_VALUE[i]);
			}
			else if (type_ == TYPE_RECYCLE_SHOP) {
				// 道具と換える斗士 (0、居民になる斗士)、道具と換える道具 (1) と斗士と換える道具 (2) (DebugForm の道具ALL の種類)
				Vector charas = new Vector();
				for (int i = 0; i < apdat_.characters_.Length; i++) {
					if (apdat_.characters_[i] != null && apdat_.characters_[i].Check(4)) charas.AddElement(apdat_.characters_[i]);
				}
				Vector items = new Vector();
				for (int i = 0; i < apdat_.stageItemData_.Length; i++) {
					data.StageItemData d = apdat_.stageItemData_[i];
					if (d != null && (d.type_ == 1 || d.type_ == 2 || d.type_ == 3 || d.type_ == 5)) items.AddElement(d);
				}
				ary2_ = new Vector();
				ary2_.AddElement(charas);
				ary2_.AddElement(items);
				ary2_.AddElement(items);
				ary1_ = (Vector)ary2_.ElementAt(page_);
			}
			else if (type_ == TYPE_TICKET_RIREKI) {
				// 購入した券 (頁 0、ary2_) と券の増減の記録 (頁 1、ary1_)
				system.coin.MyCoin coin = system.coin.MyCoin.GetInstance();
				ary2_ = new Vector();
				foreach (system.coin.ui.CoinSet set in coin.coinSets_) ary2_.AddElement(set);
				ary1_ = new Vector();
				foreach (system.coin.ui.CoinLogRecord log in coin.logs_) ary1_.AddElement(log);
				SetList(ary2_.Size(), TICKET_SHOP_LIST_X_NUM, 17 * TICKET_SHOP_LIST_Y_NUM, 17);
			}
			else if (type_ == TYPE_ITEM_RECYCLE_LIST) {
				// 出せる道具 (持っているもの) と出す数
				ary1_ = new Vector();
				for (int i = 0; i < apdat_.stageItemData_.Length; i++) {
					if (apdat_.stageItemData_[i] != null && apdat_.stageItemData_[i].GetStock() > 0) ary1_.AddElement(apdat_.stageItemData_[i]);
				}
				list1_ = new int[ary1_.Size()];
			}
			if (IsNameList()) {
				SetList(ary1_.Size(), 1, VIEW_H - 46 - 40 - 4, 30);
			}
			return true;
		}

		// 名前を並べるだけのリスト
		private bool IsNameList()
		{
			return type_ == TYPE_SKILL_LIST || type_ == TYPE_NOURYOKU_LIST || type_ == TYPE_EDIT_ITEM || type_ == TYPE_ITEM_LIST
				|| type_ == TYPE_TAKARABAKO_LIST || type_ == TYPE_ITEM_SHOP || type_ == TYPE_ZISSEKI || type_ == TYPE_HEYA_LIST
				|| type_ == TYPE_SYUGYOU_LIST || type_ == TYPE_SYUGYOU_MAPGROUP_LIST
				|| type_ == TYPE_RECYCLE_SHOP_TOP || type_ == TYPE_RECYCLE_SHOP || type_ == TYPE_ITEM_RECYCLE_LIST || type_ == TYPE_NOURYOKU_SYUUTOKU_LIST;
		}

		// リストの要素の名前
		private static string GetListName(object o)
		{
			if (o is data.StageItemData) return ((data.StageItemData)o).name_;
			if (o is data.ZissekiData) return ((data.ZissekiData)o).GetName();
			if (o is data.HeyaData) return ((data.HeyaData)o).name_;
			if (o is data.NouryokuData) return ((data.NouryokuData)o).name_;
			if (o is Skill) return ((Skill)o).GetName();
			if (o is Human) return ((Human)o).GetName();
			if (o is Nouryoku) return ((Nouryoku)o).GetData().name_;
			if (o is data.MapGroupData) return ((data.MapGroupData)o).name_;
			if (o is data.Character) return ((data.Character)o).name_;
			if (o is string) return (string)o;
			if (o is Syugyou) {
				Syugyou y = (Syugyou)o;
				if (!y.enable_) return "？？？？ " + y.GetOpenCost() + "张券";
				return y.mapgroup_ == null ? "空" : y.mapgroup_.name_ + " " + y.residents_.Size() + "人";
			}
			Takarabako t = (Takarabako)o;
			if (t.type_ == Takarabako.TYPE_DOUGA) return "动画宝箱";
			return (t.type_ == Takarabako.TYPE_CHARA ? t.GetCharacter().name_ : t.GetStageItemData().name_) + " " + t.GetTicket() + "张券";
		}

		// リストの要素数と表示の大きさ
		private void SetList(int num, int viewW, int viewH, int lineH)
		{
			numElements_ = num;
			numMaxElements_ = num;
			numMaxViewW_ = viewW;
			listViewH_ = viewH;
			numMaxViewH_ = viewH / lineH;
			scrollValue_ = 0;
			touchScroll_ = 0;
		}

		/// <summary>
		/// _draw3 の続き。ほかで描いていない種類を描く。
		/// </summary>
		private void _draw4(Graphics g)
		{
			if (type_ == TYPE_MENU_TYUUDAN) {
				DrawMenu(g);
			}
			else if (type_ == TYPE_NEW_GAME) {
				int[] wnd = DrawWindow6(g, LT("选择斗士"));
				int cx = VIEW_W / 2;
				int cy = wnd[WNDRET_TOP] + 90;
				if (ary1_.Size() > 0) {
					data.Character chara = (data.Character)ary1_.ElementAt(page_);
					chara.DrawScale(g, cx, cy, 0, chara.GetSebWait(), apdat_.drawCounter_ % apdat_.resBody_.seb[chara.GetSebWait()].GetMaxFrame(), 200);
					main.AppData.DrawStringBold(g, chara.name_, cx, cy + 8, main.AppData.COLOR_WHITE, main.AppData.COLOR_BLACK, 34, 10);
					if (ary1_.Size() > 1) {
						AddCommandButtonSmallCenter(g, cx - 90, cy - 30, "<", 1114112 | ((page_ - 1 + ary1_.Size()) % ary1_.Size()));
						AddCommandButtonSmallCenter(g, cx + 90, cy - 30, ">", 1114112 | ((page_ + 1) % ary1_.Size()));
					}
				}
				string name = text2_.Length > 0 ? text2_ : LT("名字(全角8字)");
				AddCommandButtonSmallCenter(g, cx, cy + 30, name, 131072 | 100);
				AddCommandButtonSmallCenter(g, cx, cy + 60, "OK", 131072 | 200, text2_.Length > 0);
			}
			else if (type_ == TYPE_ITEM_GET || type_ == TYPE_ITEM_SKILL_OBOETA || type_ == TYPE_ITEM_NOURYOKU_OBOETA) {
				data.StageItemData item = apdat_.stageItemData_[value1_];
				string text;
				if (type_ == TYPE_ITEM_GET) {
					text = StringUtil.Replace(StringUtil.Replace(LT("得到了「<0>」×<1>"), item.name_), "<1>", JString.ValueOf(value2_));
				}
				else {
					text = StringUtil.Replace(StringUtil.Replace(LT("<0>学会了「<1>」"), human_.GetName()), "<1>", item.name_);
				}
				DrawGetWindow(g, text);
			}
			else if (type_ == TYPE_ZISSEKI_GET || type_ == TYPE_TICKET_GET || type_ == TYPE_GETSUGAKU_LOGIN_BONUS) {
				DrawGetWindow(g, StringUtil.Replace(LT("得到了<0>点券"), JString.ValueOf(value1_)));
			}
			else if (type_ == TYPE_ZISSEKI_GET_RESEARCH_POINT || type_ == TYPE_RESEARCH_POINT_GET) {
				DrawGetWindow(g, StringUtil.Replace(LT("得到了<0>研究点数"), JString.ValueOf(value1_)));
			}
			else if (type_ == TYPE_RESIDENT_GOUSEI || type_ == TYPE_NOURYOKU_SYUUTOKU) {
				// 強化 (対象 7、素材 0-3、合成 6) と能力習得 (対象 100、先生 200、習得 300) のボタン
				int[] wnd = DrawWindow6(g, type_ == TYPE_RESIDENT_GOUSEI ? LT("强化斗士") : LT("学习能力"));
				int cx = VIEW_W / 2;
				int cy = wnd[WNDRET_TOP] + 40;
				string name = human_ == null ? "？？？？" : human_.GetName();
				if (type_ == TYPE_RESIDENT_GOUSEI) {
					AddCommandButtonSmallCenter(g, cx, cy, name, 131072 | 7);
					for (int i = 0; i < 4; i++) {
						game.Human h = apdat_.GetHuman(list1_[i]);
						AddCommandButtonSmallCenter(g, cx - 75 + i * 50, cy + 30, h == null ? "+" : h.GetName(), 131072 | i);
					}
					AddCommandButtonSmallCenter(g, cx, cy + 60, LT("合成"), 131072 | 6);
				}
				else {
					AddCommandButtonSmallCenter(g, cx, cy, name, 131072 | 100);
					AddCommandButtonSmallCenter(g, cx, cy + 30, human2_ == null ? "+" : human2_.GetName(), 131072 | 200);
					// 学習のアニメーション (page_ 1, 2) の間は出さない
					AddCommandButtonSmallCenter(g, cx, cy + 60, LT("学习"), 131072 | 300, ary1_ != null && page_ == 0);
				}
			}
			else if (type_ == TYPE_RESIDENT_POWERUP) {
				// 合成の結果：斗士と名前・等级、入る経験値 (value3_)、升级の間 (frame2_) はその行。どこを触っても SELECT
				int[] wnd = DrawWindow6(g, LT("强化斗士"));
				int cx = VIEW_W / 2;
				int cy = wnd[WNDRET_TOP] + 30;
				DrawCharaBox01(g, cx - 21, cy, human_, false);
				main.AppData.DrawString(g, human_.GetName() + " Lv" + human_.GetLevel(), cx, cy + 60, main.AppData.COLOR_BLACK, 34, 10);
				main.AppData.DrawString(g, frame2_ > 0 ? LT("升级了！") : LT("经验值 +") + value3_, cx, cy + 80, main.AppData.COLOR_BLACK, 34, 10);
				surface.GameView.AddTouch(2, TouchOption.Create(2));
			}
			else if (type_ == TYPE_HEYA_CONFIRM || type_ == TYPE_HEYA_LEVEL_UP || type_ == TYPE_HEYA_KAIHOU_CONFIRM) {
				// 部屋の変更・升级・解放の確認：値段 (斗士徽章) と 决定 (0) / 取消 (1)
				data.HeyaData heya = type_ == TYPE_HEYA_CONFIRM ? (data.HeyaData)ary1_.ElementAt(page_) : apdat_.heyaData_[value1_];
				int[] wnd = DrawWindow6(g, heya.name_);
				int cx = VIEW_W / 2;
				int cy = wnd[WNDRET_TOP] + 40;
				main.AppData.DrawString(g, "Lv" + heya.level_ + "/" + heya.levelMax_ + " " + apdat_.gakkou_.GetHeyaPrice(heya.id_) + "徽章", cx, cy, main.AppData.COLOR_BLACK, 1, 10);
				AddCommandButtonSmallCenter(g, cx - 40, cy + 40, LT("决定"), 131072 | 0);
				AddCommandButtonSmallCenter(g, cx + 40, cy + 40, LT("取消"), 131072 | 1);
			}
			else if (type_ == TYPE_FRIEND_TOUROKU_KAKUNIN) {
				// 好友登録の確認：斗士の名前と 是 (0) / 否 (1)
				int[] wnd = DrawWindow6(g, LT("登录好友"));
				int cx = VIEW_W / 2;
				int cy = wnd[WNDRET_TOP] + 40;
				main.AppData.DrawString(g, human_.GetName(), cx, cy, main.AppData.COLOR_BLACK, 1, 10);
				for (int i = 0; i < selectButtons_.Length; i++) AddCommandButtonSmallCenter(g, cx - 40 + i * 80, cy + 40, selectButtons_[i], 131072 | i);
			}
			else if (type_ == TYPE_SYUGYOU_CONFIRM) {
				int[] wnd = DrawWindow6(g, LT("修行"));
				int cx = VIEW_W / 2;
				int cy = wnd[WNDRET_TOP] + 40;
				AddCommandButtonSmallCenter(g, cx, cy, value1_ == -1 ? "地区" : apdat_.mapgroupData_[value1_].name_, 131072 | 100);
				AddCommandButtonSmallCenter(g, cx, cy + 30, "斗士 " + ary1_.Size() + "/3", 131072 | 200);
				if (value1_ != -1 && ary1_.Size() > 0) {
					AddCommandButtonSmallCenter(g, cx, cy + 60, "开始 " + ary1_.Size() * apdat_.mapgroupData_[value1_].syugyouMoney_, 131072 | 300);
				}
			}
			else if (type_ == TYPE_SYUGYOU_RESULT) {
				// 修行の結果：得たもの
				Syugyou y = apdat_.syugyouList_.ElementAt(value1_);
				string text = "修行结束";
				for (int i = 0; i < y.rewards_.Size(); i++) {
					Reward r = y.rewards_.ElementAt(i);
					text += "\n" + (r.type_ == 5 ? apdat_.characters_[r.value_].name_ : apdat_.stageItemData_[r.value_].name_) + (r.type_ == 7 ? "" : "宝箱");
				}
				DrawGetWindow(g, text);
			}
			else if (System.Array.IndexOf(NAME_LIST_TYPES, type_) != -1) {
				// 好友のリストは今の頁 (ary3_)
				Vector list = IsNameList() ? ary1_ : ary3_;
				DrawFullScreenTitle(g, MENU_TITLE[System.Array.IndexOf(NAME_LIST_TYPES, type_)]);
				int top = 40;
				int left = (VIEW_W - 200) / 2;
				ScrollList(28, 2, false, false);
				g.ClipRect(0, top, VIEW_W, listViewH_, true);
				surface.GameView.AddTouch(g, 17, left, top, 200, listViewH_, 0, TouchOption.Drag(1, 1).Flag(1));
				for (int i = 0; i < list.Size(); i++) {
					if (i < scrollValue_ - 1 || i > scrollValue_ + numMaxViewH_ + 1) continue;
					int py = top + i * 30 + touchScroll_;
					main.AppData.DrawListBox(g, left, py, 200, 28, select_ == i, false);
					AddScrollListTouch(g, left, py, 200, 28, top, listViewH_, i, 5, 131072);
					string name = GetListName(list.ElementAt(i));
					if (type_ == TYPE_ITEM_RECYCLE_LIST) name += " " + list1_[i] + "/" + ((data.StageItemData)ary1_.ElementAt(i)).GetStock();
					main.AppData.DrawString(g, name, left + 6, py + 14, main.AppData.COLOR_BLACK, 1, 10);
				}
				g.PopClip();
				if (type_ == TYPE_NOURYOKU_SYUUTOKU_LIST) {
					AddCommandButtonSmallCenter(g, VIEW_W / 2, top + listViewH_ + 20, LT("决定") + " " + ary3_.Size(), 786432 | 1);
				}
				if (type_ == TYPE_TAKARABAKO_LIST && numElements_ > 0) {
					AddCommandButtonSmallCenter(g, VIEW_W / 2, top + listViewH_ + 20, "打开", 786432 | 100);
				}
				int by = top + listViewH_ + 20;
				if (type_ == TYPE_RECYCLE_SHOP) {
					// 頁 (1114112) の札
					for (int p = 0; p < 3; p++) {
						int px = VIEW_W / 2 - 111 + p * 75;
						main.AppData.DrawListBox(g, px, by - 14, 72, 28, page_ == p, false);
						surface.GameView.AddTouch(g, 33, px, by - 14, 72, 28, 1114112 | p);
						main.AppData.DrawString(g, RECYCLE_TAB[p], px + 36, by, main.AppData.COLOR_BLACK, 34, 10);
					}
				}
				else if (type_ == TYPE_ITEM_RECYCLE_LIST) {
					// 選んだ道具の数を - (LEFT)・+ (RIGHT)、数が揃えば交換 (select2_)
					int total = 0;
					for (int i = 0; i < list1_.Length; i++) total += list1_[i];
					int need = AppData.RECYCLE_KOUKAN_TERM_VALUE[value1_];
					for (int k = 0; k < 2; k++) {
						int px = VIEW_W / 2 - 110 + k * 190;
						main.AppData.DrawListBox(g, px, by - 14, 30, 28, false, false);
						surface.GameView.AddTouch(g, 4, px, by - 14, 30, 28, k == 0 ? 16 : 18);
						main.AppData.DrawString(g, k == 0 ? "-" : "+", px + 15, by, main.AppData.COLOR_BLACK, 34, 10);
					}
					AddCommandButtonSmallCenter(g, VIEW_W / 2, by, LT("交换") + " " + total + "/" + need, 786432 | 1, total == need);
				}
			}
		}

		// お知らせ (6)：題名の窓に本文の一頁 (6 行)
		private void DrawNews(Graphics g)
		{
			if (type_ != TYPE_NEWS) return;
			int[] wnd = DrawWindow(g, 180, 130, text_, WNDFLAG_BOX);
			g.ClipRect(wnd[WNDRET_BOX_LEFT], wnd[WNDRET_BOX_TOP], wnd[WNDRET_BOX_WIDTH], wnd[WNDRET_BOX_HEIGHT], true);
			textLay_.Draw(g, wnd[WNDRET_BOX_LEFT] + 10, wnd[WNDRET_BOX_TOP] + 6 - page_ * 108);
			g.PopClip();
		}

		static readonly int[] NAME_LIST_TYPES = { TYPE_SKILL_LIST, TYPE_NOURYOKU_LIST, TYPE_EDIT_ITEM, TYPE_ITEM_LIST, TYPE_TAKARABAKO_LIST, TYPE_ITEM_SHOP, TYPE_ZISSEKI, TYPE_HEYA_LIST, TYPE_SYUGYOU_LIST, TYPE_SYUGYOU_MAPGROUP_LIST, TYPE_RECYCLE_SHOP_TOP, TYPE_RECYCLE_SHOP, TYPE_ITEM_RECYCLE_LIST, TYPE_FRIEND_SENTAKU_LIST, TYPE_FRIEND_LIST, TYPE_FRIEND_OWAKARE_LIST, TYPE_NOURYOKU_SYUUTOKU_LIST };
		static readonly string[] MENU_TITLE = { "技能", "能力", "道具", "道具", "宝箱", "道具商店", "实绩", "房间", "修行", "修行地区", "回收商店", "回收商店", "交换的道具", "好友", "好友一览", "告别", "学习的能力" };
		static readonly string[] RECYCLE_TAB = { "换斗士", "换道具", "用斗士换" };

		// 何かを得た時の窓
		private void DrawGetWindow(Graphics g, string text)
		{
			int[] draws = DrawDialog(g, null, WNDFLAG_BOX);
			TextLayout.Draw(g, text, (float)(draws[WNDRET_BOX_LEFT] + 3), (float)(draws[WNDRET_BOX_TOP] + 3), (float)(draws[WNDRET_BOX_WIDTH] - 6), (float)(draws[WNDRET_BOX_HEIGHT] - 6), main.AppData.COLOR_BLACK, 4, 34);
			AddCommandButtonSmallCenter(g, VIEW_W / 2, draws[WNDRET_BOX_BOTTOM] + 6, "OK", 65536 | 20);
		}

		// 斗士の枠 (42x44)
		private void DrawCharaBox01(Graphics g, int x, int y, Human human, bool select)
		{
			main.AppData.DrawListBox(g, x, y, 42, 44, select, false);
			g.ClipRect(x + 1, y + 1, 40, 42);
			human.GetCharacter().DrawPanelChara(g, x + 21, y + 41);
			g.PopClip();
			apdat_.resCom_.seb[170].DrawFrame(g, (float)(x + 1), (float)(y + 1), apdat_.resCom_.img, human.GetElement());
		}

		// 下の枠に斗士の情報
		private void DrawResidentInfo(Graphics g, Human human, int x, int y, int w, int h)
		{
			apdat_.resCom_.seb[170].DrawFrame(g, (float)(x + 4), (float)(y + 2), apdat_.resCom_.img, human.GetElement());
			main.AppData.DrawString(g, human.GetName(), x + 22, y + 10, main.AppData.COLOR_BLACK, 1, 10);
			int wx = apdat_.DrawNumImage(g, 12, string.Empty, human.GetLevel(), string.Empty, x + w - 4, y + 10, 0, 4);
			apdat_.resCom_.seb[40].DrawFrame(g, wx - 2, y + 10, apdat_.resCom_.img, 1, -1);
			int colW = (w - 8) / 4;
			for (int i = 0; i < 4; i++) {
				int px = x + 4 + colW * i;
				main.AppData.DrawString(g, data.Character.PARAM_NAME[i + 2 * (i / 2)], px, y + h - 18, main.AppData.COLOR_BLACK, 1, 8);
				apdat_.DrawNumImage(g, 4, string.Empty, human.GetParam(i + 2 * (i / 2)), string.Empty, px + colW - 4, y + h - 8, 0, 4);
			}
		}

		/// <summary>
		/// フォームが画面に残っている間 true (ダイアログを閉じるまで待つのに使う)
		/// </summary>
		public bool CheckUsable()
		{
			return IsAlive();
		}

		// リストのドラッグ
		public void OnTouchCamera(int type, int v, TouchEvent e)
		{
			float diffX = e.dx;
			float diffY = e.dy;
			dragY_ = 0;
			switch (type) {
			case 0:
				touchCameraPoint_.RemoveAllElements();
				if (!autoSliding_) {
					touchScrollSpeed_ = 0;
				}
				touchDragCamera_ = true;
				listTouchComponentEnable_ = true;
				isSliding_ = false;
				break;
			case 8:
				if (touchDragCamera_) {
					if (listBoxHeight_ > 0) {
						touchScroll_ += (int)diffY;
						// ビュー幅を越えた時にスクロールを止める
						int viewH = listBoxHeight_ * numMaxViewH_ + space_ * (numMaxViewH_ - 1);
						int entireH = listBoxHeight_ * GetLinesNum() + space_ * (GetLinesNum() - 1);
						int overH = GetLinesNum() < numMaxViewH_ ? 0 : entireH - viewH;
						touchScroll_ = AppData.Clamp(touchScroll_, -overH, 0);
						touchDragDistance_ += diffY;
					}
					else if (listBoxWidth_ > 0) {
						touchScroll_ += (int)diffX;
						int viewW = listBoxWidth_ * numMaxViewW_ + space_ * (numMaxViewW_ - 1);
						int entireW = listBoxWidth_ * numElements_ + space_ * (numElements_ - 1);
						int overW = numElements_ < numMaxViewW_ ? 0 : entireW - viewW;
						touchScroll_ = AppData.Clamp(touchScroll_, -overW, 0);
						touchDragDistance_ += diffX;
					}
					if (JMath.Abs(touchDragDistance_) > 3.0f) {
						listTouchComponentEnable_ = false;
					}
				}
				int[] point;
				if (touchCameraPoint_.Size() < 5) {
					point = new int[] { (int)diffX, (int)diffY };
				}
				else {
					point = (int[])touchCameraPoint_.LastElement();
					point[0] = (int)diffX;
					point[1] = (int)diffY;
					touchCameraPoint_.RemoveElementAt(touchCameraPoint_.Size() - 1);
				}
				touchCameraPoint_.InsertElementAt(point, 0);
				break;
			case 1:
				if (touchCameraPoint_.Size() > 0 && touchDragCamera_) {
					int[] first = (int[])touchCameraPoint_.FirstElement();
					touchScrollSpeed_ = listBoxHeight_ > 0 ? (int)diffY - first[1] : (int)diffX - first[0];
					if (slideDirection_ != 0) {
						isSliding_ = true;
						autoSliding_ = true;
					}
					touchScrollDecimal_ = 0;
				}
				touchDragDistance_ = 0;
				touchDragCamera_ = false;
				break;
			}
		}

		/// <summary>
		/// 描画中に呼ぶと、その範囲にリストのタッチを登録する。
		/// x,y,w,h は要素の範囲、topY はリストの上端、areaH はリストの高さ、index は要素の番号
		/// </summary>
		internal void AddScrollListTouch(Graphics g, int x, int y, int w, int h, int topY, int areaH, int index, int flag)
		{
			AddScrollListTouch(g, x, y, w, h, topY, areaH, index, flag, 131072);
		}

		internal void AddScrollListTouch(Graphics g, int x, int y, int w, int h, int topY, int areaH, int index, int flag, int value)
		{
			AddScrollListTouch(g, x, y, w, h, topY, areaH, index, flag, value, 10);
		}

		internal void AddScrollListTouch(Graphics g, int x, int y, int w, int h, int topY, int areaH, int index, int flag, int value, int id)
		{
			if (!listTouchComponentEnable_) return;
			int btmOver = y - (topY - 2);
			int upOver = y + h - (topY - 2 + areaH + 4);
			if (btmOver < 0) {
				y = topY - 2;
				h += btmOver;
			}
			else if (upOver > 0) {
				h -= upOver;
			}
			if (h > 0) {
				surface.GameView.AddTouch(g, id, x, y, w, h, value | index, TouchOption.Create().Flag(flag).Margin(0, 0, 0, 0));
			}
		}

		/// <summary>
		/// 上下方向にスクロールする。
		/// </summary>
		internal int ScrollList(int h, int space, bool forceScroll, bool keyEnable)
		{
			if (apdat_.IsTopForm(this)) {
				listBoxHeight_ = h;
				Scroll(h, space, GetLinesNum(), numMaxViewH_, listViewH_, keyEnable && (canvas_.CheckKeyState(524288) || canvas_.CheckKeyState(131072)));
			}
			return 0;
		}

		/// <summary>
		/// 左右方向にスクロールする。
		/// </summary>
		internal int ScrollListH(int w, int space, bool forceScroll, bool keyEnable)
		{
			if (apdat_.IsTopForm(this)) {
				listBoxWidth_ = w;
				Scroll(w, space, GetColumnNum(), numMaxViewW_, listViewW_, keyEnable && (canvas_.CheckKeyState(65536) || canvas_.CheckKeyState(262144)));
			}
			return 0;
		}

		// size: セルの高さ（幅）、lines: 行（列）数、maxView: 見える数、viewLimit: 表示域（-1 でなし）
		private void Scroll(int size, int space, int lines, int maxView, int viewLimit, bool key)
		{
			if (!view_.IsTouch()) {
				overTouchScroll_ = overTouchScroll_ * 70 / 100;
			}
			space_ = space;
			int cell = size + space;
			int view = size * maxView + space * (maxView - 1);
			int area = size * lines + space * (lines - 1);
			if (viewLimit != -1 && viewLimit < area) {
				view = viewLimit;
			}
			UpdateScrollSpeed();
			scrollValue_ = AppData.Clamp(JMath.Abs(touchScroll_) / cell, 0, numElements_ - maxView);
			int nearEdge = lines < maxView ? 0 : area - view;
			touchScroll_ = AppData.Clamp(touchScroll_, -nearEdge, 0);
			UpdateScrollBar(key);
		}

		// 指を離した後の慣性
		private void UpdateScrollSpeed()
		{
			if (touchScrollSpeed_ != 0) {
				touchScrollDecimal_ += touchScrollSpeed_;
				touchScrollSpeed_ /= 1.2f;
				if (JMath.Abs(touchScrollSpeed_) < 0.5f) {
					touchScrollSpeed_ = 0;
				}
				int d = (int)touchScrollDecimal_;
				touchScrollDecimal_ -= d;
				touchScroll_ -= d;
			}
		}

		// 動いている間はスクロールバーを出す
		private void UpdateScrollBar(bool key)
		{
			if (touchScrollSpeed_ > 0 || touchDragCamera_ || key) {
				scrollBarFrame_ = -10;
			}
			else if (scrollBarFrame_ < 10) {
				scrollBarFrame_++;
			}
		}

		// 行の数
		internal int GetLinesNum()
		{
			if (numMaxViewW_ == 0) return 0;
			return (numMaxElements_ + numMaxViewW_ - 1) / numMaxViewW_;
		}

		// 列の数
		private int GetColumnNum()
		{
			if (numMaxViewH_ == 0) return 0;
			return (numMaxElements_ + numMaxViewH_ - 1) / numMaxViewH_;
		}
	}
}
