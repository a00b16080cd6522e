using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// Locked reels (the LockedReels sheet): when Count trigger symbols land, the config's
    /// ReelsToLock are held where they stopped (a LockedReelBuff each) for SpinMin to SpinMax
    /// turns, the spin that locks them counting as the first as the machine counts buff turns.
    /// With MultiplierConfigEnabled, each respin's credit win is multiplied by a draw from the
    /// LockedReelsMultiplier row for that respin.
    /// </summary>
    public class LockedReelsFeature : ISlotFeature
    {
        private Random Rand = new Random();

        public LockedReelsFeature(SlotConfig config)
        {
            Config = config;
            LockedReelResult = new LockedReelResult();
            CurrentMultiplier = 1;
        }

        private SlotConfig Config { get; set; }

        /// <summary>
        /// Respins played since the reels locked.
        /// </summary>
        private int RespinCount { get; set; }

        public bool LockedReelsActive { get; private set; }
        public LockedReelsConfig LastLockedReelsConfig { get; private set; }
        public LockedReelResult LockedReelResult { get; private set; }
        public float CurrentMultiplier { get; private set; }

        /// <summary>
        /// The spin's credit payouts (per unit bet) times CurrentMultiplier.
        /// </summary>
        public double MultiPlierPayoutAmount { get; private set; }

        public List<LockedReelBuff> GetLockedReelBuffs(User user)
        {
            return user.BuffManager.GetLockedReels(Config.Name).ToList();
        }

        public void PreSpinUpdate(MachineSymbols visibleSymbols, User user)
        {
        }

        public void PostSpinUpdate(SpinResult spin, User user)
        {
            LockedReelResult = new LockedReelResult();
            CurrentMultiplier = 1;
            MultiPlierPayoutAmount = 0;

            if (LockedReelsActive)
            {
                RespinCount++;
                if (LastLockedReelsConfig.MultiplierConfigEnabled && Config.LockedReelsMultiplierConfigs != null)
                {
                    LockedReelsMultiplierConfig row = Config.LockedReelsMultiplierConfigs.FirstOrDefault(m => m.SpinNum == RespinCount);
                    if (row != null)
                    {
                        CurrentMultiplier = Rand.Next(row.MultiplierMin, row.MultiplierMax + 1);
                        MultiPlierPayoutAmount = spin.Winnings.Where(w => w.Payout.IsCredits).Sum(w => w.Payout.Amount) * CurrentMultiplier;
                    }
                }

                // The machine takes a turn off each lock after this update; the last turn ends
                // the lock.
                if (GetLockedReelBuffs(user).All(b => b.TurnsRemaining <= 1))
                {
                    LockedReelResult.OnSpinEnd = true;
                    LockedReelsActive = false;
                }
                return;
            }

            foreach (LockedReelsConfig lockConfig in Config.LockedReelsConfigs)
            {
                if (CountTriggers(spin, lockConfig) >= lockConfig.Count)
                {
                    int turns = Rand.Next(lockConfig.SpinMin, lockConfig.SpinMax + 1);
                    foreach (int reel in lockConfig.ReelsToLock)
                    {
                        user.BuffManager.ActiveBuffs.Add(new LockedReelBuff(reel, spin.FinalPositions[reel], turns) { TargetMachine = Config.Name });
                    }
                    LastLockedReelsConfig = lockConfig;
                    LockedReelsActive = true;
                    RespinCount = 0;
                    LockedReelResult.OnFirstRespin = true;
                    break;
                }
            }
        }

        public void PostResourceGrantedUpdate(SpinResult spin, User user)
        {
        }

        /// <summary>
        /// "Line" counts the trigger symbols among the winning lines' cells, any other type counts
        /// them anywhere on the window. "*" stands for any symbol.
        /// </summary>
        private int CountTriggers(SpinResult spin, LockedReelsConfig lockConfig)
        {
            IEnumerable<Symbol> symbols = lockConfig.Type == "Line"
                ? spin.Winnings.OfType<WinningLine>().SelectMany(w => w.GetWinningPaylineSymbols())
                    .GroupBy(s => new { s.x, s.y }).Select(cell => cell.First().Symbol)
                : spin.MachineSymbols.SelectMany(reel => reel);
            return symbols.Count(s => lockConfig.TriggerSymbolNames.Contains("*") || lockConfig.TriggerSymbolNames.Contains(s.Name));
        }
    }

    /// <summary>
    /// The locked-reels state of one spin: it locked the reels, or it was their last turn.
    /// </summary>
    public class LockedReelResult
    {
        public bool OnFirstRespin { get; set; }
        public bool OnSpinEnd { get; set; }
    }
}
