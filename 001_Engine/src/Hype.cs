using System.Collections.Generic;
using System.Linq;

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

        /// <summary>
        /// The line case: once the first NumSymbolsLandedBeforeHypeWinStarts cells of the line
        /// match (wilds too when IsWildCombinable), the reels of the line's cells up to Count are
        /// played up, whether or not the win then comes.
        /// </summary>
        protected bool IsLineHyped(List<SymbolWithPosition> line, SlotConfig config, System.Func<Symbol, int, bool> matches, out List<bool> hypedReels)
        {
            hypedReels = Enumerable.Repeat(false, config.ReelCount).ToList();
            int landed = 0;
            while (landed < line.Count && landed < NumSymbolsLandedBeforeHypeWinStarts
                && ((IsWildCombinable && line[landed].Symbol.IsWild()) || matches(line[landed].Symbol, landed)))
            {
                landed++;
            }
            if (landed < NumSymbolsLandedBeforeHypeWinStarts)
            {
                return false;
            }

            bool any = false;
            for (int i = landed; i < line.Count && i < Count; i++)
            {
                hypedReels[line[i].x] = true;
                any = true;
            }
            return any;
        }

        protected bool IsInSet(Symbol symbol)
        {
            return Symbols.Any(s => s.Name == symbol.Name);
        }
    }

    public class LineHype : Hype
    {
        public bool IsHyped(List<SymbolWithPosition> line, SlotConfig config, out List<bool> hypedReels)
        {
            return IsLineHyped(line, config, (s, i) => s.Name == Symbols[0].Name, out hypedReels);
        }
    }

    public class SetLineHype : Hype
    {
        public bool IsHyped(List<SymbolWithPosition> line, SlotConfig config, out List<bool> hypedReels)
        {
            return IsLineHyped(line, config, (s, i) => IsInSet(s), out hypedReels);
        }
    }

    public class OrderedLineHype : Hype
    {
        public bool IsHyped(List<SymbolWithPosition> line, SlotConfig config, out List<bool> hypedReels)
        {
            return IsLineHyped(line, config, (s, i) => i < Symbols.Count && Symbols[i].Name == s.Name, out hypedReels);
        }
    }

    public class ScatterHype : Hype
    {
        /// <summary>
        /// Once NumSymbolsLandedBeforeHypeWinStarts of the set have landed, counting reel by
        /// reel, every later reel is played up.
        /// </summary>
        public bool IsHyped(MachineSymbols symbols, SlotConfig config, out List<bool> hypedReels)
        {
            hypedReels = Enumerable.Repeat(false, config.ReelCount).ToList();
            int landed = 0;
            bool any = false;
            for (int x = 0; x < symbols.Count && x < hypedReels.Count; x++)
            {
                if (landed >= NumSymbolsLandedBeforeHypeWinStarts)
                {
                    hypedReels[x] = true;
                    any = true;
                }
                landed += symbols[x].Count(s => IsInSet(s) || (IsWildCombinable && s.IsWild()));
            }
            return any;
        }
    }
}
