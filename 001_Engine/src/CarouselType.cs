/*
 * Enumerates the kinds of carousel entry; XPromo is zero and therefore the default value.
 */
using System.Runtime.Serialization.Formatters.Binary;


namespace Engine
{
	public enum CarouselType
	{
		XPromo,
		Sales,
		NextLevel,
		RateApp,
		WatchToEarn,
		Challenges,
		Machine,
		Purchase,
		Generic,
	}
}
