// Stand-in for the kairo framework's Graph: tweens and a quadratic Bezier.
namespace kairo.unity.graph
{
	public class Graph
	{
		// The value at frame t of duration frames going from "from" to "to"; ease 0 is linear,
		// ease > 0 (up to 100) slows down towards the end, ease < 0 speeds up from a slow start.
		public static int Easing(double from, double to, float duration, float t, float ease)
		{
			double p = duration <= 0 ? 1 : System.Math.Clamp(t / duration, 0, 1);
			double e = System.Math.Clamp(ease, -100, 100) / 100;
			p = e >= 0 ? p + e * (p * (2 - p) - p) : p - e * (p * p - p);
			return (int)(from + (to - from) * p);
		}

		// The point at rate (0..4096) on the Bezier from (x1,y1) over (x2,y2) to (x3,y3), put in result and returned.
		public static int[] Bezier(int x1, int y1, int x2, int y2, int x3, int y3, int rate, int[] result)
		{
			long t = rate, u = 4096 - rate;
			result[0] = (int)((u * u * x1 + 2 * u * t * x2 + t * t * x3) >> 24);
			result[1] = (int)((u * u * y1 + 2 * u * t * y2 + t * t * y3) >> 24);
			return result;
		}
	}
}
