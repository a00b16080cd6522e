namespace Engine
{
    /// <summary>
    /// One row of a machine's RandomWildMultiplierOptions (or RandomWildSymbMultiplierOptions)
    /// sheet: a multiplier for wins with wilds, by weight.
    /// </summary>
    public class RandomWildMultiplierOption
    {
        public int Multiplier { get; set; }
        public int Weight { get; set; }

        /// <summary>
        /// Read from the RandomWildSymbMultiplierOptions sheet: the multiplier goes on each wild
        /// symbol rather than on the win.
        /// </summary>
        public bool IsWildSymbols { get; set; }
    }
}
