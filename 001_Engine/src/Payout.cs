using System;
using System.Collections.Generic;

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
    }

    /// <summary>
    /// Pays Count symbols along a payline, each one of the set.
    /// </summary>
    public class SetLinePayout : LinePayout
    {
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
    }

    /// <summary>
    /// Pays the symbol, or the set's symbols, along a payline in any order.
    /// </summary>
    public class UnorderedLinePayout : LinePayout
    {
    }

    /// <summary>
    /// Pays Count of the set's symbols anywhere on the reels.
    /// </summary>
    public class ScatterPayout : Payout
    {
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
        public string MachineName { get; set; }
    }

    /// <summary>
    /// Pays each landed Symbol on its own, wherever it lands.
    /// </summary>
    public class IndependantScatterPayout : Payout
    {
    }

    /// <summary>
    /// A resource the machine grants outside the Rewards sheet (progression trophies, trail free
    /// spins, bonus rewards).
    /// </summary>
    public class ResourceGrantPayout : Payout
    {
    }
}
