// Plain stand-in for the Adjust SDK (ad attribution, namespace com.adjust.sdk): there is no Adjust
// service here. The host or a test sets the Adjust device id that getAdid returns, and builds the
// attribution and session objects the SDK would hand to the game's callbacks.
namespace com.adjust.sdk
{
	public static class Adjust
	{
		private static string adid;

		// The id the SDK would have been given by Adjust's servers; null until set, as before the first session.
		public static void SetAdid(string id)
		{
			adid = id;
		}

		public static string getAdid()
		{
			return adid;
		}
	}

	public class AdjustAttribution
	{
		public string adid { get; set; }
		public string campaign { get; set; }
		public string trackerName { get; set; }
	}

	public class AdjustSessionSuccess
	{
		public string Adid { get; set; }
	}

	public class AdjustSessionFailure
	{
		public string Adid { get; set; }
	}
}
