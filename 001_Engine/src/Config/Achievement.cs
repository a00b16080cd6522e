/*
 * Declares the achievement action kinds and the two progress modes, Increment and Reset.
 */
namespace Engine.Config
{
	public enum AchievementAction
	{
		Spin,
		Collect,
		Win,
		FreeSpin,
		FiveOfKind,
		BigWin,
		MegaWin,
		EpicWin
	}

	public enum AchievementProgress
	{
		Increment,
		Reset
	}
}
