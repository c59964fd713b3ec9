// Stands in for the phone SDK's ads: no video ad is ever available or shown; an interstitial is
// only logged.
namespace Platform
{
	public static class Ads
	{
		public static bool IsVideoAvailable()
		{
			return false;
		}

		// Shows a rewarded video of the given kind; answers whether it was watched.
		public static bool ShowVideo(int kind)
		{
			Log.Line("video " + kind + " unavailable");
			return false;
		}

		public static void ShowInterstitial()
		{
			Log.Line("interstitial");
		}
	}
}
