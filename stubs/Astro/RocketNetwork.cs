// Plain stand-in for Astro, the game's own network layer to its game server. The server is not
// here: RocketNetwork only holds the player's network id, which the start (or a test) gives it.
namespace Astro
{
	public static class RocketNetwork
	{
		// Empty until the server would have answered with the player's id.
		public static string Id { get; set; }
	}
}
