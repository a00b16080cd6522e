/*
 * Before a spin is evaluated, stamps one or more bursts of a replacement symbol onto the visible
 * grid; after the spin, puts the original symbols back and adds the burst positions as a display
 * mechanic. PreSpinUpdate draws the number of bursts from weighted options and then draws
 * placements from weighted positions without replacement. It skips any placement whose shape would
 * cover a special or tall symbol. ToSwap and DisplayMechanic carry state between the two calls, so
 * PreSpinUpdate must run before PostSpinUpdate on each spin.
 */
using System.Collections.Generic;
using System.Linq;
using System;


namespace Engine
{
    public class WildBurstSlotFeature : ISlotFeature
    {
        public WildBurstSlotFeature(SlotConfig config)
        {
            Config = config;
            ToSwap = new List<SwappedSymbols>();
        }

        private class SwappedSymbols
        {
            public Symbol Symbol { get; set; }
            public Point Point { get; set; }
        }

        private SlotConfig Config { get; set; }

        private WildBurstDisplayMechanic DisplayMechanic { get; set; }

        private List<SwappedSymbols> ToSwap { get; set; }

        private Random Rand = new Random();

        public void PostResourceGrantedUpdate(SpinResult spin, User user)
        {

        }

        public void PreSpinUpdate(MachineSymbols machineSymbols, User user)
        {
            // A drawn option with Quantity 0 means no burst this spin, and the null mechanic makes
            // PostSpinUpdate skip the restore.
            WeightedTable<Config.WildBurstOption> optionTable = new WeightedTable<Config.WildBurstOption>((o) => { return o.Weight; }, Config.WildBurstOptions);
            Config.WildBurstOption option = optionTable.Select(Rand.Next(optionTable.Sum));
            if (option.Quantity == 0)
            {
                DisplayMechanic = null;
                return;
            }
            DisplayMechanic = new WildBurstDisplayMechanic();            

            Symbol replacementSymb = null;
            //if a specific symbol has been defined, attempt to find it
            if (string.IsNullOrEmpty(Config.WildBurstReplacementSymbol))
            {
                // With no replacement symbol named, the first symbol of type "Wild" is used; a
                // named symbol is matched case-insensitively through ToLower.
                replacementSymb = Config.Symbols.FirstOrDefault(s => s.Type == "Wild");
            }
            else
            {
                replacementSymb = Config.Symbols.FirstOrDefault(s => s.Name.ToLower() == Config.WildBurstReplacementSymbol.ToLower());
            }

            if (replacementSymb == null)
            {
                throw new Exception("No WildBurstReplacementSymbol defined in the machine tab and no wild symbol found");
            }

            DisplayMechanic.WildSymbol = replacementSymb;
            DisplayMechanic.UseSingleVFX = Config.WildBurstReplacementSymbolSingleVFX;


            DisplayMechanic.Shape = Config.WildBurstShape;
            // The table is rebuilt each spin and each drawn placement is removed from it, so no
            // position is used twice in one spin.
            WeightedTable<Config.WildBurstPositionWeight> weightTable = new WeightedTable<Config.WildBurstPositionWeight>((weight) => { return weight.Weight; }, Config.WildBurstPositionWeights);
            // i goes up only when a placement is accepted. The loop ends when the quantity is
            // reached or the weights run out, so fewer bursts than requested can be placed.
            // Example: Quantity 2 with three positions, the first one blocked, places bursts only
            // at the other two.
            for (int i = 0; i < option.Quantity;)
            {
                if (weightTable.Sum <= 0)
                {
                    break;
                }
                Config.WildBurstPositionWeight posWeight = weightTable.Select(Rand.Next(weightTable.Sum));
                weightTable.Remove(posWeight);
                bool blockedPosition = false;
                for (var Y = 0; Y < Config.WildBurstShape.Height; Y++)
                {
                    for (var X = 0; X < Config.WildBurstShape.Width; X++)
                    {
                        Point curPos = new Point(posWeight.X + X, posWeight.Y + Y);
                        // Each shape cell is offset from the placement corner, and cells beyond
                        // the reel count or the reel's length are skipped rather than indexed.
                        if (Config.WildBurstShape.Grid[X, Y] && curPos.X < machineSymbols.Count && curPos.Y < machineSymbols[curPos.X].Count)
                        {
                            Symbol symb = machineSymbols[curPos.X][curPos.Y];
                            // A burst that would cover any special or tall symbol is rejected
                            // entirely.
                            if (Config.SpecialSymbols.Contains(symb.Name) || Config.TallSymbols.Contains(symb.Name))
                            {
                                blockedPosition = true;
                            }
                        }
                    }
                }

                // A blocked placement is dropped, not retried, because it has already been removed
                // from the table.
                if (blockedPosition)
                {
                    continue;
                }

                for (var Y = 0; Y < Config.WildBurstShape.Height; Y++)
                {
                    for (var X = 0; X < Config.WildBurstShape.Width; X++)
                    {
                        Point curPos = new Point(posWeight.X + X, posWeight.Y + Y);
                        if (Config.WildBurstShape.Grid[X, Y] && curPos.X < machineSymbols.Count && curPos.Y < machineSymbols[curPos.X].Count)
                        {
                            Symbol symb = machineSymbols[curPos.X][curPos.Y];
                            machineSymbols[curPos.X][curPos.Y] = replacementSymb;
                            // The original symbol is kept per cell so PostSpinUpdate can put it
                            // back; overlapping bursts record the wild as the earlier symbol for
                            // shared cells, so the swaps are undone last to first.
                            ToSwap.Add(new SwappedSymbols() { Point = curPos, Symbol = symb });
                        }
                    }
                }

                // The mechanic records only the placement's corner, not the cells it covered.
                Point pos = new Point(posWeight.X, posWeight.Y);
                DisplayMechanic.Points.Add(pos);
                i++;
            }
        }

        public void PostSpinUpdate(SpinResult spin, User user)
        {
            if (DisplayMechanic != null)
            {
                spin.DisplayMechanics.Add(DisplayMechanic);

                foreach (SwappedSymbols swappedSymbol in Enumerable.Reverse(ToSwap))
                {
                    spin.MachineSymbols[swappedSymbol.Point.X][swappedSymbol.Point.Y] = swappedSymbol.Symbol;
                    // Anticipation entries at a restored cell are removed by comparing their
                    // truncated x and y with the cell.
                    if (spin.AnticipationResults != null && spin.AnticipationResults.Symbols != null)
                        spin.AnticipationResults.Symbols.RemoveAll(p => (int)p.x == swappedSymbol.Point.X && (int)p.y == swappedSymbol.Point.Y);
                }
            }
            // Cleared even when no burst was placed, so swaps never carry over to the next spin.
            ToSwap.Clear();
        }
    }
}
