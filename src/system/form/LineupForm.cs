using kairo.common.cfg;
using kairo.unity.ui;
using kairo.unity.system;

using form;
using main;
using system.lineup;
using surface;

namespace system.form {

	//========================================
	// 自社アプリの紹介
	//========================================
	public class LineupForm : MyFormBase {
		public const int FORMID_LINEUP = 903;

		public int type_;

		public LineupForm(int type) : base(FORMID_LINEUP) {
			type_ = type;
		}

		public override bool Init() {
			base.Init();
			SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
			MyLineup.GetInstance().Shown();
			KairoBase.GetInstance().Save();
			return true;
		}

		public override bool Update() {
			base.Update();
			if(canvas_.CheckKeyPulse(KEY_DECIDE)) {
				Canvas.OpenBrowser(Config.URL_SITE);
				return Pop();
			}
			if(apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			return true;
		}

		public override void Draw(Graphics g) {
			base.Draw(g);
			int[] r = DrawWindow(g, 200, 100, BririlinText.LT("推荐应用"), WNDFLAG_BOX);
			g.SetColor(AppData.COLOR_BLACK);
			g.DrawString(BririlinText.LT("来看看我们的其他游戏吧！"), 120, r[WNDRET_BOX_TOP] + 16, 2);
			GameView.AddTouch(g, GameView.ID_DLGCMD, r[WNDRET_LEFT], r[WNDRET_TOP], r[WNDRET_WIDTH], r[WNDRET_HEIGHT]);
			apdat_.DrawSoftMenu(g, canvas_.GetSoftLabelL(), canvas_.GetSoftLabelR());
		}

		// 表示中か
		public bool CheckUsable() {
			return IsAlive();
		}
	}
}
