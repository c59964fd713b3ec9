// Stands in for the phone SDK's analytics: each event is only logged.
namespace Platform
{
	public static class Analytics
	{
		public static void Event(string name, string label)
		{
			Log.Line("event " + name + " " + label);
		}
	}
}
