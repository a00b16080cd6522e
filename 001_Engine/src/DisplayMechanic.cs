/*
 * Plain data objects that tell the display which visual effect to play for a spin. Each subclass
 * of the empty DisplayMechanic base holds only the fields its own effect needs. A single list of
 * the base type can therefore carry any mix of effects, as SpinResult.DisplayMechanics does. None
 * of these classes hold any logic.
 */
using System.Collections.Generic;
using Engine;
using Engine.Config;

namespace Engine
{
    /// <summary>
    /// Has no members and cannot be created itself; it only gives the effect classes a shared type
    /// for lists.
    /// </summary>
    public abstract class DisplayMechanic
    {
    }

    public class SpawnSymbolVFXDisplayMechanic : DisplayMechanic
    {
        public Symbol Symbol;
    }

    public class HoldReelsDisplayMechanic : DisplayMechanic
    {
        public List<int> ReelsToHold;
    }

    public class MergeMegaReelDisplayMechanic : DisplayMechanic
    {
        public int[] ReelsToMerge;
        public int ReelToDisplay;
        public int MaxSpins;
        public int CurrentSpin;
    }

    public class ReelCustomStopOrderDisplayMechanic : DisplayMechanic
    {
        public int[] ReelStopOrder;
    }

    public class SuperStackDisplayMechanic : DisplayMechanic
    {
        public Symbol Symbol;
    }

    public class ChainsDisplayMechanic : DisplayMechanic
    {
        /// <summary>
        /// Starts as an empty list, so callers can add grid positions without a null check.
        /// </summary>
        public List<Point2> ChainsToBreak = new List<Point2>();
    }

    public class WildBurstDisplayMechanic : DisplayMechanic
    {
        public WildBurstDisplayMechanic()
        {
            // Points starts empty so callers can add to it at once; it is null again only if
            // someone assigns null.
            Points = new List<Point>();
        }

        public Symbol WildSymbol { get; set; }
        public bool UseSingleVFX { get; set; }
        /// <summary>
        /// Uses the same WildBurstShape type as MegaSymbolDisplayMechanic.Shape, so both effects
        /// describe their area the same way.
        /// </summary>
        public WildBurstShape Shape { get; set; }
        public List<Point> Points { get; set; }
    }

    public class MegaSymbolDisplayMechanic : DisplayMechanic
    {
        public MegaSymbolDisplayMechanic()
        {
            Points = new List<Point>();
        }

        public Symbol Symbol { get; set; }
        public bool UseSingleVFX { get; set; }
        public WildBurstShape Shape { get; set; }
        public List<Point> Points { get; set; }
    }

    public class RandomWildMultiplierDisplayMechanic : DisplayMechanic
    {
        public RandomWildMultiplierDisplayMechanic()
        {
        }

        public int Multiplier { get; set; }

        public bool IsActiveInSpin { get; set; }
    }

    /// <summary>
    /// Keeps the inherited Multiplier and IsActiveInSpin and adds the wild symbol together with its
    /// grid x and y.
    /// </summary>
    public class RandomWildSymbolMultiplierDisplayMechanic : RandomWildMultiplierDisplayMechanic
    {
        public RandomWildSymbolMultiplierDisplayMechanic()
        {
        }

        public SymbolWithPosition WildSymbol { get; set; }
    }

    public class RacingDisplayMechanic : DisplayMechanic
    {
        public RacingDisplayMechanic()
        {
        }

        public bool ShowPreSmallRewardAnimation { get; set; }
        public bool ShowPreMediumRewardAnimation { get; set; }
        public bool ShowPreFinishRewardAnimation { get; set; }
        public bool ShowSmallRewardAnimation { get; set; }
        public bool ShowMediumRewardAnimation { get; set; }
        public bool ShowSmallRewardAnimationLoss { get; set; }
        public bool ShowMediumRewardAnimationLoss { get; set; }
        /// <summary>
        /// Each flag above is independent, so any mix of them can be set at once; RewardAmount is
        /// carried alongside them for display.
        /// </summary>
        public double RewardAmount { get; set; }
    }
}
