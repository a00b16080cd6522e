namespace Engine
{
    /// <summary>
    /// One player level from the Levels sheet of the game config: the experience that reaches it,
    /// what reaching it grants, and the credit bands managed mode steers between.
    /// </summary>
    public class Level
    {
        public Level()
        {
        }

        public int LevelNum { get; set; }
        public double RequiredExp { get; set; }

        /// <summary>
        /// Experience per credit bet at this level.
        /// </summary>
        public double ExpSpinMultiplier { get; set; }

        public double CreditGrant { get; set; }
        public double WinPointsGrant { get; set; }
        public string ResourceGrant { get; set; }
        public double ResourceGrantAmount { get; set; }
        public double DailyBonus { get; set; }

        public double QuestSmallReward { get; set; }
        public double QuestMediumReward { get; set; }
        public double QuestLargeReward { get; set; }

        public double LowerBand { get; set; }
        public double UpperBand { get; set; }
        public double UpperBandOuter { get; set; }

        /// <summary>
        /// Every member is a value or a string, so a memberwise copy is already independent.
        /// </summary>
        public Level DeepCopy()
        {
            return (Level)MemberwiseClone();
        }
    }
}
