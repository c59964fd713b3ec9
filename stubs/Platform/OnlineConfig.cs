// Stands in for the phone SDK's online configuration server: it answers what an operator has set in
// the file that the GAME_ONLINE_CONFIG setting names: `key=value` lines, then an empty line and the
// notice text. A key that the file doesn't set answers the caller's default; with no file every
// parameter answers its default and there is no notice. There is no game-server address.
using System;
using System.IO;

namespace Platform
{
	public static class OnlineConfig
	{
		static string[] Lines()
		{
			string path = Environment.GetEnvironmentVariable("GAME_ONLINE_CONFIG");
			return string.IsNullOrEmpty(path) || !File.Exists(path) ? new string[0] : File.ReadAllLines(path);
		}

		public static string GetParameter(string key, string defaultValue)
		{
			foreach (string line in Lines())
			{
				if (line.Trim().Length == 0)
					break;
				int equals = line.IndexOf('=');
				if (equals > 0 && line.Substring(0, equals).Trim() == key)
					return line.Substring(equals + 1).Trim();
			}
			return defaultValue;
		}

		public static string GetNoticeText()
		{
			string[] lines = Lines();
			int blank = Array.FindIndex(lines, line => line.Trim().Length == 0);
			return blank < 0 ? null : string.Join("\n", lines, blank + 1, lines.Length - blank - 1).Trim();
		}

		public static string GetServerUrl()
		{
			return string.Empty;
		}
	}
}
