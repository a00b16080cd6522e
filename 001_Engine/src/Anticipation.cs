using System.Collections.Generic;
using System.Linq;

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

        /// <summary>
        /// The sounds played as matching symbols land, one after another: HitSound may list
        /// several as "a:b:c". Never empty, so callers can cycle through it.
        /// </summary>
        public string[] GetHitSounds()
        {
            return (HitSound ?? string.Empty).Split(':');
        }

        /// <summary>
        /// The line case: the run of cells from the line's first reel that match (per matches),
        /// stopping at a disabled cell. Once Count have landed, the line's later reels are
        /// anticipated. points holds the run's cells either way, for their hit sounds.
        /// </summary>
        protected bool IsLineAnticipated(List<SymbolWithPosition> line, MachineMask disabledMask,
            System.Func<Symbol, int, bool> matches, out List<int> reels, out List<Point2> points)
        {
            reels = new List<int>();
            points = new List<Point2>();
            foreach (SymbolWithPosition cell in line)
            {
                bool disabled = disabledMask != null && disabledMask[cell.x][cell.y];
                bool wild = cell.Symbol.IsWild() && !SkipWild;
                if (disabled || !(wild || matches(cell.Symbol, points.Count)))
                {
                    break;
                }
                points.Add(new Point2(cell.x, cell.y));
            }

            if (points.Count >= Count && points.Count > 0)
            {
                int lastReel = (int)points[points.Count - 1].x;
                reels.AddRange(line.Select(c => c.x).Where(x => x > lastReel).Distinct());
            }
            return reels.Count > 0;
        }

        protected bool IsInSet(Symbol symbol)
        {
            return Symbols.Any(s => s.Name == symbol.Name);
        }
    }

    public class LineAnticipation : Anticipation
    {
        public bool IsAnticipated(List<SymbolWithPosition> line, out List<int> reels, out List<Point2> points, MachineMask disabledMask)
        {
            return IsLineAnticipated(line, disabledMask, (s, i) => s.Name == Symbols[0].Name, out reels, out points);
        }
    }

    public class SetLineAnticipation : Anticipation
    {
        public bool IsAnticipated(List<SymbolWithPosition> line, out List<int> reels, out List<Point2> points, MachineMask disabledMask)
        {
            return IsLineAnticipated(line, disabledMask, (s, i) => IsInSet(s), out reels, out points);
        }
    }

    /// <summary>
    /// The set's symbols must land in the set's order.
    /// </summary>
    public class OrderedLineAnticipation : Anticipation
    {
        public bool IsAnticipated(List<SymbolWithPosition> line, out List<int> reels, out List<Point2> points, MachineMask disabledMask)
        {
            return IsLineAnticipated(line, disabledMask, (s, i) => i < Symbols.Count && Symbols[i].Name == s.Name, out reels, out points);
        }
    }

    public class ScatterAnticipation : Anticipation
    {
        /// <summary>
        /// Counts the set's symbols reel by reel (wilds don't stand in for scatters, and disabled
        /// cells of the machine's lines don't count); the reels after the one where Count is
        /// reached are anticipated. points holds every matching cell, for their hit sounds.
        /// </summary>
        public bool IsAnticipated(MachineSymbols symbols, SlotConfig config, out List<int> reels, out List<Point2> points)
        {
            reels = new List<int>();
            points = new List<Point2>();
            MachineMask disabledMask = config.Paylines != null && config.Paylines.Count > 0 ? config.Paylines[0].DisabledMask : null;
            for (int x = 0; x < symbols.Count; x++)
            {
                if (points.Count >= Count && points.Count > 0)
                {
                    reels.Add(x);
                }
                for (int y = 0; y < symbols[x].Count; y++)
                {
                    bool disabled = disabledMask != null && disabledMask[x][y];
                    if (!disabled && IsInSet(symbols[x][y]))
                    {
                        points.Add(new Point2(x, y));
                    }
                }
            }
            return reels.Count > 0;
        }
    }

    public class SuperSymbolAnticipation : Anticipation
    {
        /// <summary>
        /// Anticipated when this spin's super symbol (a SuperSymbolVisualBuff among the buffs)
        /// shows the row's symbol: gives the reel it starts on and its size.
        /// </summary>
        public bool IsAnticipated(MachineSymbols symbols, List<Buff> buffs, out int reelIndex, out int size)
        {
            SuperSymbolVisualBuff super = buffs.OfType<SuperSymbolVisualBuff>()
                .FirstOrDefault(b => b.Symbol != null && b.Symbol.Name == Symbols[0].Name);
            reelIndex = super != null ? super.X : -1;
            size = super != null ? super.Size : 0;
            return super != null;
        }
    }
}
