// Stands in for what the phone SDK tells about the phone: the app's version, the SIM's operator
// (none: no SIM) and the shared storage, which here is the folder "sdcard" inside
// Application.persistentDataPath, so that each save folder keeps its own.
using System.IO;

namespace Platform
{
	public static class Device
	{
		public static string AppVersion
		{
			get { return "1.0.0"; }
		}

		// MCC and MNC of the SIM's operator, empty without a SIM.
		public static string SimOperator
		{
			get { return string.Empty; }
		}

		public static string ExternalStoragePath
		{
			get { return Path.Combine(UnityEngine.Application.persistentDataPath, "sdcard"); }
		}
	}
}
