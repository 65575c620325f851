// Stand-in for the kairo framework's Image and its texture atlases: blank placeholders of a size.
namespace kairo.unity.ui
{
	public class Image
	{
		public enum Format { RGB, RGB565, RGBA32, RGBA4444, RGBA8888, ARGB4444, ARGB8888 }
		public enum Filter { NEAREST, Nearest }

		private readonly int width_, height_;

		internal Image(int width, int height)
		{
			width_ = width;
			height_ = height;
		}

		// Any data gives a blank 128x128 image.
		public static Image Load(object data)
		{
			return new Image(128, 128);
		}

		public int GetWidth() { return width_; }
		public int GetHeight() { return height_; }
	}

	public class ImageAtlas
	{
		private readonly Image image_ = new Image(1024, 1024);

		public Image GetImage() { return image_; }

		public void GetAtlasInfo(out int pixelMax, out int pixelUsed, out int unused, out int imageMax, out int imageUsed)
		{
			pixelMax = 1024 * 1024;
			pixelUsed = unused = imageUsed = 0;
			imageMax = 1;
		}
	}

	public class ImageAtlasManager
	{
		private static readonly ImageAtlasManager instance_ = new ImageAtlasManager();

		public static ImageAtlasManager GetInstance() { return instance_; }

		// No atlas is built by the stand-in.
		public int GetAtlasCount() { return 0; }

		public ImageAtlas GetAtlas(int index) { return new ImageAtlas(); }
	}
}
