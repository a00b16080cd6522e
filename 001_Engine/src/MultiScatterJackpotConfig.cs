using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// One row of a machine's MultiScatterJackpot sheet: for MachineName, whether it is on, the
    /// threshold that triggers it, and its jackpots, each a count and a multiplier.
    /// </summary>
    public class MultiScatterJackpotConfig
    {
        public string MachineName { get; set; }
        public double TriggerThreshold { get; set; }
        public bool Enabled { get; set; }

        /// <summary>
        /// Jackpot i is JackpotFrequencies[i] and JackpotMultipliers[i], a column pair of the sheet.
        /// </summary>
        public List<double> JackpotMultipliers { get; set; }
        public List<int> JackpotFrequencies { get; set; }

        public MultiScatterJackpotConfig(string machineName, double triggerThreshold, bool enabled, List<double> jackpotMultipliers, List<int> jackpotFrequencies)
        {
            MachineName = machineName;
            TriggerThreshold = triggerThreshold;
            Enabled = enabled;
            JackpotMultipliers = jackpotMultipliers;
            JackpotFrequencies = jackpotFrequencies;
        }
    }
}
