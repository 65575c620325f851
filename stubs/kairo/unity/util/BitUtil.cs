// Stand-in for the kairo framework's BitUtil: flag bits in an int.
namespace kairo.unity.util
{
	public class BitUtil
	{
		public static bool Check(int value, int bits)
		{
			return (value & bits) != 0;
		}

		public static int On(int value, int bits)
		{
			return value | bits;
		}

		public static int Off(int value, int bits)
		{
			return value & ~bits;
		}

		// The upper and the (signed) lower 16 bits, as Join put them.
		public static int[] Split(int value)
		{
			return new int[] { value >> 16, (short)value };
		}

		public static int Join(short high, short low)
		{
			return (high << 16) | (low & 0xFFFF);
		}
	}
}
