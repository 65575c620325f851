// Stand-in for the kairo framework's TextFormat: a text style written "font,wait,spacing" (empty fields unset).
namespace kairo.unity.ui
{
	public class TextFormat
	{
		private readonly string format_;
		private readonly int font_;

		private TextFormat(string format)
		{
			format_ = format;
			string f = format.Split(',')[0].Trim();
			font_ = f.Length > 0 ? int.Parse(f) : -1;
		}

		public static TextFormat Create(string format)
		{
			return new TextFormat(format);
		}

		// The font size, or -1 if the format names none.
		public int GetFont()
		{
			return font_;
		}

		public override string ToString()
		{
			return format_;
		}
	}
}
