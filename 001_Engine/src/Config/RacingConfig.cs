using Excel;

namespace Engine.Config
{
    /// <summary>
    /// Tuning values for the racing feature. The placement notes below show that dividing 10,000 by
    /// 100 and 200 gives MoveMax 100 and MoveMin 50.
    /// </summary>
    public class RacingConfig
    {
        public RacingConfig()
        {
        }
        /// <summary>
        /// Gets or sets the contenders.
        /// </summary>
        /// <value>
        /// The contenders.
        /// </value>
        public int Contenders { get; set; }
        /// <summary>
        /// Gets or sets the spins before victory min.
        /// </summary>
        /// <value>
        /// The spins before victory min.
        /// </value>
        public int MoveMin { get; set; }
        /// <summary>
        /// Gets or sets the spins before victory max.
        /// </summary>
        /// <value>
        /// The spins before victory max.
        /// </value>
        public int MoveMax { get; set; }
        /// <summary>
        /// Gets or sets the maximum separation distance.
        /// </summary>
        /// <value>
        /// The maximum separation distance.
        /// </value>
        public int MaxSeperationDistance { get; set; }
        /// <summary>
        /// Gets or sets the player spin min boost.
        /// </summary>
        /// <value>
        /// The player spin min boost.
        /// </value>
        public int BigWinMinBoost { get; set; }
        /// <summary>
        /// Gets or sets the player spin max boost.
        /// </summary>
        /// <value>
        /// The player spin max boost.
        /// </value>
        public int BigWinMaxBoost { get; set; }
        /// <summary>
        /// Gets or sets the Resource Boost to the low tier reward.
        /// </summary>
        /// <value>
        /// The small reward resource minimum.
        /// </value>
        public int SmallRewardMin { get; set; }
        /// <summary>
        /// Gets or sets the Resource Boost to the low tier reward.
        /// </summary>
        /// <value>
        /// The small reward resource maximum.
        /// </value>
        public int SmallRewardMax { get; set; }
        /// <summary>
        /// Gets or sets the frequency with which the racer receives the low tier reward
        /// </summary>
        /// <value>
        /// The small reward frequency.
        /// </value>
        public float SmallRewardFrequency { get; set; }
        /// <summary>
        /// Gets or sets the Resource Boost to the medium tier reward.
        /// </summary>
        /// <value>
        /// The medium reward resource minimum.
        /// </value>
        public int MediumRewardMin { get; set; }
        /// <summary>
        /// Gets or sets the Resource Boost to the medium tier reward.
        /// </summary>
        /// <value>
        /// The mediumgum reward resource maximum.
        /// </value>
        public int MediumlRewardMax { get; set; }
        /// <summary>
        /// Gets or sets the frequency with which the racer receives the medium tier reward
        /// </summary>
        /// <value>
        /// The medium reward frequency.
        /// </value>
        public float MediumRewardFrequency { get; set; }
        /// <summary>
        /// Gets or sets the 1st Place Prize, divided by MoveMin and MoveMax for the player spins
        /// Note: 10,000 means a min of 100 and max of 200 player spins
        /// </summary>
        /// <value>
        /// The first place.
        /// </value>
        public int FirstPlace { get; set; }
        /// <summary>
        /// Gets or sets the 2nd Place Prize, divided by MoveMin and MoveMax for the player spins
        /// Note: 20,000 means a min of 200 and max of 400 player spins
        /// </summary>
        /// <value>
        /// The second place.
        /// </value>
        public int SecondPlace { get; set; }
        /// <summary>
        /// Gets or sets the 3rd Place Prize, divided by MoveMin and MoveMax for the player spins
        /// Note: 30,000 means a min of 300 and max of 600 player spins
        /// </summary>
        /// <value>
        /// The third place.
        /// </value>
        public int ThirdPlace { get; set; }
        /// <summary>
        /// Gets or sets the placement variance adds randomization to whether or not a racer scores placement points.
        /// </summary>
        /// <value>
        /// The placement variance.
        /// </value>
        public int PlacementVariance { get; set; }
        /// <summary>
        /// Gets or sets the finish line distance.
        /// </summary>
        /// <value>
        /// The finish line distance.
        /// </value>
        public float FinishLineDistance { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Engine.Config.RacingConfig"/>
        /// allow big win and placement rewards to stack
        /// </summary>
        /// <value>
        /// <c>true</c> if allow reward overlap; otherwise, <c>false</c>.
        /// </value>
        public bool AllowRewardOverlap { get; set; }

        /// <summary>
        /// Gets or sets the number of spins that must be completed before
        /// the small / medium reward icon is shown.
        /// </summary>
        /// <value>The least spins before showing reward collect.</value>
        public int LeastSpinsBeforeShowingRewardCollect { get; set; }
    }
}
