namespace Engine
{
    /// <summary>
    /// A lasting effect on the user's spins, held by the user's BuffManager. A buff can be limited
    /// to one machine (TargetMachine) and to machines of one bet resource (TargetMachineType);
    /// left empty, it applies everywhere.
    /// </summary>
    public class Buff
    {
        public string TargetMachine { get; set; }
        public string TargetMachineType { get; set; }

        public bool IsMachineSpecific()
        {
            return !string.IsNullOrEmpty(TargetMachine);
        }

        public bool IsMachineTypeSpecific()
        {
            return !string.IsNullOrEmpty(TargetMachineType);
        }

        /// <summary>
        /// The kinds hold values and strings, and an achievement is config data shared by all, so
        /// a memberwise copy is independent.
        /// </summary>
        public Buff DeepCopy()
        {
            return (Buff)MemberwiseClone();
        }
    }

    /// <summary>
    /// Keeps a symbol on the reel window cell X (reel), Y (row) while the buff lasts.
    /// </summary>
    public class StickySymbolBuff : Buff
    {
        public int X { get; set; }
        public int Y { get; set; }

        /// <summary>
        /// The symbol that landed and sticks.
        /// </summary>
        public Symbol Symbol { get; set; }

        /// <summary>
        /// What the cell shows while the buff lasts: the stuck symbol, or the machine's symbol
        /// named by its StickyWildReplacement (a sticky look of the wild) when there is one.
        /// </summary>
        public Symbol GetStickySymbol(Symbol landed, SlotConfig config)
        {
            if (!string.IsNullOrEmpty(Symbol.StickyWildReplacement))
            {
                Symbol replacement = config.Symbols.Find(s => s.Name == Symbol.StickyWildReplacement);
                if (replacement != null)
                {
                    return replacement;
                }
            }
            return Symbol;
        }
    }

    /// <summary>
    /// A sticky symbol that melts away after a number of spins; while it lasts the spins can be
    /// free.
    /// </summary>
    public class MeltingStickySymbolBuff : StickySymbolBuff
    {
        public int TurnsRemaining { get; set; }
        public bool AwardFreeSpins { get; set; }
    }

    /// <summary>
    /// Acts on the wins of one resource (a payout's RewardType).
    /// </summary>
    public class ResourceInflowBuff : Buff
    {
        public string TargetResource { get; set; }
    }

    /// <summary>
    /// Multiplies the target resource's line wins.
    /// </summary>
    public class MultiplierBuff : ResourceInflowBuff
    {
        public double ResourceMultiplier { get; set; }
    }

    /// <summary>
    /// Exp wins count twice while it is active.
    /// </summary>
    public class DoubleExpBuff : Buff
    {
    }

    /// <summary>
    /// Holds a reel at ReelPosition (its top stop) for a number of respins.
    /// </summary>
    public class LockedReelBuff : Buff
    {
        public LockedReelBuff(int reelIndex, int reelPosition, int turns)
        {
            ReelIndex = reelIndex;
            ReelPosition = reelPosition;
            TotalTurns = turns;
            TurnsRemaining = turns;
        }

        public int ReelIndex { get; set; }
        public int ReelPosition { get; set; }
        public int TotalTurns { get; set; }
        public int TurnsRemaining { get; set; }

        /// <summary>
        /// Set when another lock's landing restarted this one's count.
        /// </summary>
        public bool IsForcedLocked { get; set; }
    }

    // The kinds below last one spin: the spin that adds them clears them at the next.

    /// <summary>
    /// A hidden cell revealed as the symbol all hidden cells of the spin share.
    /// </summary>
    public class SyncHiddenSymbolBuff : StickySymbolBuff
    {
    }

    /// <summary>
    /// A super-stack cell showing the stack symbol of the spin.
    /// </summary>
    public class SuperStackSymbolBuff : StickySymbolBuff
    {
    }

    /// <summary>
    /// A reel (X) on which the spin's super stack shows, for the view.
    /// </summary>
    public class SuperStackVisualBuff : Buff
    {
        public int X { get; set; }
        public Symbol Symbol { get; set; }
    }

    /// <summary>
    /// A cell covered by the spin's super symbol.
    /// </summary>
    public class SuperSymbolReplaceBuff : StickySymbolBuff
    {
    }

    /// <summary>
    /// The spin's super symbol as a whole: Size cells square from reel X, row Y.
    /// </summary>
    public class SuperSymbolVisualBuff : Buff
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Size { get; set; }
        public Symbol Symbol { get; set; }
    }

    /// <summary>
    /// Completes an achievement at the next spin: the spin sets the achievement's progress to its
    /// Count, so the usual completion check pays it.
    /// </summary>
    public class AchievementCompleteBuff : Buff
    {
        public Engine.Config.Achievement Achievement { get; set; }
    }
}
