using System;

using kairo.common.cfg;
using kairo.unity.ad;
using kairo.unity.ui;
using kairo.unity.util;

using java.lang;

using form;

namespace system.form {

	//========================================
	// 動画広告 (広告SDKの全画面広告で再生)
	//========================================
	public class TapjoyForm : MyFormBase {
		public const int FORMID_TAPJOY = 904;

		private static volatile bool playing_;

		private TapjoyForm() : base(FORMID_TAPJOY) {
		}

		public static void ShowMovie() {
			if(playing_) {
				return;
			}
			playing_ = true;
			FormManager.GetInstance().Push(new TapjoyForm());
			new JThread(delegate() {
				InterstitialAd movie = new InterstitialAd();
				try {
					movie.SetAdUnitId(cfg.MyConfig.AD_UNIT_ID);
					movie.Load();
					movie.Show();
				}catch(System.Exception e) {
					if(Config.PRINT) {
						Log.Info(e);
					}
				}finally {
					movie.Dispose();
					playing_ = false;
				}
			}).Start();
		}

		// 動画の再生と報酬の取得を待っているか (全画面広告に報酬はない)
		public static bool AcquireBalance() {
			return playing_;
		}

		public override bool Update() {
			base.Update();
			if(!playing_) {
				return Pop();
			}
			return true;
		}

		public override void Draw(Graphics g) {
			base.Draw(g);
			ConnectForm.DrawConnect(g);
		}
	}
}
