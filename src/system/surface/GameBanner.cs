using kairo.unity.surface;

namespace system.surface {

	//========================================
	// 広告バナーの領域 (画面下部。広告は AdMobView が表示)
	//========================================
	public class GameBanner : SurfaceBase {
		private static GameBanner instance_;

		private GameBanner() {}

		public static GameBanner GetInstance() {
			if(instance_ == null) {
				instance_ = new GameBanner();
			}
			return instance_;
		}
	}
}
