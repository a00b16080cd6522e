using System.Collections.Generic;
using Excel;

namespace Engine
{
    /// <summary>
    /// A class that holds all MachineMastery in the game.
    /// </summary>
    public class MachineMastery
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Engine.MachineMastery"/> class.
        /// </summary>
        public MachineMastery()
        {
        }

        /// <summary>
        /// Gets or sets the list of machine masteries in the game.
        /// </summary>
        /// <value>
        /// The Mastery Settings for each Mastery Level.
        /// </value>
        public List<MachineMasteryLevelSettings> MasterySettings;

        /// <summary>
        /// Gets or sets the name of the mastery setting.
        /// </summary>
        /// <value>
        /// The name of the mastery.
        /// </value>
        public string Name { get; set; }

    }

    /// <summary>
    /// Tracks a player's mastery level and the thresholds needed for the next one.
    /// </summary>
    public class MachineMasteryLevel
    {
        /// <summary>
        /// Gets or sets the name of the mastery.
        /// </summary>
        /// <value>
        /// The name of the mastery.
        /// </value>
        public string Name;

        /// <summary>
        /// Gets or sets the level of the mastery.
        /// </summary>
        /// <value>
        /// The Level of the mastery.
        /// </value>
        public int Level;

        /// <summary>
        /// Gets or sets the next level settings.
        /// </summary>
        /// <value>
        /// The MachineMasteryLevelSettings of the next level.
        /// </value>
        public MachineMasteryLevelSettings NextLevel;

        /// <summary>
        /// Gets or sets the the thresholds used to achieve the next level.
        /// Thresholds = [slots, creditsWagered, creditsWon, attack, defense]
        /// </summary>
        /// <value>
        /// The thresholds to achieve the next level.
        /// </value>
        public List<double> Thresholds { get; set; }
    }
}
