// Stand-in for the kairo framework's FastMath: float helpers.
namespace kairo.unity.m3d4.util3d
{
	public class FastMath
	{
		public static float Sqrt(float v)
		{
			return (float)System.Math.Sqrt(v);
		}

		// The float's bits as an int (Java Float.floatToIntBits); negative for negative floats.
		public static int FloatToInnerInt(float v)
		{
			return System.BitConverter.SingleToInt32Bits(v);
		}
	}
}
