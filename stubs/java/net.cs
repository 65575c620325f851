// Stand-in for the kairo framework's Java layer (java.net): URL encoding as in Java's URLEncoder/URLDecoder.
using System.Net;
using System.Text;

namespace java.net
{
	public static class URLEncoder
	{
		// Letters, digits and ".-*_" stay, space becomes '+', every other byte of the charset becomes %XX.
		public static string Encode(string s, string charset)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.GetEncoding(charset).GetBytes(s)) {
				char c = (char)b;
				if (c < 128 && (char.IsAsciiLetterOrDigit(c) || ".-*_".IndexOf(c) >= 0)) sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(b.ToString("X2"));
			}
			return sb.ToString();
		}
	}

	public static class URLDecoder
	{
		public static string Decode(string s) { return WebUtility.UrlDecode(s); }
	}
}
