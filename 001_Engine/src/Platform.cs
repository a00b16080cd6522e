
/*
 * Lists target platforms; Unknown is zero, so an unset Platform reads as Unknown.
 */
namespace Engine
{
	public enum Platform {
		Unknown,
		IOS,
		Android,
		Amazon,
		Web,
		WebGL,
	}
}
