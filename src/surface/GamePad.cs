using kairo.unity.surface;
using kairo.unity.ui;

namespace surface
{
	/// <summary>ゲームパッド（画面の下のボタン欄）の面</summary>
	public class GamePad : SurfaceBase
	{
		public const int NONE = 0;
		public const int SKS1 = 1;		// 横にソフトキー

		public const int SIZE_FULL = 120;
		public static int SIZE_PLAIN = 65;
		public const int SIZE_PLAIN_MIN = 44;

		public static int debugButtonMode_;
		public static int debugButtonPage_;

		public bool visibleTouchRange_;
		public bool hide_;
		public bool hideDebugButton_;

		static readonly string[] FILENAMES = { "gamepad.png" };
		static Image[] images_;
		static GamePad instance_;
		int mode_ = NONE;

		public static void Load(JarInflater jar)
		{
			images_ = new Image[FILENAMES.Length];
			for (int i = 0; i < images_.Length; i++) {
				if (jar.GetSize(FILENAMES[i]) != -1) {
					images_[i] = Image.Load(jar.GetData(FILENAMES[i]));
				}
			}
		}

		public static GamePad GetInstance()
		{
			if (instance_ == null) {
				instance_ = new GamePad();
			}
			return instance_;
		}

		public int GetMode() { return mode_; }
		public void SetMode(int mode) { mode_ = mode; }

		public override void Draw(Graphics g)
		{
			if (hide_ || mode_ == NONE) return;
			if (images_ != null && images_[0] != null) {
				g.DrawImage(images_[0], GetX(), GetY(), 0, 0, GetWidth(), GetHeight());
			}
		}
	}
}
