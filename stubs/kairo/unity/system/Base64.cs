// Stand-in for the kairo framework's Base64.
namespace kairo.unity.system
{
	public class Base64
	{
		public static byte[] Decode(string text)
		{
			return System.Convert.FromBase64String(text);
		}
	}
}
