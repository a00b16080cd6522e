/*
 * Holds the walk's running state, such as bet, lives, upgrade multiplier, cursor and turn count,
 * and writes an event for every change. BeginTurn and EndTurn must alternate: BeginTurn opens the
 * event group that wraps one turn, and EndTurn closes it and decides whether the game is over.
 * Credits are paid through the user's resources.
 */
using System;

namespace Engine.Machine.M59.PrizeWalk
{
    public class PrizeWalk59Context : PrizeWalk59EventSource, IPrizeWalk59Context
    {
        private readonly User User;
        private readonly string BetResourceName;
        private readonly double UpgradeMultiplierIncrement;

        public readonly int TurnLimit;
        public readonly double JackpotValue;

        public PrizeWalk59Context(IPrizeWalk59EventWriter eventWriter, User user, string betResourceName, int livesCount, double initialUpgradeMultiplier, double upgradeMultiplierIncrement, Point cursorPosition, int turnLimit, double jackpotValue) : base(eventWriter)
        {
            User = user;
            // The bet is read once here, so every token value computed later uses this copy.
            BetAmount = User.BetAmount;
            BetResourceName = betResourceName;
            LivesCount = livesCount;
            UpgradeMultiplier = initialUpgradeMultiplier;
            UpgradeMultiplierIncrement = upgradeMultiplierIncrement;
            CursorPosition = cursorPosition;
            TurnLimit = turnLimit;
            JackpotValue = jackpotValue;

            // Writes an event during construction, so the writer must already accept events.
            WriteEvent(
                new PrizeWalk59PositionedCursor
                {
                    Position = cursorPosition
                });
        }

        public double BetAmount { get; private set; }

        public int LivesCount { get; private set; }

        public double UpgradeMultiplier { get; private set; }

        public Point CursorPosition { get; private set; }

        public int TurnNumber { get; private set; }

        public bool IsTakingTurn { get; private set; }

        public bool IsGameFinished { get; private set; }

        public void LoseLife()
        {
            LivesCount--;
            WriteEvent(
                new PrizeWalk59LostLives
                {
                    CurrentTotal = LivesCount,
                    Change = -1
                });
        }

        public void WinLife()
        {
            LivesCount++;
            WriteEvent(
                new PrizeWalk59WonLives
                {
                    CurrentTotal = LivesCount,
                    Change = 1
                });
        }

        public void WinCredits(double amount)
        {
            // The resource update comes before the event, so if UpdateResource throws, no event is
            // written.
            User.UpdateResource(new Resource
            {
                Name = "Credits",
                Count = amount,
            });

            WriteEvent(new PrizeWalk59WonCredits
            {
                Amount = amount
            });
        }

        public void IncreaseUpgradeMultiplier()
        {
            // E.g. a multiplier of 1.0 with an increment of 0.5 becomes 1.5.
            UpgradeMultiplier += UpgradeMultiplierIncrement;

            WriteEvent(
                new PrizeWalk59IncreasedUpgradeMultiplier
                {
                    Change = UpgradeMultiplierIncrement,
                    CurrentTotal = UpgradeMultiplier
                });
        }

        public void MoveCursor(Point moveVector)
        {
            var fromPosition = CursorPosition;
            // No bounds check is made; e.g. (2, 3) moved by (1, -1) gives (3, 2).
            var toPosition = CursorPosition + moveVector;
            CursorPosition = toPosition;

            WriteEvent(
                new PrizeWalk59MovedCursor
                {
                    FromPosition = fromPosition,
                    ToPosition = toPosition,
                    TurnNumber = TurnNumber
                });
        }

        public void BeginTurn()
        {
            if (IsTakingTurn) throw new InvalidOperationException("Already began turn");
            IsTakingTurn = true;
            // TurnNumber starts at 0, so the first turn is 1.
            TurnNumber++;

            BeginEventGroup(
                new PrizeWalk59TookTurn
                {
                    TurnNumber = TurnNumber
                });
        }

        public void EndTurn()
        {
            if (!IsTakingTurn) throw new InvalidOperationException("Did not began turn");
            IsTakingTurn = false;

            // E.g. with a limit of 10, ending turn 10 pays JackpotValue inside its own nested
            // event group and ends the game.
            if (TurnNumber >= TurnLimit)
            {
                BeginEventGroup(
                    new PrizeWalk59WonJackpot
                    {
                        Amount = JackpotValue
                    });
                // Win jackpot
                WinCredits(JackpotValue);

                EndEventGroup();

                IsGameFinished = true;
            }
            
            // Zero lives still allow play; the game ends only once lives drop below zero, and the
            // jackpot from the limit check above is paid either way.
            if (LivesCount < 0)
            {
                IsGameFinished = true;
            }

            // Closes the group opened by BeginTurn after the jackpot group has closed, so the
            // jackpot group nests inside the turn.
            EndEventGroup();
        }
    }
}
