// Stand-in for the kairo framework's SecureInt: an int kept masked in memory.
namespace kairo.unity.util
{
	public class SecureInt
	{
		private const int MASK = 0x5A3C96E1;
		private readonly int value_;

		public SecureInt() : this(0)
		{
		}

		public SecureInt(int value)
		{
			value_ = value ^ MASK;
		}

		public int Get()
		{
			return value_ ^ MASK;
		}

		public override string ToString()
		{
			return Get().ToString();
		}

		public static implicit operator SecureInt(int value)
		{
			return new SecureInt(value);
		}

		public static implicit operator int(SecureInt value)
		{
			return value.Get();
		}
	}
}
