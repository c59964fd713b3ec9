// Stands in for the phone SDK's own output: what the SDK would do on the phone is written here,
// one line each, to standard error, e.g. "[platform] share weixin text".
using System;

namespace Platform
{
	internal static class Log
	{
		public static void Line(string what)
		{
			Console.Error.WriteLine("[platform] " + what);
		}
	}
}
