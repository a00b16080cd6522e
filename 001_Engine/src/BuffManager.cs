using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// The user's active buffs. Machines add and remove them directly on ActiveBuffs during
    /// spins, and read the ones that apply to them through the getters here.
    /// </summary>
    public class BuffManager
    {
        public BuffManager()
        {
            ActiveBuffs = new List<Buff>();
        }

        public List<Buff> ActiveBuffs { get; set; }

        /// <summary>
        /// A new list, so callers can remove from ActiveBuffs while they walk it.
        /// </summary>
        public List<Buff> GetValidActiveBuffs(string machineName, string machineType)
        {
            return ActiveBuffs.Where(b => (!b.IsMachineSpecific() || b.TargetMachine == machineName)
                && (!b.IsMachineTypeSpecific() || b.TargetMachineType == machineType)).ToList();
        }

        public LockedReelBuff[] GetLockedReels(string machineName)
        {
            return ActiveBuffs.OfType<LockedReelBuff>()
                .Where(b => !b.IsMachineSpecific() || b.TargetMachine == machineName).ToArray();
        }

        // The TryAdd family below is what machines call while they lay out a spin. Each returns
        // the buffs it added (empty when none), so a retried spin can take them back.

        /// <summary>
        /// A wild landing at (x, y) sticks there, unless a sticky symbol already holds the cell.
        /// </summary>
        public List<Buff> TryAddStickyWild(int x, int y, Symbol symbol, string machineName, string machineType)
        {
            List<Buff> added = new List<Buff>();
            if (symbol.IsWild() && !IsSticky(x, y, machineName))
            {
                added.Add(new StickySymbolBuff { X = x, Y = y, Symbol = symbol, TargetMachine = machineName, TargetMachineType = machineType });
            }
            ActiveBuffs.AddRange(added);
            return added;
        }

        /// <summary>
        /// A landed wild (or, for respins, any symbol) sticks for turns spins, which are free. A
        /// melting wild covers its whole reel (reelHeight rows); a single-symbol one, or a respin
        /// symbol, only its cell. Cells already sticky are left as they are.
        /// </summary>
        public List<Buff> TryAddMeltingStickyWild(int x, int y, Symbol symbol, int turns, string machineName, string machineType,
            int reelHeight, bool respin, bool singleSymbol = false)
        {
            List<Buff> added = new List<Buff>();
            if (!respin && !symbol.IsWild())
            {
                return added;
            }

            bool wholeReel = !respin && !singleSymbol;
            for (int row = wholeReel ? 0 : y; row < (wholeReel ? reelHeight : y + 1); row++)
            {
                if (!IsSticky(x, row, machineName))
                {
                    added.Add(new MeltingStickySymbolBuff
                    {
                        X = x,
                        Y = row,
                        Symbol = symbol,
                        TurnsRemaining = turns,
                        AwardFreeSpins = true,
                        TargetMachine = machineName,
                        TargetMachineType = machineType
                    });
                }
            }
            ActiveBuffs.AddRange(added);
            return added;
        }

        /// <summary>
        /// Every hidden cell (a symbol of type "Hidden") shows the same symbol this spin, drawn
        /// from the machine's symbols by their SyncHiddenWeight.
        /// </summary>
        public List<Buff> TryAddSyncHidden(MachineSymbols visibleSymbols, List<Symbol> symbols, string machineName, string machineType)
        {
            List<Symbol> candidates = symbols.Where(s => s.SyncHiddenWeight > 0).ToList();
            double roll = rand.NextDouble() * candidates.Sum(s => s.SyncHiddenWeight);
            Symbol reveal = candidates.FirstOrDefault(s => (roll -= s.SyncHiddenWeight) < 0) ?? candidates.LastOrDefault();
            return AddSyncHidden(visibleSymbols, reveal, machineName, machineType);
        }

        /// <summary>
        /// As TryAddSyncHidden, with the symbol a managed result names (its ExtraData's secondary
        /// part).
        /// </summary>
        public List<Buff> TryAddPredeterminedSyncHidden(WeightedResultString result, MachineSymbols visibleSymbols, List<Symbol> symbols,
            string machineName, string machineType)
        {
            Symbol reveal = result.ExtraData == null ? null : symbols.Find(s => s.Name == result.GetExtraSecondaryData());
            return AddSyncHidden(visibleSymbols, reveal, machineName, machineType);
        }

        /// <summary>
        /// Every super-stack cell (a symbol of type "SuperStack") shows the spin's stack symbol,
        /// and each reel it shows on is marked for the view.
        /// </summary>
        public List<Buff> TryAddSuperStacks(MachineSymbols visibleSymbols, WeightedMachineLayout mechanicWeights, string machineName,
            string machineType, Symbol stackSymbol)
        {
            List<Buff> added = new List<Buff>();
            if (stackSymbol == null)
            {
                return added;
            }

            for (int x = 0; x < visibleSymbols.Count; x++)
            {
                bool onReel = false;
                for (int y = 0; y < visibleSymbols[x].Count; y++)
                {
                    if (visibleSymbols[x][y].Type == "SuperStack")
                    {
                        added.Add(new SuperStackSymbolBuff { X = x, Y = y, Symbol = stackSymbol, TargetMachine = machineName, TargetMachineType = machineType });
                        onReel = true;
                    }
                }
                if (onReel)
                {
                    added.Add(new SuperStackVisualBuff { X = x, Symbol = stackSymbol, TargetMachine = machineName, TargetMachineType = machineType });
                }
            }
            ActiveBuffs.AddRange(added);
            return added;
        }

        /// <summary>
        /// As TryAddSuperStacks, with the stack symbol a managed result names.
        /// </summary>
        public List<Buff> TryAddPredeterminedSuperStacks(WeightedResultString result, MachineSymbols visibleSymbols,
            WeightedMachineLayout mechanicWeights, string machineName, string machineType)
        {
            Symbol stackSymbol = null;
            if (result.ExtraData != null)
            {
                string name = result.GetExtraSecondaryData();
                stackSymbol = mechanicWeights.SelectMany(reel => reel).Select(w => w.Symbol).FirstOrDefault(s => s != null && s.Name == name);
            }
            return TryAddSuperStacks(visibleSymbols, mechanicWeights, machineName, machineType, stackSymbol);
        }

        /// <summary>
        /// Each super symbol size draws a place: a reel and a position on the strip (below the
        /// shortest strip's length) by its placement weights. It shows when that position lies in
        /// the window (rows) and its square fits the reels without covering another super symbol;
        /// its symbol is drawn from its symbol weights for that reel.
        /// </summary>
        public List<Buff> TryAddSuperSymbols(List<Symbol> symbols, List<SuperSymbol> superSymbols, string machineName, string machineType,
            int rows, int shortestReelLength)
        {
            List<Buff> added = new List<Buff>();
            foreach (SuperSymbol super in superSymbols)
            {
                if (super.ReelWeights == null || super.SymbolWeights == null)
                {
                    continue;
                }

                List<Point> places = new List<Point>();
                for (int reel = 0; reel + super.Size <= super.ReelWeights.Count; reel++)
                {
                    for (int position = 0; position < shortestReelLength && position < super.ReelWeights[reel].Count; position++)
                    {
                        places.Add(new Point(reel, position));
                    }
                }

                WeightedTable<Point> table = new WeightedTable<Point>(p => super.ReelWeights[p.X][p.Y].BaseWeight, places);
                if (table.Sum <= 0)
                {
                    continue;
                }

                Point place = table.Select(rand.Next(table.Sum));
                Symbol symbol = WeightedReelLayoutEx.PickSymbolFromWeightedList(super.SymbolWeights[place.X], rand);
                added.AddRange(AddSuperSymbol(added, place.X, place.Y, super.Size, symbol, rows, machineName, machineType));
            }
            ActiveBuffs.AddRange(added);
            return added;
        }

        /// <summary>
        /// As TryAddSuperSymbols, with the place a managed result gives (ExtraData "reel|row|size"
        /// and the symbol's name as its secondary part).
        /// </summary>
        public List<Buff> TryAddPredeterminedSuperSymbols(WeightedResultString result, List<Symbol> symbols, List<SuperSymbol> superSymbols,
            string machineName, string machineType, int rows, int shortestReelLength)
        {
            List<Buff> added = new List<Buff>();
            if (result.ExtraData != null)
            {
                List<int> place = result.GetExtraIntData();
                Symbol symbol = symbols.Find(s => s.Name == result.GetExtraSecondaryData());
                if (place.Count >= 3 && symbol != null)
                {
                    added.AddRange(AddSuperSymbol(added, place[0], place[1], place[2], symbol, rows, machineName, machineType));
                }
            }
            ActiveBuffs.AddRange(added);
            return added;
        }

        private List<Buff> AddSuperSymbol(List<Buff> placed, int reel, int row, int size, Symbol symbol, int rows, string machineName, string machineType)
        {
            List<Buff> added = new List<Buff>();
            bool overlaps = placed.OfType<SuperSymbolReplaceBuff>().Any(b => b.X >= reel && b.X < reel + size && b.Y >= row && b.Y < row + size);
            if (symbol == null || row + size > rows || overlaps)
            {
                return added;
            }

            added.Add(new SuperSymbolVisualBuff { X = reel, Y = row, Size = size, Symbol = symbol, TargetMachine = machineName, TargetMachineType = machineType });
            for (int x = reel; x < reel + size; x++)
            {
                for (int y = row; y < row + size; y++)
                {
                    added.Add(new SuperSymbolReplaceBuff { X = x, Y = y, Symbol = symbol, TargetMachine = machineName, TargetMachineType = machineType });
                }
            }
            return added;
        }

        private List<Buff> AddSyncHidden(MachineSymbols visibleSymbols, Symbol reveal, string machineName, string machineType)
        {
            List<Buff> added = new List<Buff>();
            if (reveal != null)
            {
                for (int x = 0; x < visibleSymbols.Count; x++)
                {
                    for (int y = 0; y < visibleSymbols[x].Count; y++)
                    {
                        if (visibleSymbols[x][y].Type == "Hidden")
                        {
                            added.Add(new SyncHiddenSymbolBuff { X = x, Y = y, Symbol = reveal, TargetMachine = machineName, TargetMachineType = machineType });
                        }
                    }
                }
            }
            ActiveBuffs.AddRange(added);
            return added;
        }

        private bool IsSticky(int x, int y, string machineName)
        {
            return ActiveBuffs.OfType<StickySymbolBuff>().Any(b => b.X == x && b.Y == y && (!b.IsMachineSpecific() || b.TargetMachine == machineName));
        }

        private Random rand = new Random();

        public BuffManager DeepCopy()
        {
            return new BuffManager { ActiveBuffs = ActiveBuffs.Select(b => b.DeepCopy()).ToList() };
        }
    }
}
