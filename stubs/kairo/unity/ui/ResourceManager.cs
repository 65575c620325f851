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
			// A pack the build made from a text layout (the school's, data/gakkou_layout.dat): lines "seb frame img x y w h",
			// each a sprite of that frame in order; the frame's first sprite is its bounding rect.
			byte[] bytes = data as byte[];
			if (bytes == null || bytes.Length == 0 || bytes[0] != (byte)'#') return;
			foreach (string line in System.Text.Encoding.UTF8.GetString(bytes).Split('\n'))
			{
				string[] f = line.Trim().Split('\t');
				if (f.Length < 7 || f[0].StartsWith("#")) continue;
				int[] v = System.Array.ConvertAll(f, int.Parse);
				Seb sb = seb[v[0]];
				if (sb.frames_ == null) sb.frames_ = new System.Collections.Generic.List<System.Collections.Generic.List<int[]>>();
				while (sb.frames_.Count <= v[1]) sb.frames_.Add(new System.Collections.Generic.List<int[]>());
				sb.frames_[v[1]].Add(new int[] { 0, v[2], 0, 0, v[5], v[6], v[3], v[4], 0, 0 });
			}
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
		// The sprites of a text layout pack, a list a frame; null for a blank sheet.
		internal System.Collections.Generic.List<System.Collections.Generic.List<int[]>> frames_;

		internal Seb(ResourceManager manager)
		{
			manager_ = manager;
		}

		public static void ClearClip() { }

		public ResourceManager GetManager() { return manager_; }

		public int GetMaxFrame() { return frames_ == null ? FRAMES : frames_.Count; }

		public void Frame() { frame_ = (frame_ + 1) % FRAMES; }

		public void Draw(Graphics g, float x, float y, object img, int flag = -1) { }

		public void DrawFrame(Graphics g, float x, float y, object img, int frame = 0, int flag = -1) { }

		// x, y, width, height of a frame.
		public short[] GetBoundingRect(int frame = 0)
		{
			if (frames_ != null) { int[] b = frames_[frame][0]; return new short[] { (short)b[6], (short)b[7], (short)b[4], (short)b[5] }; }
			return new short[] { 0, 0, WIDTH, HEIGHT };
		}

		// A sprite: [1] image, [2..5] u, v, width, height, [6..7] offset, [8..9] flips. Layer 5 holds the battle's
		// markers instead of an image (-1 none, -2 the attack hits): a placeholder animation hits at its middle frame.
		public int[] GetSprite(int frame, int index)
		{
			if (frames_ != null) return frames_[frame][index];
			return new int[] { 0, index != 5 ? 0 : frame == FRAMES / 2 ? -2 : -1, 0, 0, WIDTH, HEIGHT, 0, 0, 0, 0 };
		}

		public int[][] GetSprites(int frame)
		{
			return frames_ != null ? frames_[frame].ToArray() : new int[][] { GetSprite(frame, 0) };
		}
	}
}
