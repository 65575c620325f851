using kairo.unity.ui;

using form;
using main;

namespace system.form {

	//========================================
	// 通信中の表示
	//========================================
	public class ConnectForm : MyFormBase {
		public const int FORMID_CONNECT = 902;

		// 通信が終わったら true: 閉じる
		public static volatile bool close_;

		public ConnectForm() : base(FORMID_CONNECT) {
		}

		public override bool Update() {
			base.Update();
			if(close_) {
				return Pop();
			}
			return true;
		}

		public override void Draw(Graphics g) {
			base.Draw(g);
			DrawConnect(g);
		}

		public override bool Finish() {
			close_ = false;
			return base.Finish();
		}

		public static void DrawConnect(Graphics g) {
			g.SetColor(Graphics.GetColorOfRGB(0, 0, 60));
			g.FillRect(70, 108, 100, 24);
			g.SetColor(AppData.COLOR_WHITE);
			g.DrawString(BririlinText.LT("通信中"), 120, 120, 34);
		}
	}
}
