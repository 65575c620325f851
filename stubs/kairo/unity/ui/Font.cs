// Stand-in for the kairo framework's Font: a size; widths are estimated (half width for ASCII, full for others).
namespace kairo.unity.ui
{
	public class Font
	{
		private readonly int size_;

		public Font() : this(12) { }

		internal Font(int size)
		{
			size_ = size;
		}

		public int GetHeight() { return size_; }
		public int GetSize() { return size_; }

		public float StringWidthF(string text)
		{
			float w = 0;
			foreach (char c in text ?? "") w += c < 128 ? size_ / 2f : size_;
			return w;
		}

		public int StringWidth(string text) { return (int)StringWidthF(text); }

		public int StringWidth(TextFormat format, string text)
		{
			int f = format == null ? -1 : format.GetFont();
			return f > 0 ? new Font(f).StringWidth(text) : StringWidth(text);
		}
	}
}
