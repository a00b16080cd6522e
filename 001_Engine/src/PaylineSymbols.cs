using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// The cells one payline runs through on a spin's reel window, from the first reel on.
    /// </summary>
    public class PaylineSymbols : List<SymbolWithPosition>
    {
        public PaylineSymbols()
        {
        }

        public PaylineSymbols(IEnumerable<SymbolWithPosition> symbols)
            : base(symbols)
        {
        }

        public Payline Payline { get; set; }

        /// <summary>
        /// The multiplier the line's multiplier symbols (Multiplier above 1) give it, combined as
        /// the machine's WildBehavior says; 1 when there are none.
        /// </summary>
        public double GetMultiplierTotal(SlotConfig config)
        {
            List<double> multipliers = this.Select(s => s.Symbol.Multiplier).Where(m => m > 1).ToList();
            if (multipliers.Count == 0)
            {
                return 1;
            }

            switch (config.WildBehavior)
            {
                case WildMultiplierType.Add:
                    return multipliers.Sum();
                case WildMultiplierType.Largest:
                    return multipliers.Max();
                default:
                    return multipliers.Aggregate(1.0, (total, m) => total * m);
            }
        }
    }

    public static class PaylineEx
    {
        /// <summary>
        /// True when the longer line's cells hold every cell of the shorter line's run of symbol
        /// (wilds included) from its first reel, so the longer win already pays those cells.
        /// </summary>
        public static bool Overrules(List<SymbolWithPosition> longer, List<SymbolWithPosition> shorter, Symbol symbol)
        {
            foreach (SymbolWithPosition cell in shorter)
            {
                if (cell.Symbol.Name != symbol.Name && !cell.Symbol.IsWild())
                {
                    break;
                }
                if (!longer.Any(c => c.x == cell.x && c.y == cell.y))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
