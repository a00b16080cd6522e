using System;

namespace Engine
{
    /// <summary>
    /// Rolls a machine's progressive jackpots (Mini, Major, Grand, from GameConfig's progressive
    /// config for the machine) and the progressive jackpot event on a spin. The pots themselves
    /// grow and reset in the user's jackpot data.
    /// </summary>
    public class ProgressiveJackpotMachine
    {
        public const string JackpotEvent = "JackpotEvent";

        /// <summary>
        /// A machine without a progressive config never wins one.
        /// </summary>
        public ProgressiveJackpotMachine()
        {
        }

        public ProgressiveJackpotMachine(ProgressiveJackpotConfig config)
        {
            Config = config;
        }

        public ProgressiveJackpotConfig Config { get; private set; }

        /// <summary>
        /// Bets under MinBet never win. Grand is rolled first, then Major, then Mini; a won pot is
        /// paid at its current value (scaled by the bet over MinBet when EnableScale) and reset.
        /// </summary>
        public WinningProgressiveJackpot CalculateJackpotWin(SpinResult result, User user, Random rand)
        {
            if (Config == null || user.BetAmount < Config.MinBet)
            {
                return null;
            }

            string tier = null;
            if (rand.NextDouble() < Config.GrandWinChance)
            {
                tier = "GrandJackpot";
            }
            else if (rand.NextDouble() < Config.MajorWinChance)
            {
                tier = "MajorJackpot";
            }
            else if (rand.NextDouble() < Config.MiniWinChance)
            {
                tier = "MiniJackpot";
            }

            if (tier == null)
            {
                return null;
            }

            double amount = user.GetJackpot(Config.Id, tier);
            user.ResetJackpot(Config.Id, tier);
            double scale = Config.EnableScale && Config.MinBet > 0 ? user.BetAmount / Config.MinBet : 1;
            return new WinningProgressiveJackpot(amount, tier, scale);
        }

        /// <summary>
        /// The jackpot event's pot (ProgressiveJackpotEventAmount): a Jackpot spin wins it, a
        /// Chasing spin wins it at the event's chance (ProgressiveJackpotEventAmountChance). A won
        /// pot is redrawn for the next win.
        /// </summary>
        public WinningProgressiveJackpot CalculateJackpotEventWin(ProgressiveJackpotEventSpinOption option, User user, Random rand)
        {
            bool won = option == ProgressiveJackpotEventSpinOption.Jackpot
                || (option == ProgressiveJackpotEventSpinOption.Chasing
                    && rand.NextDouble() < user.GetResource("ProgressiveJackpotEventAmountChance").Count);
            if (!won)
            {
                return null;
            }

            double amount = user.GetResource("ProgressiveJackpotEventAmount").Count;
            user.ResetJackpot(Config != null ? Config.Id : null, JackpotEvent);
            return new WinningProgressiveJackpot(amount, JackpotEvent, 1);
        }
    }
}
