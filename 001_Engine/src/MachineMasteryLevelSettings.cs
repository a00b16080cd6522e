using System;
using System.Collections.Generic;
using System.Linq;
using Excel;

namespace Engine
{
    /// <summary>
    /// A class that holds the data on each level of a MachineMastery.
    /// </summary>
    public class MachineMasteryLevelSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Engine.MachineMasteryLevelSettings"/> class.
        /// </summary>
        public MachineMasteryLevelSettings()
        {
        }

        /// <summary>
        /// Gets or sets the level name.
        /// </summary>
        /// <value>
        /// The level name.
        /// </value>
        public string LevelName { get; set; }
        /// <summary>
        /// Gets or sets the list of attributes needed to achieve the next level.
        /// </summary>
        /// <value>
        /// The list of attributes to reach the next level.
        /// Thresholds = [slots, creditsWagered, creditsWon, attack, defense]
        /// </value>
        public List<double> Thresholds { get; set; }

        /// <summary>
        /// Gets one of the thresholds a user needs to hit to reach the given level.
        /// </summary>
        /// <returns>
        /// The threshold for the level requested
        /// </returns>
        /// <param name='level'>
        /// The level of the threshold User is trying to achieve
        /// </param>
        public double GetThresholdForLevel(int level)
        {
            // An empty threshold list is treated as a configuration error rather than a zero
            // threshold.
            if (Thresholds.Count == 0)
            {
                throw new Exception("MachineMasterThresholds config list not set!");
            }
            // Levels start at 1 and map to index level - 1: with 5 thresholds levels 1 to 5 are
            // accepted.
            if (level - 1 < 0 || level > Thresholds.Count)
            {
                throw new Exception("MachineMasterThreshold Requested for level: " + level + " is not a valid level");
            }

            return Thresholds[level - 1];
        }
    }
}
