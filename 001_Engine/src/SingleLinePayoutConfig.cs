using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// A wild option: the multiplier applied, with its chance, and a separate chance used for
    /// mystery symbols.
    /// </summary>
    public class WildPayout
    {
        public WildPayout()
        {
        }

        public double Multiplier { get; set; }

        public double Chance { get; set; }

        public double MysteryChance { get; set; }
    }

    /// <summary>
    /// A replay count with the chance of it being used.
    /// </summary>
    public class ReplayPayout{
        public ReplayPayout(){}

        public double ReplayCount{get;set;}

        public double Chance{get;set;}
    }

    /// <summary>
    /// A Payout configuration for a single payline. This includes what a given wins pattern should Pay, a chance of misrepresenting 
    /// the win pattern, a chance of having the payout accompanied by a wild, a set of shift chances, a priority, and a set of hype weights
    /// </summary>
    public class SingleLinePayoutConfig
    {
        /// <summary>
        /// Gives every shift bucket the value -1, which GetShift skips, so only buckets set in the
        /// config can be chosen.
        /// </summary>
        public SingleLinePayoutConfig()
        {
            var numShift = System.Enum.GetValues(typeof(ShiftChance)).Length;
            ShiftBuckets = new double[numShift];
            for (int i = 0; i < numShift; i++)
            {
                ShiftBuckets[i] = -1.0;
            }
        }
        /// <summary>
        /// Gets or sets the payout that should be applied for the set of symbols defined by 
        /// this payline config.
        /// </summary>
        /// <value>
        /// The payout.
        /// </value>
        public Payout Payout { get; set; }

        /// <summary>
        /// Gets or sets the priority, which is used to sort the execution of paylines from 
        /// highest to lowest.
        /// </summary>
        /// <value>
        /// The priority.
        /// </value>
        public int Priority { get; set; }

        /// <summary>
        /// Gets or sets the overall chance that this payout occurs.
        /// </summary>
        /// <value>
        /// The overall hit chance.
        /// </value>
        public double OverallHit { get; set; }

        /// <summary>
        /// The chance that this will occur when one of the "Standard" reels is selected
        /// </summary>
        public double StandardHit { get; set; }


        /// <summary>
        /// Gets or sets the wild chances, which describes the probability of the payline awarding
        /// a wild and what the multiplier applied to that wild should be.
        /// </summary>
        /// <value>
        /// The wild chances.
        /// </value>
        public List<WildPayout> WildChances { get; set; }
        /// <summary>
        /// Gets or sets the replay chances, which is a replay count and some percent chance
        /// of that replay count being used for processing the payline.
        /// </summary>
        /// <value>The replay chances.</value>
        public List<ReplayPayout> ReplayChances { get; set; }

        public Dictionary<HypeType, double> HypeChance { get; set; }

        public double[] ShiftBuckets { get; set; }

        /// <summary>
        /// Walks the shift buckets in enum order and adds up their odds. With odds 0.2 and 0.3, a
        /// roll of 0.1 picks the first, 0.4 picks the second, and 0.6 gives DontCare. Buckets of
        /// zero or less are skipped.
        /// </summary>
        public ShiftChance GetShift(double roll)
        {
            double runningTotal = 0;
            foreach (var shift in System.Enum.GetValues(typeof(ShiftChance)).Cast<ShiftChance>())
            {
                int shiftIndex = (int)shift;
                // The enum values are used as indexes, so they must run from 0 up to the array
                // length minus 1.
                double odds = ShiftBuckets[shiftIndex];
                if (odds <= 0)
                {
                    continue;
                }
                if (roll < runningTotal + odds)
                {
                    return shift;
                }
                runningTotal += odds;
            }
            return ShiftChance.DontCare;
        }
    }

    /// <summary>
    /// In some cases, we have specific payout patterns that might occur with a wild, but only when winning.
    /// For example, in Weapon X, the fruits can trigger the freespins, but might also be accompanied by a wild for a 
    /// higher payout. In these special cases, we want to check this FIRST, before falling back on other paylines, thus the
    /// SingleLineLossConfig and the NoWild probabilities.
    /// </summary>
    public class SingleLineLossConfig
    {
        public SingleLineLossConfig()
        {
        }

        /// <summary>
        /// Gets or sets the payout.
        /// </summary>
        /// <value>
        /// The payout.
        /// </value>
        public Payout Payout { get; set; }

        /// <summary>
        /// Some payout options bool as cascading decisions for what payout to take, such that certain payout patterns MUST follow an 
        /// order which is defined in that test data:
        ///	First sub bool: Find Locs | Last Chance -> Find Locs does not trigger any hype, regardless and is a backup-plan if no payout fits
        ///	-> Loss rolls take effect right away.
        /// </summary>
        /// <value>
        /// The type of the optional pattern.
        /// </value>
        public PatternType OptionalPatternType { get; set; }

        /// <summary>
        /// Gets or sets the loss chance.
        /// </summary>
        /// <value>
        /// The loss chance.
        /// </value>
        public double LossChance { get; set; }

        /// <summary>
        /// Gets or sets the no wild.
        /// </summary>
        /// <value>
        /// The no wild.
        /// </value>
        public double NoWild { get; set; }

        /// <summary>
        /// Gets or sets the wild chances.
        /// </summary>
        /// <value>
        /// The wild chances.
        /// </value>
        public List<WildPayout> WildChances { get; set; }

        /// <summary>
        /// Gets or sets the hype chance.
        /// </summary>
        /// <value>
        /// The hype chance.
        /// </value>
        public Dictionary<HypeType, double> HypeChance { get; set; }

        public double[] ShiftBuckets { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Engine.SingleLineLossConfig"/>
        /// defines wild chances independently of the wild chances defined for the payout matched by
        /// the win pattern.
        /// </summary>
        /// <value>
        /// <c>true</c> if define wild chances; otherwise, <c>false</c>.
        /// </value>
        public bool DefinesWildChances { get; set; }

        /// <summary>
        /// Defines all the available pattern types for execution 
        /// </summary> 
        public enum PatternType
        {
            Default = 0,//Must follow order of executions in file 
            NearHit = 1,
        }


        /// <summary>
        /// Whether or not the payline represented by this configuration
        /// has a Payout that matches the specified pattern.
        /// </summary>
        /// <param name='payline'>Symbols using on the payline to rank</param>
        public bool MatchesLine(PaylineSymbols payline)
        {
            LinePayout linePayout = this.Payout as LinePayout;
            return linePayout != null && linePayout.LineMatches(payline, false);
        }

        /// <summary>
        /// Rolls for whether or not the payline should also include a wild, given the wild probabilities configuration.
        /// </summary>
        /// <returns>The for wild.</returns>
        /// <param name="roll">Roll.</param>
        public WildPayout RollForWild(double roll)
        {
            if (roll < NoWild)
            {
                return null;
            }

            double runningTotal = NoWild;
            for (int i = 0; i < WildChances.Count; i++)
            {
               
                if (roll < WildChances[i].Chance + runningTotal)
                {
                    return WildChances[i];
                }
                runningTotal += WildChances[i].Chance;
            }
            return null;
        }

        /// <summary>
        /// Same stacking as the payout version. ShiftBuckets is not filled in here, so it must be
        /// set before calling.
        /// </summary>
        public ShiftChance GetShift(double roll)
        {
            double runningTotal = 0;
            foreach (var shift in System.Enum.GetValues(typeof(ShiftChance)).Cast<ShiftChance>())
            {
                int shiftIndex = (int)shift;
                double odds = ShiftBuckets[shiftIndex];
                if (odds <= 0)
                {
                    continue;
                }
                if (roll < runningTotal + odds)
                {
                    return shift;
                }
                runningTotal += odds;
            }
            return ShiftChance.DontCare;
        }
    }
}
