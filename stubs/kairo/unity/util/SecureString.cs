// Stand-in for the kairo framework's SecureString: a string kept masked in memory.
namespace kairo.unity.util
{
	public class SecureString
	{
		private const char MASK = (char)0x5AC3;
		private readonly char[] value_;

		public SecureString() : this("")
		{
		}

		public SecureString(string value)
		{
			value_ = value.ToCharArray();
			for (int i = 0; i < value_.Length; i++) value_[i] ^= MASK;
		}

		public string Get()
		{
			char[] c = (char[])value_.Clone();
			for (int i = 0; i < c.Length; i++) c[i] ^= MASK;
			return new string(c);
		}

		public int Length()
		{
			return value_.Length;
		}

		public string SubstringJ(int begin)
		{
			return Get().Substring(begin);
		}

		public int IndexOf(char c)
		{
			return Get().IndexOf(c);
		}

		public bool StartsWith(string s)
		{
			return Get().StartsWith(s, System.StringComparison.Ordinal);
		}

		public bool EndsWith(string s)
		{
			return Get().EndsWith(s, System.StringComparison.Ordinal);
		}

		public int CompareTo(SecureString s)
		{
			return string.CompareOrdinal(Get(), s.Get());
		}

		public override string ToString()
		{
			return Get();
		}

		// equal to a SecureString or a string of the same text (friend ids, provision types are compared this way)
		public override bool Equals(object o)
		{
			return (o is SecureString || o is string) && o.ToString() == Get();
		}

		public override int GetHashCode()
		{
			return Get().GetHashCode();
		}

		public static SecureString ValueOf(string s)
		{
			return s == null ? null : new SecureString(s);
		}

		public static string ToString(SecureString s)
		{
			return s == null ? null : s.Get();
		}

		public static implicit operator SecureString(string s)
		{
			return ValueOf(s);
		}

		public static implicit operator string(SecureString s)
		{
			return ToString(s);
		}
	}
}
