/*
 * Declares the game-state contract prize-walk logic works against: it reads bet, multiplier,
 * cursor and turn flags, and changes credits, lives, multiplier, cursor and turn state.
 */
namespace Engine
{
	namespace Machine.M59.PrizeWalk
	{
		public interface IPrizeWalk59Context
		{
			double BetAmount { get; }
			double UpgradeMultiplier { get; }
			Point CursorPosition { get; }
			bool IsTakingTurn { get; }
			bool IsGameFinished { get; }

			void WinCredits(double amount);
			void LoseLife();
			void IncreaseUpgradeMultiplier();
			void WinLife();
			void MoveCursor(Point moveVector);
			void BeginTurn();
			void EndTurn();
		}

		public enum PrizeWalk59ElementType
		{
			/// <summary>
			/// Undefined is zero, so an unset element type reads as Undefined.
			/// </summary>
			Undefined,
			Pawn,
			End,
			Life,
			Credit,
			Upgrade,
			Fire,
		}
	}
}
