// Stand-in for the kairo framework's AdMob banner view: no banner is shown, so it takes no height; each call is printed.
namespace kairo.unity.ad
{
	public class AdMobView
	{
		public static int GetAdHeight()
		{
			System.Console.WriteLine("[ad] AdMobView.GetAdHeight 0");
			return 0;
		}
	}
}
