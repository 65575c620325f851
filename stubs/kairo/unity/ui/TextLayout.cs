// Stand-in for the kairo framework's TextLayout (a laid-out text box): the whole text shows at once and is recorded when drawn.
namespace kairo.unity.ui
{
	public class TextLayout
	{
		private string text_ = "";
		private int width_, lineSpace_;

		public static void Draw(Graphics g, string text, float x, float y, float w, float h, int color, int lineSpace, int anchor)
		{
			Graphics.Record(text);
		}

		public static void Draw(Graphics g, string text, float x, float y, int color, int anchor)
		{
			Graphics.Record(text);
		}

		public void Draw(Graphics g, float x, float y)
		{
			Graphics.Record(text_);
		}

		public void SetText(string text) { text_ = text ?? ""; }
		public string GetText() { return text_; }
		public void SetSize(float w, float h) { width_ = (int)w; }
		public void SetSpeed(int speed) { }
		public void SetColor(int color) { }
		public void SetLineSpace(int space) { lineSpace_ = space; }
		public void SetAnchor(int anchor) { }
		public void Flush() { }
		public void Frame() { }
		public bool IsEnd() { return true; }

		public int GetTextWidth()
		{
			int w = 0;
			foreach (string line in text_.Split('\n')) w = System.Math.Max(w, new Font().StringWidth(line));
			return w;
		}

		// Height of the text wrapped at the box width, 12 dots a line.
		public int GetHeight()
		{
			int lines = 0;
			Font f = new Font();
			foreach (string line in text_.Split('\n')) lines += width_ > 0 ? System.Math.Max(1, (f.StringWidth(line) + width_ - 1) / width_) : 1;
			return lines * (f.GetHeight() + lineSpace_) - lineSpace_;
		}
	}
}
