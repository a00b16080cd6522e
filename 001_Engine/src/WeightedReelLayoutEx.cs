using System;

namespace Engine
{
    public static class WeightedReelLayoutEx
    {
        /// <summary>
        /// A symbol of the list drawn by its BaseWeight.
        /// </summary>
        public static Symbol PickSymbolFromWeightedList(WeightedReelLayout weights, Random rand)
        {
            WeightedTable<WeightedSymbol> table = new WeightedTable<WeightedSymbol>(w => w.BaseWeight, weights);
            return table.Select(rand.Next(table.Sum)).Symbol;
        }
    }
}
