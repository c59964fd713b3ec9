// Stands in for the phone SDK's online configuration: no server is asked, so every online
// parameter answers the caller's default, and there is no notice text and no game-server address.
namespace Platform
{
	public static class OnlineConfig
	{
		public static string GetParameter(string key, string defaultValue)
		{
			return defaultValue;
		}

		public static string GetNoticeText()
		{
			return null;
		}

		public static string GetServerUrl()
		{
			return string.Empty;
		}
	}
}
