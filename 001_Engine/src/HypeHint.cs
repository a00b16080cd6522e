/*
 * Carries hype hints for a spin: a chance for each HypeType, an optional near hit (its payout,
 * reel index and direction) and a payout. ChanceMap, NearHit and Payout stay null until assigned.
 */
using System.Collections.Generic;
using Engine;
using Engine.Config;

namespace Engine
{
    public class HypeHint
    {
        public HypeHint()
        {
        }

        public Dictionary<HypeType, double> ChanceMap { get; set; }
        public NearHitHint NearHit { get; set; }
        public Payout Payout { get; set; }
    }

    public class NearHitHint
    {
        public NearHitHint()
        {
        }
        public Payout Payout { get; set; }
        public int ReelIndex { get; set; }
        public bool Downward { get; set; }
    }
}
