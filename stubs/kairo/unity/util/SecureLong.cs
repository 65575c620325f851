// Stand-in for the kairo framework's SecureLong: a long kept masked in memory.
namespace kairo.unity.util
{
	public class SecureLong
	{
		private const long MASK = 0x3C5AE1966B2D4F17L;
		private readonly long value_;

		public SecureLong() : this(0)
		{
		}

		public SecureLong(long value)
		{
			value_ = value ^ MASK;
		}

		public long Get()
		{
			return value_ ^ MASK;
		}

		public override string ToString()
		{
			return Get().ToString();
		}

		public static implicit operator SecureLong(long value)
		{
			return new SecureLong(value);
		}

		public static implicit operator long(SecureLong value)
		{
			return value.Get();
		}
	}
}
