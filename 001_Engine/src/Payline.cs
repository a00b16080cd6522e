using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// One payline: the cells of the reel window it runs through, Mask[reel][row].
    /// </summary>
    public class Payline
    {
        /// <summary>
        /// The line's number on the PayLines sheet (its position for "All" lines).
        /// </summary>
        public int Index { get; set; }
        public MachineMask Mask { get; set; }

        /// <summary>
        /// Cells marked -1 on the PayLines sheet: on the line but never paying.
        /// </summary>
        public MachineMask DisabledMask { get; set; }

        /// <summary>
        /// The line's place among the lines that start on the same row of the first reel, and how
        /// many such lines there are.
        /// </summary>
        public int BucketIndex { get; set; }
        public int MaxBucketIndex { get; set; }

        public Payline(int index, int reelCount, int rowCount)
        {
            Index = index;
            Mask = new MachineMask(reelCount, rowCount);
            DisabledMask = new MachineMask(reelCount, rowCount);
        }

        /// <summary>
        /// The symbols on this line's cells, reel by reel.
        /// </summary>
        public PaylineSymbols GetMaskedLine(MachineSymbols symbols)
        {
            PaylineSymbols line = new PaylineSymbols { Payline = this };
            for (int x = 0; x < Mask.Count && x < symbols.Count; x++)
            {
                for (int y = 0; y < Mask[x].Count && y < symbols[x].Count; y++)
                {
                    if (Mask[x][y])
                    {
                        line.Add(new SymbolWithPosition { Symbol = symbols[x][y], x = x, y = y });
                    }
                }
            }
            return line;
        }
    }

    /// <summary>
    /// A true/false per cell of the reel window, one ReelMask per reel.
    /// </summary>
    public class MachineMask : List<ReelMask>
    {
        public MachineMask()
        {
        }

        /// <summary>
        /// Starts with the reels of another mask; the reels themselves are shared.
        /// </summary>
        public MachineMask(IEnumerable<ReelMask> reels)
            : base(reels)
        {
        }

        /// <summary>
        /// All cells false.
        /// </summary>
        public MachineMask(int reelCount, int rowCount)
        {
            for (int reel = 0; reel < reelCount; reel++)
            {
                Add(new ReelMask(new bool[rowCount]));
            }
        }
    }

    /// <summary>
    /// A true/false per row of one reel.
    /// </summary>
    public class ReelMask : List<bool>
    {
        public ReelMask(IEnumerable<bool> rows)
            : base(rows)
        {
        }
    }
}
