/*
 * Winning holds the Payout that produced a win and a Multiplier that defaults to 1. Each subclass
 * adds what its kind of win needs, such as payline symbols, way or scatter matches, a jackpot tier
 * or a grant source. The bonus, jackpot and generic-event subclasses build their Payout in their
 * constructors. Spin.AllWinnings branches on these types to decide how each payout becomes a
 * resource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.Config;

namespace Engine
{
    public class Winning
    {
        public Winning()
        {
            // Subclass constructors call this one first, so every winning starts with Multiplier 1
            // unless changed later.
            Multiplier = 1;
        }

        //The original source of the winning (line, scatter, etc) - maintained on Winning for later display purposes
        public Payout Payout { get; set; }
        public double Multiplier { get; set; }
    }

    public class BonusWinning : Winning
    {
        public BonusWinning(double amount)
        {
            // A flat credit amount; Spin.AllWinnings scales it with a bet of 1.
            Payout = new Payout
                {
                    Amount = amount,
                    Count = 0,
                    RewardType = "Credits",
                    Symbol = null,
                    Type = MachineConfig.MACHINE_TYPE_BONUS,
                    MachineCategory = MachineConfig.MACHINE_TYPE_BONUS
                };
        }
    }

    public class WinningLine : Winning
    {
        public WinningLine()
        {
        }

        public Payline Payline { get; set; }
        public List<SymbolWithPosition> Symbols { get; set; }

        /// <summary>
        /// Returns, in line order, the line symbols that are wild (when allowWilds is true) or
        /// whose Name matches one of Payout.GetMatchingSymbols. The list is empty when Payout or
        /// Symbols is null.
        /// </summary>
        public List<SymbolWithPosition> GetWinningPaylineSymbols(bool allowWilds = true)
        {
            List<SymbolWithPosition> winningSymbols = new List<SymbolWithPosition>();

            if (Payout != null && Symbols != null)
            {
                var payset = Payout.GetMatchingSymbols();
                for (int i = 0; i < Symbols.Count; i++)
                {
                    var lineSymbol = Symbols[i];
                    // Every entry in Symbols must have a non-null Symbol, or IsWild throws.
                    bool countWilds = allowWilds && lineSymbol.Symbol.IsWild();
                    if (countWilds || payset.FirstOrDefault(m => m.Name == lineSymbol.Symbol.Name) != null)
                    {
                        winningSymbols.Add(lineSymbol);
                    }
                }
            }

            return winningSymbols;
        }
    }

    public class WinningWays : Winning
    {
        public WinningWays()
        {
        }

        public List<Point2> Matches { get; set; }

        public List<Point> WinningSymbolLocations { get; set; }

        public List<SymbolWithPosition> Symbols { get; set; }
    }

    public class WinningScatter : Winning
    {
        public WinningScatter()
        {
        }

        public List<Point2> Matches { get; set; }

        public List<SymbolWithPosition> Symbols { get; set; }
    }

    public class WinningDynamicScatter : WinningScatter
    {
        public WinningDynamicScatter()
        {
        }

        public double DynamicMultiplier { get; set; }
    }

    public class WinningIndependantScatter : Winning
    {
        public WinningIndependantScatter()
        {
        }

        public Point2 Pos { get; set; }
        public bool DoubleExpAdded { get; set; }
    }

    public class WinningProgressiveJackpot : Winning
    {
        public WinningProgressiveJackpot(double amount, string jackpotTier, double scale)
        {
            JackPotTier = jackpotTier;
            // Amount is stored already scaled: an amount of 1000 with scale 2.5 becomes 2500, and
            // Spin.AllWinnings credits exactly that.
            Payout = new Payout
                {
                    Amount = amount * scale,
                    Count = 0,
                    RewardType = "Credits",
                    Symbol = null,
                    Type = "ProgressiveJackpot",
                    MachineCategory = "ProgressiveJackpot"
                };
        }

        public string JackPotTier { get; set; }
    }

    public class WinningJackpot : Winning
    {
        public WinningJackpot(double amount, int matchCount, Symbol symbol, double scale, string type)
        {
            // Unlike the progressive jackpot, the caller supplies Type and MachineCategory is left
            // unset.
            Payout = new Payout
                {
                    Amount = amount * scale,
                    Count = matchCount,
                    RewardType = "Credits",
                    Symbol = symbol,
                    Type = type
                };
        }
    }

    public class GenericMachineEventWinning : Winning
    {
        public GenericMachineEventWinning(string resource, double amount, string machineEventType)
        {
            // The resource name is whatever the caller passes. Since this is neither a jackpot nor
            // a bonus, Spin.AllWinnings scales it by BetAmount through GetScaledPayout.
            Payout = new Payout
                {
                    RewardType = resource,
                    Amount = amount,
                    Count = 0,
                    Symbol = null,
                    Type = machineEventType,
                    FixedPayout = true,
                    StaticPayout = false
                };
        }
    }

    /// <summary>
    /// Adds nothing to Winning; only its type tells it apart.
    /// </summary>
    public class ResourceGrant : Winning
    {
        public ResourceGrant()
        {
        }
    }

    public class TradeSource : Winning
    {
        public TradeSource()
        {
        }
    }

    public class TradeResult : Winning
    {
        public TradeResult()
        {
        }
    }

    public class ConditionalGrantResult : Winning
    {
        public ConditionalGrantResult()
        {
        }

        /// <summary>
        /// The only field these grant and trade subclasses add beyond Winning.
        /// </summary>
        public string GrantSource { get; set; }
    }
}
