using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// One row of a machine's Rewards sheet: what lands (a symbol, or a set of symbols for the set
    /// kinds), how many, and what it pays. Also used bare for grants and trades the machine adds to
    /// a spin's winnings.
    /// </summary>
    public class Payout
    {
        public Symbol Symbol { get; set; }

        /// <summary>
        /// The symbols of a "A:B:C" reward, for the kinds that take a set (see PopulateSet).
        /// </summary>
        public List<Symbol> Symbols { get; set; }

        /// <summary>
        /// The Rewards sheet's type column ("Line", "Scatter", ...), or the machine category for
        /// grants and trades.
        /// </summary>
        public string Type { get; set; }
        public int Count { get; set; }
        public string RewardType { get; set; }
        public double Amount { get; set; }
        public string MachineCategory { get; set; }
        public bool FixedPayout { get; set; }
        public string PaylineSet { get; set; }

        /// <summary>
        /// -1 when the sheet gives no cap.
        /// </summary>
        public int Cap { get; set; }

        /// <summary>
        /// "symbols:type:count", as SlotConfig builds it.
        /// </summary>
        public string Key { get; set; }
        public bool StaticPayout { get; set; }

        public Payout()
        {
            Cap = -1;
        }

        /// <summary>
        /// Reads a "A:B:C" symbol list into Symbols, in order. A name the machine doesn't have gives
        /// null here; the Rewards reader reports it by name once the payout is built.
        /// </summary>
        public void PopulateSet(string symbolNames, List<Symbol> machineSymbols)
        {
            Symbols = new List<Symbol>();
            foreach (string name in symbolNames.Split(':'))
            {
                Symbols.Add(machineSymbols.Find(s => s.Name == name));
            }
        }

        public bool IsCredits
        {
            get { return RewardType == "Credits"; }
        }

        /// <summary>
        /// A line payout whose reward is a scaling progressive: its Amount names the progressive's
        /// level rather than a sum, so it is never multiplied.
        /// </summary>
        public bool IsScalingProgressive
        {
            get { return RewardType == "ScalingProgressive"; }
        }

        /// <summary>
        /// A copy of the same kind, for features that change a winning's amount without touching
        /// the machine's payout.
        /// </summary>
        public Payout Clone()
        {
            return (Payout)MemberwiseClone();
        }

        /// <summary>
        /// The symbols this payout pays for: the set, or the single symbol (none for grants).
        /// </summary>
        public List<Symbol> GetMatchingSymbols()
        {
            if (Symbols != null)
            {
                return Symbols;
            }
            return Symbol != null ? new List<Symbol> { Symbol } : new List<Symbol>();
        }

        /// <summary>
        /// The resource this payout grants at the given bet. Credits and Exp grow with the bet
        /// unless the payout is fixed; other rewards (free spins, bonus entries) are counts.
        /// </summary>
        public Resource GetScaledPayout(double bet, User user, double multiplier, SpinOptions options)
        {
            multiplier = CapMultiplier(multiplier);
            double count = Amount * multiplier;
            if (!FixedPayout && (IsCredits || RewardType == "Exp"))
            {
                count = CalculatedScaledPayout(Amount, bet, user, multiplier, RewardType == "Exp");
            }
            return new Resource { Name = RewardType, Count = count };
        }

        /// <summary>
        /// An amount per unit bet scaled to the bet; Exp follows the user's level rule for spin
        /// experience (its ExpSpinMultiplier).
        /// </summary>
        public static double CalculatedScaledPayout(double amount, double bet, User user, double multiplier, bool isExp)
        {
            if (isExp)
            {
                return amount * multiplier * user.Level.ExpSpinMultiplier * bet;
            }
            return amount * multiplier * bet;
        }

        /// <summary>
        /// Cap, when set, bounds the multiplier wilds and buffs can give this payout.
        /// </summary>
        protected double CapMultiplier(double multiplier)
        {
            return Cap >= 0 && multiplier > Cap ? Cap : multiplier;
        }

        /// <summary>
        /// Called once a payout is read; the kinds whose data must agree with itself override it.
        /// </summary>
        public virtual void Validate()
        {
        }
    }

    /// <summary>
    /// Pays Count of Symbol along a payline.
    /// </summary>
    public class LinePayout : Payout
    {
        /// <summary>
        /// True when the line, read from its first reel, starts with Count cells of Symbol, wilds
        /// standing in. With disableWildOnly a run of wilds alone pays only a wild payout.
        /// </summary>
        public virtual bool LineMatches(List<SymbolWithPosition> line, bool disableWildOnly)
        {
            int run = 0;
            bool realSymbol = false;
            while (run < line.Count && run < Count && CellMatches(line[run].Symbol, run))
            {
                realSymbol |= !line[run].Symbol.IsWild();
                run++;
            }
            if (run < Count)
            {
                return false;
            }
            return !disableWildOnly || realSymbol || GetMatchingSymbols().Any(s => s.IsWild());
        }

        /// <summary>
        /// Whether the cell at a position of the run counts for this payout.
        /// </summary>
        protected virtual bool CellMatches(Symbol symbol, int position)
        {
            return symbol.Name == Symbol.Name || symbol.IsWild();
        }

        /// <summary>
        /// Amount times the multipliers of the line's symbols, as the machine combines them, within
        /// the payout's Cap.
        /// </summary>
        public double CalculatePayoutWithMultipliers(PaylineSymbols line, SlotConfig config)
        {
            return Amount * CapMultiplier(line.GetMultiplierTotal(config));
        }
    }

    /// <summary>
    /// Pays Count symbols along a payline, each one of the set.
    /// </summary>
    public class SetLinePayout : LinePayout
    {
        protected override bool CellMatches(Symbol symbol, int position)
        {
            return symbol.IsWild() || Symbols.Any(s => s.Name == symbol.Name);
        }
    }

    /// <summary>
    /// Pays the set's symbols along a payline in the set's order, one per reel.
    /// </summary>
    public class OrderedLinePayout : LinePayout
    {
        /// <summary>
        /// One symbol per position, so the set must hold Count symbols, as the Anticipation and
        /// Hype sheets require of their OrderedLine rows.
        /// </summary>
        public override void Validate()
        {
            if (Symbols.Count != Count)
            {
                throw new Exception(string.Format("OrderedLine Payout {0} has {1} symbols but count set as {2}", Key, Symbols.Count, Count));
            }
        }

        protected override bool CellMatches(Symbol symbol, int position)
        {
            return symbol.IsWild() || Symbols[position].Name == symbol.Name;
        }
    }

    /// <summary>
    /// Pays the symbol, or the set's symbols, along a payline in any order.
    /// </summary>
    public class UnorderedLinePayout : LinePayout
    {
        /// <summary>
        /// Count cells anywhere on the line show the payout's symbols (each of a set at least
        /// once); wilds don't stand in, as the machine shows only the named cells as the win.
        /// </summary>
        public override bool LineMatches(List<SymbolWithPosition> line, bool disableWildOnly)
        {
            List<Symbol> matching = GetMatchingSymbols();
            int hits = line.Count(c => matching.Any(s => s.Name == c.Symbol.Name));
            return hits >= Count && matching.All(s => line.Any(c => c.Symbol.Name == s.Name));
        }
    }

    /// <summary>
    /// Pays Count of the set's symbols anywhere on the reels.
    /// </summary>
    public class ScatterPayout : Payout
    {
        /// <summary>
        /// The cells showing one of the set, leaving out the payline's disabled cells when a
        /// payline is given; null when fewer than Count land.
        /// </summary>
        public List<SymbolWithPosition> GetScatterMatches(MachineSymbols symbols, Payline payline)
        {
            List<Symbol> matching = GetMatchingSymbols();
            List<SymbolWithPosition> matches = new List<SymbolWithPosition>();
            for (int x = 0; x < symbols.Count; x++)
            {
                for (int y = 0; y < symbols[x].Count; y++)
                {
                    bool disabled = payline != null && payline.DisabledMask[x][y];
                    if (!disabled && matching.Any(s => s.Name == symbols[x][y].Name))
                    {
                        matches.Add(new SymbolWithPosition { Symbol = symbols[x][y], x = x, y = y });
                    }
                }
            }
            return matches.Count >= Count ? matches : null;
        }
    }

    /// <summary>
    /// A scatter that pays alongside the lines it crosses instead of against them.
    /// </summary>
    public class ConcurrentScatterPayout : ScatterPayout
    {
    }

    /// <summary>
    /// A scatter whose multiplier comes from the machine's running state, kept under MachineName.
    /// </summary>
    public class DynamicScatterPayout : ScatterPayout
    {
        public DynamicScatterPayout()
        {
            DynamicMultiplier = 1;
        }

        public string MachineName { get; set; }

        /// <summary>
        /// The running multiplier the machine's state gives this scatter; 1 until set.
        /// </summary>
        public double DynamicMultiplier { get; set; }
    }

    /// <summary>
    /// Pays each landed Symbol on its own, wherever it lands.
    /// </summary>
    public class IndependantScatterPayout : Payout
    {
        public bool ScatterMatch(Symbol symbol)
        {
            return symbol != null && symbol.Name == Symbol.Name;
        }
    }

    /// <summary>
    /// A resource the machine grants outside the Rewards sheet (progression trophies, trail free
    /// spins, bonus rewards).
    /// </summary>
    public class ResourceGrantPayout : Payout
    {
    }
}
