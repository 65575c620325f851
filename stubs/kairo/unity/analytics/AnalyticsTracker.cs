// Stand-in for the kairo framework's Google Analytics tracker: nothing is sent; each page view is printed.
namespace kairo.unity.analytics
{
	public class AnalyticsTracker
	{
		public static void TrackPageView(bool packageName, string id, string[] pages)
		{
			System.Console.WriteLine("[analytics] " + id + " " + string.Join("/", pages));
		}
	}
}
