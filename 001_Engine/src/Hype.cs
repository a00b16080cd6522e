using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// One row of a machine's Hype sheet: a near-win the reels play up (slow stops, a sound) when
    /// its symbols start to line up.
    /// </summary>
    public class Hype
    {
        public List<Symbol> Symbols { get; set; }

        /// <summary>
        /// The sheet's line type ("Line", "SetLine", "OrderedLine", "Scatter"), which also picks
        /// the kind.
        /// </summary>
        public string LineType { get; set; }
        public int Count { get; set; }
        public string HypeType { get; set; }
        public int NumSymbolsLandedBeforeHypeWinStarts { get; set; }
        public int Weight { get; set; }
        public double HypeChanceOnWin { get; set; }
        public double HypeChanceOnLoss { get; set; }
        public bool IsWildCombinable { get; set; }
        public float HypeSeconds { get; set; }
        public string HitSound { get; set; }

        /// <summary>
        /// Set by the spin that qualifies this hype: its index in the machine's Hype list and the
        /// reels it plays on.
        /// </summary>
        public int ID { get; set; }
        public List<bool> ReelHypes { get; set; }
    }

    public class LineHype : Hype
    {
    }

    public class SetLineHype : Hype
    {
    }

    public class OrderedLineHype : Hype
    {
    }

    public class ScatterHype : Hype
    {
    }
}
