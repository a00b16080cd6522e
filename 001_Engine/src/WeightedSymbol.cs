/*
 * A reel symbol with a base weight and a lucky weight; GetWeight blends between them by a luck
 * factor.
 */
using System;
using Engine.Config;

namespace Engine
{
    public class WeightedSymbol
    {
        public WeightedSymbol()
        {
        }

        public Symbol Symbol { get; set; }
        public int BaseWeight { get; set; }
        public int LuckyWeight { get; set; }

        public int SubPiecePosition { get; set; }
        public int TotalPieces { get; set; }
        public string ShiftType { get; set; }

        public int GetWeight(double luckFactor)
        {
            // With base 10, lucky 30 and factor 0.25 the result is 15. A factor of 0.125 gives
            // 12.5, which Convert.ToInt32 rounds to the even 12. Factors outside 0 to 1 go beyond
            // either weight.
            return Convert.ToInt32(BaseWeight + (LuckyWeight - BaseWeight) * luckFactor);
        }
    }
}
