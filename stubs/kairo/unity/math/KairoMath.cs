// Stand-in for the kairo framework's KairoMath: hit tests and a dot product.
namespace kairo.unity.math
{
	public class KairoMath
	{
		public static bool CheckHitPointRect(float px, float py, int x, int y, int w, int h)
		{
			return x <= px && px < x + w && y <= py && py < y + h;
		}

		public static bool CheckHitRect(float x1, float y1, float w1, float h1, float x2, float y2, float w2, float h2)
		{
			return x1 < x2 + w2 && x2 < x1 + w1 && y1 < y2 + h2 && y2 < y1 + h1;
		}

		// The dot product of (x1-x0, y1-y0) and (x2-x1, y2-y1): negative when the path from 0 over 1 to 2 turns back.
		public static int DotProduct(int x0, int y0, int x1, int y1, int x2, int y2)
		{
			return (x1 - x0) * (x2 - x1) + (y1 - y0) * (y2 - y1);
		}
	}
}
