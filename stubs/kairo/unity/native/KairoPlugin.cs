// Stand-in for the kairo framework's native plugin: a toast is printed; no Android preference is stored here.
namespace kairo.unity.native
{
	public class KairoPlugin
	{
		public static void ShowToast(string text, int length)
		{
			System.Console.WriteLine("[toast] " + text);
		}

		public static byte[] GetPreference(string key)
		{
			return null;
		}
	}
}
