/*
 * Declares the two WheelFTUEType values and the eight wheel reward kinds.
 */
namespace Engine.Config
{
	public enum WheelFTUEType
	{
		Wheel,
		BonusGame
	}

	public enum WheelRewardType
	{
		BonusGame,
		SmallCredit,
		MediumCredit,
		LargeCredit,
		MassiveCredit,
		PlayerXP,
		PlayerXP2,
		FreeSpin
	}
}
