/*
 * Declares double-or-nothing colors and card suits; None comes last, so it is not the default
 * value.
 */
namespace Engine {
	public enum DoubleOrNothingColor {
		Red,
		Black,
		None,
	}

	public enum DoubleOrNothingCard {
		Heart,
		Club,
		Spade,
		Diamond,
		None,
	}
}
