/*
 * Holds a hi/lo pick; Low is zero, so an unset choice is Low, not None.
 */
namespace Engine
{
	public enum HiLoChoice {
		Low,
		Hi,
		None,
	}
}
