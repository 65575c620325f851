// Stand-in for the kairo framework's ResourceManager and Seb (sprite sheets): any pack loads as blank images, sprites and sounds.
using kairo.unity.io;

namespace kairo.unity.ui
{
	public class ResourceManager
	{
		public Image[] img;
		public Seb[] seb;
		public SoundBase[] sound;
		// Names of the pack's images, sprites and sounds.
		public string[][] list_;

		public ResourceManager() { }

		public ResourceManager(string imgName, string sebName, string a, string b, string c, string d, string e) { }

		public ResourceManager SetRecordNameBits(int bits)
		{
			return this;
		}

		// The pack's contents are not read: a pack (bytes, or a name) gives 16 blank images, 512 blank sprites and 256 silent sounds.
		public void Load(object data, int flags)
		{
			if (data == null) throw new System.ArgumentNullException("data");
			img = new Image[16];
			for (int i = 0; i < img.Length; i++) img[i] = new Image(256, 256);
			seb = new Seb[512];
			for (int i = 0; i < seb.Length; i++) seb[i] = new Seb(this);
			sound = new SoundBase[256];
			for (int i = 0; i < sound.Length; i++) sound[i] = new SoundBase();
			list_ = new string[][] { new string[img.Length], new string[seb.Length], new string[sound.Length] };
			for (int k = 0; k < 3; k++) for (int i = 0; i < list_[k].Length; i++) list_[k][i] = "" + i;
		}

		public void Dispose()
		{
			img = null;
			seb = null;
			sound = null;
			list_ = null;
		}

		public void DrawSeb(Graphics g, float x, float y, int index, int frame)
		{
		}
	}

	public class Seb
	{
		private const int WIDTH = 40;
		private const int HEIGHT = 20;
		private const int FRAMES = 4;

		private readonly ResourceManager manager_;
		private int frame_;

		internal Seb(ResourceManager manager)
		{
			manager_ = manager;
		}

		public static void ClearClip() { }

		public ResourceManager GetManager() { return manager_; }

		public int GetMaxFrame() { return FRAMES; }

		public void Frame() { frame_ = (frame_ + 1) % FRAMES; }

		public void Draw(Graphics g, float x, float y, object img, int flag = -1) { }

		public void DrawFrame(Graphics g, float x, float y, object img, int frame = 0, int flag = -1) { }

		// x, y, width, height of a frame.
		public short[] GetBoundingRect(int frame = 0)
		{
			return new short[] { 0, 0, WIDTH, HEIGHT };
		}

		// A sprite: [1] image, [2..5] u, v, width, height, [6..7] offset, [8..9] flips. Layer 5 holds the battle's
		// markers instead of an image (-1 none, -2 the attack hits): a placeholder animation hits at its middle frame.
		public int[] GetSprite(int frame, int index)
		{
			return new int[] { 0, index != 5 ? 0 : frame == FRAMES / 2 ? -2 : -1, 0, 0, WIDTH, HEIGHT, 0, 0, 0, 0 };
		}

		public int[][] GetSprites(int frame)
		{
			return new int[][] { GetSprite(frame, 0) };
		}
	}
}
