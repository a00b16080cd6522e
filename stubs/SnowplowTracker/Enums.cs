// Replacement for the Snowplow Unity tracker's enums that the game passes (SnowplowTracker.Enums).
namespace SnowplowTracker.Enums
{
	public enum DevicePlatforms
	{
		// Sent as the payload's platform code "mob".
		Mobile
	}

	// How the collector would be called. There is no collector here, so these are only accepted.
	public enum HttpMethod
	{
		POST
	}

	public enum HttpProtocol
	{
		HTTPS
	}
}
