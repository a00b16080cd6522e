using Excel;

namespace Engine.Config
{
    /// <summary>
    /// Class for the parsed information from the (machine)_Levels.xls.
    /// </summary>
    public class MachineLevel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Engine.Config.MachineLevel"/> class.
        /// </summary>
        public MachineLevel()
        {
        }

        /// <summary>
        /// Sets the level number to which the class applies.
        /// </summary>
        /// <value>
        /// The level number.
        /// </value>
        public int Level { get; set; }

        /// <summary>
        /// Sets the xp thresholds for level-up.
        /// </summary>
        /// <value>
        /// The xp thresholds.
        /// </value>
        public double[] RequiredXP { get; set; }

        /// <summary>
        /// Sets the rewards, based on the XP arrived at, for the level-up.
        /// </summary>
        /// <value>
        /// The credit rewards.
        /// </value>
        public double[] LevelUpCreditReward { get; set; }

        /// <summary>
        /// Sets the free spin reward number for a given levelup.
        /// </summary>
        public double[] LevelUpSpinReward { get; set; }

        /// <summary>
        /// Sets the credit rewards for the given daily bonus package.
        /// </summary>
        public double[] DailyBonusCreditReward { get; set; }

    }


}
