// Stands in for what the phone SDK opens outside the game: share, web view, phone call, app store,
// feedback and review. Each is only logged; no other app is installed.
namespace Platform
{
	public static class Social
	{
		public static void Share(string channel, string text)
		{
			Log.Line("share " + channel + " " + text);
		}

		public static void OpenWebView(string url)
		{
			Log.Line("webview " + url);
		}

		public static void CallPhone(string number)
		{
			Log.Line("phone " + number);
		}

		public static void OpenAppStore(string appId)
		{
			Log.Line("appstore " + appId);
		}

		public static void Feedback()
		{
			Log.Line("feedback");
		}

		public static void Review()
		{
			Log.Line("review");
		}

		public static bool IsAppInstalled(string packageName)
		{
			return false;
		}
	}
}
