using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// One row of a machine's Anticipation sheet: the symbols whose landing makes the remaining
    /// reels spin longer, with the sounds played as they land.
    /// </summary>
    public class Anticipation
    {
        public List<Symbol> Symbols { get; set; }
        public int Count { get; set; }
        public string HitSound { get; set; }
        public string MatchSound { get; set; }

        /// <summary>
        /// 2 when the sheet leaves it blank, so the VFX always plays.
        /// </summary>
        public int RequiredSymbolCountForVFX { get; set; }
        public bool SkipWild { get; set; }
    }

    public class LineAnticipation : Anticipation
    {
    }

    public class SetLineAnticipation : Anticipation
    {
    }

    public class OrderedLineAnticipation : Anticipation
    {
    }

    public class ScatterAnticipation : Anticipation
    {
    }

    public class SuperSymbolAnticipation : Anticipation
    {
    }
}
