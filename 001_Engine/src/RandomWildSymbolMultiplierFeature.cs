/*
 * After a spin, scales the credit payouts of winning lines that contain wilds. Each wild cell gets
 * a random multiplier, the same cell reuses its multiplier across lines, and a line's payout is
 * multiplied by the product for its wilds. PreSpinUpdate clears the per-spin records, so it runs
 * before PostSpinUpdate on each spin. The assigned multipliers are added to the spin as display
 * mechanics.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// This feature assigns a Random Multiplier from a Random Multiplier Group to a wild symbol found in a win.
    /// </summary>
    public class RandomWildSymbolMultiplierFeature : RandomWildMultiplierFeature
    {

        public RandomWildSymbolMultiplierFeature(SlotConfig config) : base(config)
        {
            Config = config;
            DisplayMechanics = new List<RandomWildSymbolMultiplierDisplayMechanic>();
        }

        private SlotConfig Config { get; set; }

        private List<RandomWildSymbolMultiplierDisplayMechanic> DisplayMechanics { get; set; }

        private Random Rand = new Random();

        public override void PostResourceGrantedUpdate(SpinResult spin, User user)
        {

        }

        public override void PostSpinUpdate(SpinResult spin, User user)
        {
            // 1. check all wins if there is at least one wild symbol in win
            // 2. if exists, select a random multiplier from the determined multiplier group
            //    add new entry to list       
            foreach (Winning winning in spin.Winnings)
            {
                if (winning is WinningLine)
                {
                    WinningLine line = winning as WinningLine;
                    // Example: a line paying 10 with wilds whose multipliers are 2 and 3 gets
                    // newMulti 6, so it pays 60.
                    int nrWilds = line.Symbols.Where(s => s.Symbol.IsWild()).Count();
                    // Lines without wilds, and payouts that are not credits, keep their payout
                    // unchanged.
                    if (nrWilds > 0 && line.Payout.IsCredits)
                    {
                        int newMulti = 1;
                        foreach (SymbolWithPosition wildSymb in line.Symbols.Where(s => s.Symbol.IsWild()))
                        {
                            // Finds a multiplier already assigned to this cell by its x and y; -1
                            // means none has been assigned yet this spin.
                            var wildMultiplier = GetStoredWildMultiplier(wildSymb);
                            if (wildMultiplier < 0)
                            {
                                // A new multiplier is drawn from the base class's option selection
                                // and recorded, so later lines that share this cell reuse it.
                                RandomWildSymbolMultiplierDisplayMechanic mid = new RandomWildSymbolMultiplierDisplayMechanic()
                                {
                                    Multiplier = SelectRandomWildMultiplierOption().Multiplier,
                                    WildSymbol = wildSymb,
                                    IsActiveInSpin = true
                                };
                                DisplayMechanics.Add(mid);
                                wildMultiplier = mid.Multiplier;
                            }
                            newMulti *= wildMultiplier;
                        }
                        // The line receives the cloned payout with its amount scaled.
                        Payout tmpPayout = line.Payout.Clone();
                        tmpPayout.Amount = tmpPayout.Amount * newMulti;                        
                        line.Payout = tmpPayout;
                    }
                }
            }
            // Every entry is created with IsActiveInSpin true, so in practice any non-empty list
            // is added.
            if (DisplayMechanics.Count > 0 && DisplayMechanics[0].IsActiveInSpin)
            {
                spin.DisplayMechanics.AddRange(DisplayMechanics.ToArray());
            }
        }

        /// <summary>
        /// Clearing here stops a cell from keeping a multiplier from an earlier spin.
        /// </summary>
        public override void PreSpinUpdate(MachineSymbols visibleSymbols, User user)
        {
            DisplayMechanics.Clear();
        }

        private int GetStoredWildMultiplier(SymbolWithPosition symb)
        {
            foreach (RandomWildSymbolMultiplierDisplayMechanic m in DisplayMechanics)
            {
                if (m.WildSymbol.x == symb.x && m.WildSymbol.y == symb.y)
                    return m.Multiplier;
            }
            return -1;
        }
    }
}
