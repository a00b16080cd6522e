// Replacement for the Unity build of the AWS SDK, top namespace (Amazon): the HTTP client setting the
// game picks (unused here: no request goes over the network) and the region endpoints.
namespace Amazon
{
	public static class AWSConfigs
	{
		public enum HttpClientOption
		{
			UnityWebRequest
		}

		public static HttpClientOption HttpClient { get; set; }
	}

	// Buckets are folders under AmazonS3Client.RootDirectory whatever the region, as S3 bucket names are global.
	public sealed class RegionEndpoint
	{
		public static readonly RegionEndpoint USWest1 = new RegionEndpoint("us-west-1");
		public static readonly RegionEndpoint USWest2 = new RegionEndpoint("us-west-2");

		private RegionEndpoint(string systemName)
		{
			SystemName = systemName;
		}

		public string SystemName { get; private set; }

		public override string ToString()
		{
			return SystemName;
		}
	}
}
