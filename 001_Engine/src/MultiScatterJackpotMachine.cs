using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// A machine's multi-scatter jackpot: the more scatter symbols a spin lands, the bigger the
    /// jackpot (JackpotFrequencies[i] scatters pay JackpotMultipliers[i] times the bet).
    /// </summary>
    public class MultiScatterJackpotMachine
    {
        public MultiScatterJackpotMachine(MultiScatterJackpotConfig config)
        {
            Config = config;
        }

        public MultiScatterJackpotConfig Config { get; private set; }

        /// <summary>
        /// Counts the cells of the spin's scatter wins; the largest jackpot whose count they reach
        /// is won. Null when the jackpot is off, the bet is under TriggerThreshold, or no count is
        /// reached.
        /// </summary>
        public MultiScatterJackpotResult CalculateIfWinAMultiScatterJackpot(User user, SpinResult result, SlotConfig config)
        {
            if (!Config.Enabled || user.BetAmount < Config.TriggerThreshold)
            {
                return null;
            }

            int scatters = result.Winnings.OfType<WinningScatter>()
                .SelectMany(w => w.Symbols)
                .Select(s => s.x * 1000 + s.y)
                .Distinct()
                .Count();

            MultiScatterJackpotResult won = null;
            for (int i = 0; i < Config.JackpotFrequencies.Count; i++)
            {
                if (scatters >= Config.JackpotFrequencies[i]
                    && (won == null || Config.JackpotFrequencies[i] > Config.JackpotFrequencies[won.JackpotIndex]))
                {
                    won = new MultiScatterJackpotResult
                    {
                        JackpotIndex = i,
                        ScatterCount = scatters,
                        Multiplier = Config.JackpotMultipliers[i]
                    };
                }
            }
            return won;
        }

        /// <summary>
        /// The credits of the jackpot the spin won, at the user's bet; null when it won none.
        /// </summary>
        public Winning CalculateJackpotWin(User user, SpinResult result)
        {
            MultiScatterJackpotResult won = result.MultiScatterJackpotResult;
            if (won == null)
            {
                return null;
            }
            return new WinningJackpot(won.Multiplier, won.ScatterCount, null, user.BetAmount, "MultiScatterJackpot");
        }
    }

    public class MultiScatterJackpotResult
    {
        public int JackpotIndex { get; set; }
        public int ScatterCount { get; set; }
        public double Multiplier { get; set; }
    }
}
