/*
 * Builds prize-walk elements: a token from its config, and a pawn with no arguments.
 */
namespace Engine
{
	namespace Machine.M59.PrizeWalk
	{
		public interface IPrizeWalk59ElementFactory
		{
			PrizeWalk59Token CreateToken(PrizeWalk59TokenConfig config);
			PrizeWalk59Pawn CreatePawn();
		}
	}
}
