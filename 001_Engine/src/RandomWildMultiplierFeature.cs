/*
 * Before each spin, draws a multiplier from weighted config options and prepares an inactive
 * display mechanic. After the spin, every credit winning line containing at least one wild gets a
 * copied payout scaled by that multiplier. The mechanic is added to the result only if at least
 * one line was multiplied. PostSpinUpdate reads the mechanic that PreSpinUpdate created, so
 * PreSpinUpdate must run first.
 */
using System;
using System.Linq;
using Engine.Config;

namespace Engine
{
    public class RandomWildMultiplierFeature : ISlotFeature
    {
        public RandomWildMultiplierFeature(SlotConfig config)
        {
            this.Config = config;
        }

        private SlotConfig Config { get; set; }
        private Random Rand = new Random();
        private RandomWildMultiplierDisplayMechanic DisplayMechanic { get; set; }

        public virtual void PostResourceGrantedUpdate(SpinResult spin, User user)
        {}

        public virtual void PostSpinUpdate(SpinResult spin, User user)
        {
            foreach (var winning in spin.Winnings)
            {
                if (winning is WinningLine)
                {
                    var line = winning as WinningLine;
                    // Only the presence of a wild matters: one wild or several give the same
                    // multiplier.
                    int wildCount = line.Symbols.Where(s => s.Symbol.IsWild()).Count();
                    if (wildCount > 0 && line.Payout.IsCredits)
                    {
                        // The multiplied amount is set on the clone, and the clone then replaces
                        // the line's payout.
                        Payout p = line.Payout.Clone();
                        p.Amount *= this.DisplayMechanic.Multiplier;
                        line.Payout = p;
                        this.DisplayMechanic.IsActiveInSpin = true;
                    }
                }
            }

            if (this.DisplayMechanic.IsActiveInSpin)
            {
                spin.DisplayMechanics.Add(this.DisplayMechanic);
            }
        }

        public virtual void PreSpinUpdate(MachineSymbols visibleSymbols, User user){
            this.DisplayMechanic = new RandomWildMultiplierDisplayMechanic();
            RandomWildMultiplierOption randMultiplier = SelectRandomWildMultiplierOption();
            this.DisplayMechanic.Multiplier = randMultiplier.Multiplier;
            this.DisplayMechanic.IsActiveInSpin = false;
        }

        protected RandomWildMultiplierOption SelectRandomWildMultiplierOption()
        {
            WeightedTable<RandomWildMultiplierOption> cumulativeDistribution = new WeightedTable<RandomWildMultiplierOption>(o => o.Weight, this.Config.RandomWildMultiplierOptions);                                
            // A random value in [0, Sum) selects an option in proportion to its weight.
            return cumulativeDistribution.Select(Rand.Next(cumulativeDistribution.Sum)); 
        }
    }
}
