// Stand-in for the kairo framework's interstitial ad (AdMob): no ad is shown; each call is printed.
namespace kairo.unity.ad
{
	public class InterstitialAd
	{
		private string adUnitId_;

		public void SetAdUnitId(string id)
		{
			adUnitId_ = id;
			System.Console.WriteLine("[ad] InterstitialAd.SetAdUnitId " + id);
		}

		public void Load() { System.Console.WriteLine("[ad] InterstitialAd.Load " + adUnitId_); }
		public void Show() { System.Console.WriteLine("[ad] InterstitialAd.Show " + adUnitId_); }
		public void Dispose() { System.Console.WriteLine("[ad] InterstitialAd.Dispose " + adUnitId_); }
	}
}
