// Stand-in for the kairo framework's Balloon (a speech balloon): its text is recorded when drawn.
namespace kairo.unity.ui
{
	public class Balloon
	{
		private readonly string text_;

		public Balloon(string text, int color)
		{
			text_ = text;
		}

		public void Draw(Graphics g, float x, float y)
		{
			Graphics.Record(text_);
		}
	}
}
