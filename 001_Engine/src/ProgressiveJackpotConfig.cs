/*
 * Settings for one progressive jackpot. It holds a minimum bet and, for each of the mini, major
 * and grand tiers, a cap, a reset delay with its standard deviation, and a win chance.
 */
namespace Engine {
    public class ProgressiveJackpotConfig {

        /// <summary>
        /// The cap times are in seconds: 3600, 86400 and 604800.
        /// </summary>
        public const double MiniJackpotCapTime = 60f * 60f;              // 1 hour
        public const double MajorJackpotCapTime = 24 * 60f * 60f;        // 24 hours
        public const double GrandJackpotCapTime = 7 * 24 * 60f * 60f;    // 1 week

        public ProgressiveJackpotConfig() {

        }

        public string Id { get; set; }

        public long MinBet { get; set; }

        public long MiniJackpotCap { get; set; }
        public long MiniResetDelay { get; set; }
        public long MiniResetStandardDeviation { get; set; }

        public long MajorJackpotCap { get; set; }
        public long MajorResetDelay { get; set; }
        public long MajorResetStandardDeviation { get; set; }

        public long GrandJackpotCap { get; set; }
        public long GrandResetDelay { get; set; }
        public long GrandResetStandardDeviation { get; set; }

        public float MiniWinChance { get; set; }
        public float MajorWinChance { get; set; }
        public float GrandWinChance { get; set; }

        public float ResourceFlyoutChance { get; set; }

        public bool EnableScale { get; set; }
    }
}
