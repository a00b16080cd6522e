/*
 * Lists the size variants a card can take; Empty is zero, so an unset CardSize reads as Empty.
 */
namespace Engine
{
	public enum CardSize {
		Empty,
		Single,
		Tall,
		Big,
		DeluxeSmall,
	}
}
