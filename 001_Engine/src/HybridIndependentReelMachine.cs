/*
 * A ways-pay slot machine whose reels each show their own number of rows, parsed from a comma list
 * in the config. Spin applies the bet multiplier, then GetVisibleSymbols either draws each reel's
 * stop from the symbol weights or takes stops forced by a managed result from
 * GetManagedResultType. It builds the visible grid with per-reel shifts, and
 * CalculateResultsForLayout collapses reels 2 to 17 into one evaluation reel before scoring ways
 * and scatter wins. Spin then adds jackpot wins, runs features, may re-enter itself through
 * RetrySpin, and applies respin buffs, experience, machine levels, grants, trades and achievements
 * before charging the bet cost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Machine;
using Engine.Config;

namespace Engine
{
    /// <summary>
    /// Extends SlotMachine by overriding Spin, RetrySpin and CalculateResultsForLayout; the other
    /// methods are helpers these overrides call, plus public achievement and managed-mode routines.
    /// </summary>
    public class HybridIndependentReelMachine : SlotMachine
    {
        /// <summary>
        /// Holds one row count per reel, in config.Layout order. GetVisibleSymbols and
        /// OffsetToCenter index it by reel, so it needs at least as many entries as the layout has
        /// reels.
        /// </summary>
        protected List<int> IndividualReelHeights;
        /// <summary>
        /// The base constructor handles config, result collection and feature parameters first;
        /// only the reel heights are parsed here.
        /// </summary>
        public HybridIndependentReelMachine(SlotConfig slotConfig, MachineResultCollection results = null, List<ISlotFeatureParams> featureParams = null)
            : base(slotConfig, results, featureParams)
        {
            // For example "3,4,4,3" gives heights 3, 4, 4 and 3. Convert.ToInt32 accepts
            // surrounding spaces but throws FormatException on an empty or non-numeric piece, such
            // as the empty piece a trailing comma leaves, so construction fails on such input.
            String[] individualReelHeights = slotConfig.IndividualReelHeights.Split(',');		
            IndividualReelHeights = new List<int>();

            foreach (string s in individualReelHeights)
            {
                IndividualReelHeights.Add(Convert.ToInt32(s));
            }
        }
        /// <summary>
        /// Works through the layout one reel at a time. For each reel it picks a stop, derives a
        /// shift from the ShiftType of symbols in the window, then reads the shifted window into a
        /// fresh ReelSymbols. The three ref lists are appended in reel order.
        /// finalReelPositions.Count doubles as the reel index into forcedPositions, so the lists
        /// must be empty on entry.
        /// </summary>
        protected virtual void GetVisibleSymbols(
            SpinOptions options, 
            List<int> forcedPositions, 
            ref MachineSymbols visibleSymbols, 
            ref List<int> finalReelPositions, 
            ref List<int> reelPositionShifts)
        {
            // Current reel number. It selects the height from IndividualReelHeights and becomes
            // the x of every symbol Location on this reel.
            int independentReelIndex = 0;
            foreach (WeightedReelLayout reelSymbols in config.Layout)
            {
                int finalPosition = 0;

                // forcedPositions is read at finalReelPositions.Count, which equals the number of
                // reels already handled, so in managed mode it needs one entry per layout reel.
                // Outside managed mode it is null and never touched.
                if (options.ManagedMode)
                {
                    // Managed mode positions are forced based on total award table weights
                    finalPosition = forcedPositions[finalReelPositions.Count];
                }
                else
                {
                    // Generate base weights for the reel positions.
                    int totalSum = 0;
                    // The weights depend on options.LuckFactor, so the same strip can favour
                    // different stops per spin. If every weight is zero, totalSum is 0 and the
                    // modulo below throws DivideByZeroException.
                    foreach (WeightedSymbol symbol in reelSymbols)
                    {
                        totalSum += symbol.GetWeight(options.LuckFactor);
                    }

                    // Randomly select the first visible
                    int selectedSum = NextInt(options) % totalSum;
                    int currentSum = 0;
                    // Walks the cumulative weights until the running total passes selectedSum.
                    // With weights 3, 5, 2 (total 10), draws 0 to 2 stop at position 0, 3 to 7 at
                    // position 1 and 8 to 9 at position 2. For example, selectedSum 6 passes
                    // weight 3 (sum 3), then 3 + 5 = 8 > 6 breaks with finalPosition 1.
                    for (int j = 0; j < reelSymbols.Count; ++j)
                    {
                        if (currentSum + reelSymbols[j].GetWeight(options.LuckFactor) > selectedSum)
                            break;

                        ++finalPosition;
                        currentSum += reelSymbols[j].GetWeight(options.LuckFactor);
                    }

                    // The loop only runs off the end when no cumulative weight exceeds
                    // selectedSum, leaving finalPosition equal to the strip length.
                    if (finalPosition >= reelSymbols.Count)
                    {
                        throw new Exception("Index issue!!!");
                    }
                    // Verbose output prints the chosen stop and the weight total for this reel.
                    if (options.Verbose)
                        Console.WriteLine("Index: " + finalPosition + " " + totalSum);
                }


                // Set the positions of the reels for the animation
                // and search for the shift information.  Shift information should this reel stops in between
                // symbols and what the upper and lower symbols are.
                // shift is the offset for both the final spin AND the positions used to create the non-stopping
                // reel graphic.  Irregular shifts are problems!!!
                finalReelPositions.Add(finalPosition);

                // The shift is the only thing carried from this scan to the symbol read below.
                // Rows are visited top to bottom and a later qualifying row overwrites an earlier
                // one, so the last match wins.
                int shift = 0;
                for (int j = 0; j < IndividualReelHeights[independentReelIndex]; ++j)
                {
                    Symbol visibleSym = null;
                    // The window wraps around the strip. On a 20-symbol strip with stop 18 and
                    // height 4, it reads indices 18, 19, 0 and 1.
                    int visibleIndex = (finalPosition + j) % reelSymbols.Count;

                    visibleSym = reelSymbols[visibleIndex].Symbol;
                    WeightedSymbol wSym = reelSymbols[visibleIndex];

                    if (visibleSym != null)
                    {
                        // Classic machines test only two rows: row height-2 for "+" or "+-" gives
                        // 1, and row 1 for "-" or "+-" gives -1. With height 3 both tests land on
                        // row 1; a "+-" symbol there hits the first test and continue skips the
                        // second, so the shift is 1, while a plain "-" gives -1.
                        if (this.Config.MachineType == "Classic")
                        {
                            if (j == IndividualReelHeights[independentReelIndex] - 2)
                            {
                                if (wSym.ShiftType == "+" || wSym.ShiftType == "+-")
                                {
                                    shift = 1;
                                    continue;
                                }
                            }
                            if (j == 1)
                            {
                                if (wSym.ShiftType == "-" || wSym.ShiftType == "+-")
                                {
                                    shift = -1;
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            // Other machines test the last two rows for "+" or "+-", giving 2 on
                            // the bottom row and 1 on the one above, with continue skipping the
                            // "-" test for that row. The first two rows test "-" or "+-", giving
                            // -2 on row 0 and -1 on row 1. For example, height 4 with "-" at row 0
                            // and "+" at row 3 ends at 2.
                            if (j >= IndividualReelHeights[independentReelIndex] - 2 &&
                                    (wSym.ShiftType == "+" || wSym.ShiftType == "+-"))
                            {
                                if (j == IndividualReelHeights[independentReelIndex] - 1)
                                {
                                    shift = 2;
                                }
                                else if (j == IndividualReelHeights[independentReelIndex] - 2)
                                {
                                    shift = 1;
                                }
                                continue;
                            }

                            if ((j <= 1) && (wSym.ShiftType == "-" || wSym.ShiftType == "+-"))
                            {
                                if (j == 0)
                                {
                                    shift = -2;
                                }
                                else if (j == 1)
                                {
                                    shift = -1;
                                }
                            }
                        }
                    }
                }

                // Holds one shift per reel. Spin copies the whole list to results.PositionShifts,
                // while finalReelPositions keeps the unshifted stop.
                reelPositionShifts.Add(shift);


                // Get the visible symbols
                ReelSymbols symbols = new ReelSymbols();
                // The read uses the stop plus the shift. Adding reelSymbols.Count keeps the index
                // non-negative for negative shifts: stop 0, shift -2, row 0 on a 20-symbol strip
                // gives (0 + 0 - 2 + 20) % 20 = 18.
                for (int j = 0; j < IndividualReelHeights[independentReelIndex]; ++j)
                {
                    Symbol visibleSym = null;
                    int visibleIndex = (finalPosition + j + shift + reelSymbols.Count) % reelSymbols.Count;
                    visibleSym = reelSymbols[visibleIndex].Symbol.Copy();

                    if (visibleSym != null)
                    {
                        // x is the reel number and y the row, 0 to height-1. GetWaysWinnings later
                        // reports these Location values as winning positions, and
                        // GetEvaluationSymbols reuses these same objects, so collapsed symbols
                        // keep their original grid coordinates.
                        visibleSym.Location = new Point(independentReelIndex, symbols.Count);
                        symbols.Add(visibleSym);
                    }
                    else
                    {
                        throw new Exception("Symbol not found!");
                    }
                }
                // Appends one ReelSymbols per layout reel, so visibleSymbols ends with as many
                // reels as config.Layout.
                visibleSymbols.Add(symbols);
                ++independentReelIndex;
            }
        }

        /// <summary>
        /// Runs a full spin in a fixed order: build the grid, score it, add jackpots, run feature
        /// post-updates, and possibly retry. Then it applies sticky or locked-reel buffs,
        /// experience and machine XP, grants and trades, achievements, the won resources, the bet
        /// cost and basic features. A retry returns the result of a nested Spin, and the later
        /// steps of the discarded spin never run.
        /// </summary>
        public override Spin Spin(double bet, User user, SpinOptions options)
        {
            // Set only in the ReelRespin branch, when any LockedReelBuff still has turns. It makes
            // the spin cost nothing further down.
            bool ignoreBuffs = false;
            //adding bet multiplier
            bet *= user.BetMultiplier;

            // Find the winnings to display to the users

            MachineSymbols visibleSymbols = new MachineSymbols();
            List<DisplayMechanic> mechanics = new List<DisplayMechanic>();
            List<Buff> mechanicBuffs = null; // When retrying results, we want to remove the previous buffs that have been awarded.
            List<Buff> addedBuffs = new List<Buff>(); // When retrying results, we want to remove the previous buffs that have been awarded.
            List<Buff> validBuffs = user.BuffManager.GetValidActiveBuffs(config.Name, config.BetResource);
            // Captured before any progress is recorded, so the completion check near the end works
            // over the set that was active when the spin began.
            List<Achievement> activeAchievements = GameConfig.Instance.GetActiveAchievements(user);

            List<int> finalReelPositions = new List<int>();
            List<int> reelPositionShifts = new List<int>();
            List<int> forcedPositions = null;

            // The managed result type decides which stored result supplies the reel stops. The
            // third argument is true for any bet resource other than "Credits", which makes
            // GetManagedResultType skip its threshold counters for that spin.
            if (options.ManagedMode)
            {
                forcedPositions = resultsCollection.GetResult(GetManagedResultType(user, options, Config.BetResource != "Credits"), Rand).GetReelPositions();
            }
            // The stops must be chosen before evaluation, because CalculateResultsForLayout stores
            // finalReelPositions as the result's FinalPositions.
            GetVisibleSymbols(options, forcedPositions, ref visibleSymbols, ref finalReelPositions, ref reelPositionShifts);
            SpinResult results = CalculateResultsForLayout(visibleSymbols, user, finalReelPositions);

            foreach (DisplayMechanic dMech in mechanics)
            {
                results.DisplayMechanics.Add(dMech);
            }

            WinningProgressiveJackpot jackpotWin = null;
            // Both jackpot checks share jackpotWin. Each adds its own entry to Winnings when it
            // pays, and each throws if it is requested without a jackpotMachine.
            if (options.ProgressiveJackpotEnabled)
            {
                if (jackpotMachine == null)
                {
                    throw new Exception("ProgressiveJackpotEnabled in the spin options enabled but jackpotMachine is null");
                }
                jackpotWin = jackpotMachine.CalculateJackpotWin(results, user, Rand);
				if (jackpotWin != null)
                {
                    results.Winnings.Add(jackpotWin);
                }
            }

            if (options.PJEventSpinOption != ProgressiveJackpotEventSpinOption.None)
            {
                if (jackpotMachine == null)
                {
                    throw new Exception("ProgressiveJackpotEnabled in the spin options enabled but jackpotMachine is null");
                }
                jackpotWin = jackpotMachine.CalculateJackpotEventWin(options.PJEventSpinOption, user, Rand);
                if (jackpotWin != null)
                {
                    results.Winnings.Add(jackpotWin);
                }
            }

            // One entry per reel, matching the order of FinalPositions.
            results.PositionShifts = reelPositionShifts;
            foreach (DisplayMechanic dMech in mechanics)
            {
                results.DisplayMechanics.Add(dMech);
            }

            // BetAmount here already includes the user's BetMultiplier.
            Spin result = new Spin()
            {
                BetAmount = bet,
                Result = results,
                User = user,
                SpinOptions = options
            };

            // Features run from last to first, and each sees results that already include any
            // jackpot win.
            for (int i = Features.Count - 1; i >= 0 ; i--)
            {
                ISlotFeature feature = Features[i];
                feature.PostSpinUpdate(results, user);
            }
            
            // Retries until a Credits win appears or the count reaches zero. RetryCount lives on
            // the shared options object and is decremented before re-entry, so each nested spin
            // uses up one retry. Changes made before this point, such as feature updates, jackpot
            // wins and managed counters, remain from the discarded spin.
            if (options.RetryCount > 0 && result.Result.Winnings.Find(w => w.Payout.RewardType == "Credits") == null)
            {
                //the retry count set to 30 only when using buff IncreaseFSRetryCount of gamemachinelauncher
                if(options.RetryCount == 30)
                {
                    //add a fream retry count for tweak fs retry bug
                    user.GetResource("fsRetry").Count++;
                }
                options.RetryCount--;
                Logger.Log("retry spin.  credits");
                return RetrySpin(mechanicBuffs, bet, user, options);
            }

            // Re-spins when the result carries no Credits, FreeSpin or Bonus reward. The remaining
            // count is written back to the user under RTP_UP_COUNT_KEY, so it also persists
            // outside this options object.
            if (options.RTPUpRetry > 0 && result.Result.Winnings.Find(w => w.Payout.RewardType == "Credits") == null
                && result.Result.Winnings.Find(w => w.Payout.RewardType == "FreeSpin") == null
                && result.Result.Winnings.Find(w => w.Payout.RewardType == "Bonus") == null)
            {
                options.RTPUpRetry--;
                user.SetResource(SpinOptions.RTP_UP_COUNT_KEY, options.RTPUpRetry);
                Logger.Log("retry spin. Payout.RewardType all null");
                return RetrySpin(mechanicBuffs, bet, user, options);
            }

            // Does the reverse of the check above: it re-spins when any Credits, FreeSpin or Bonus
            // reward is present, up to RTPDownRetry times. This count is only decremented on the
            // options object.
            if (options.RTPDownRetry > 0 && (result.Result.Winnings.Find(w => w.Payout.RewardType == "Credits") != null
                || result.Result.Winnings.Find(w => w.Payout.RewardType == "FreeSpin") != null
                || result.Result.Winnings.Find(w => w.Payout.RewardType == "Bonus") != null))
            {
                options.RTPDownRetry--;
                Logger.Log("retry spin. Payout.RewardType not null");
                return RetrySpin(mechanicBuffs, bet, user, options);
            }


            // "Respin" turns winning symbols into melting sticky wilds. StickyClearPattern needs
            // at least three ':' parts with "Spins" first. The second part is either
            // "SymbolDependent", taking each symbol's RespinCount, or a number applied to every
            // symbol; "Spins:2:x" gives each symbol 2. A non-numeric second part makes
            // Convert.ToInt32 throw.
            if (!String.IsNullOrEmpty(this.Config.StickyPattern) && config.StickyPattern == "Respin")
            {

                var pattern = config.StickyClearPattern.Split(':');
                int spinCounts = 3;
                if (pattern.Length > 2 && pattern[0] == "Spins")
                {
                    // Only WinningLine, WinningScatter and WinningIndependantScatter entries
                    // contribute positions; other winning types are passed over. An independent
                    // scatter's Pos coordinates are truncated to int.
                    var winningSymbols = new List<SymbolWithPosition>();
                    foreach (var winning in result.Result.Winnings)
                    {
                        if (winning is WinningLine)
                        {
                            var winningL = winning as WinningLine;
                            winningSymbols.AddRange(winningL.Symbols);
                        }
                        else if (winning is WinningScatter)
                        {
                            var winningS = winning as WinningScatter;
                            winningSymbols.AddRange(winningS.Symbols);
                        }
                        else if (winning is WinningIndependantScatter)
                        {
                            var winningS = winning as WinningIndependantScatter;
                            var scatterSymbol = new SymbolWithPosition();
                            scatterSymbol.Symbol = winningS.Payout.Symbol;
                            scatterSymbol.x = (int)winningS.Pos.x;
                            scatterSymbol.y = (int)winningS.Pos.y;
                            winningSymbols.Add(scatterSymbol);
                        }
                    }

                    foreach (var symbol in winningSymbols)
                    {
                        if (pattern[1] == "SymbolDependent")
                        {
                            spinCounts = symbol.Symbol.RespinCount;
                        }
                        else
                        {
                            spinCounts = Convert.ToInt32(pattern[1]);
                        }

                        if (spinCounts > 0)
                        {

                            // The reel height is passed so the buff can work within that reel's
                            // rows. A non-empty returned list counts as a placed buff and records
                            // RespinData for the symbol's reel with its RespinCurve, so one reel
                            // can receive several entries.
                            mechanicBuffs = user.BuffManager.TryAddMeltingStickyWild(
                                                symbol.x,
                                                symbol.y,
                                                symbol.Symbol,
                                                spinCounts,
                                                config.Name,
                                                config.BetResource,
                                                visibleSymbols[symbol.x].Count,
                                                true/*onlyIfActive*/,
                                                false/*ignoreUpgrades*/);

                            if (mechanicBuffs.Count > 0)
                            {
                                var respinData = new RespinData
                                {
                                    reel = symbol.x,
                                    curve = symbol.Symbol.RespinCurve
                                };
                                result.Result.RespinSymbolLanding.Add(respinData);
                            }
                            
                        }

                    }


                }

            }
            else if (!String.IsNullOrEmpty(this.Config.StickyPattern) && config.StickyPattern == "ReelRespin")
            {

                // "ReelRespin" locks whole reels instead of single symbols, collecting positions
                // from line and scatter wins only.
                var winningSymbols = new List<SymbolWithPosition>();
                foreach (var winning in result.Result.Winnings)
                {
                    if (winning is WinningLine)
                    {
                        var winningL = winning as WinningLine;
                        winningSymbols.AddRange(winningL.Symbols);
                    }
                    else if (winning is WinningScatter)
                    {
                        var winningS = winning as WinningScatter;
                        winningSymbols.AddRange(winningS.Symbols);
                    }
                }
                // Both flags are computed from buffs that existed before this spin's new locks are
                // added. onLastSpin marks a lock on its final turn, and any lock with turns left
                // makes this spin free.
                bool onLastSpin = false;
                foreach (var buff in user.BuffManager.ActiveBuffs)
                {
                    if (buff is LockedReelBuff)
                    {
                        LockedReelBuff lockedBuff = buff as LockedReelBuff;
                        if (lockedBuff.TurnsRemaining == 1)
                        {
                            onLastSpin = true;
                        }
                        if (lockedBuff.TurnsRemaining > 0)
                        {
                            ignoreBuffs = true;
                        }
                    }
                }

                // Each winning symbol with a RespinCount locks its reel at that reel's stop for
                // RespinCount turns. A reel that already has a LockedReelBuff for this machine is
                // left alone.
                for (int i = 0; i < winningSymbols.Count; i++)
                {
                    SymbolWithPosition winSym = winningSymbols[i];

                    if (winSym.Symbol.RespinCount > 0)
                    {
                        int reelIndex = winSym.x;
                        LockedReelBuff[] lockedReels = user.BuffManager.GetLockedReels(this.Config.Name);
                        LockedReelBuff reelBuff = lockedReels.FirstOrDefault(r => r.ReelIndex == reelIndex);
                        if (reelBuff == null)
                        {
                            int finalPos = finalReelPositions[reelIndex];
                            // Stops produced here are never negative, but a negative stored value
                            // is wrapped by one strip length, so -1 on a 20-symbol reel becomes
                            // 19.
                            if (finalPos < 0)
                            {
                                finalPos += this.Config.Layout[reelIndex].Count;
                            }
                            user.BuffManager.ActiveBuffs.Add(new LockedReelBuff(reelIndex, finalPos, winSym.Symbol.RespinCount));
                        }
                    }
                }

                if (onLastSpin)
                {
                    result.Result.IsLockedReelsLastSpin = true;

                }
                else
                {
                    result.Result.IsLockedReelsLastSpin = false;
                }
            }
            
            // A multiplier below 1 is raised to 1 on the options object itself, so later code and
            // nested calls see the clamped value.
            if (options.ExpMultiplier < 1) {
                options.ExpMultiplier = 1;
            }
            // Spin experience is based on the multiplied bet plus AnteAmount, unless the game
            // config turns spin experience off.
            result.Result.SpinExp = GameConfig.Instance.ManagedGameConfig.NoExpOnSpin ? 0 : user.GetExpRewardForSpin(bet + user.AnteAmount, options.ExpMultiplier);
            // This list is later edited in place (Exp scaled) and applied to the user in one
            // UpdateResources call near the end, so the grant and trade checks in between still
            // read balances without these winnings.
            List<Resource> resources = result.AllWinnings();

            //track high roller stats
            if (this.Config.HighRoller)
            {
                result.Result.SpinExp = 0;
                TriggerAchievement(AchievementAction.Spin, "Times", AchievementProgress.Increment, 1, user);

                var lastDaySpinKey = "HRLastDaySpin";
                var highRollerAchievementDateBegin = new DateTime(2000, 01, 01); //Database Date
                var previousNumberOfDaysSpun = (int)user.GetResource(lastDaySpinKey).Count;
                // Day numbers count whole days from a fixed base date using local time, and
                // HRLastDaySpin stores the last day spun. For example, stored 9000 and today 9002
                // give a difference of 2, so the Days streak resets and then increments to 1. A
                // difference of 1 only increments it, and 0 changes nothing.
                var currentNumberOfDaysSpun = (int)((DateTime.Now - highRollerAchievementDateBegin).TotalDays);
                var difference = currentNumberOfDaysSpun - previousNumberOfDaysSpun;
                if (difference >= 1)
                {
                    if (difference > 1)
                    {
                        TriggerAchievement(AchievementAction.Spin, "Days", AchievementProgress.Reset, 0, user);
                    }
                    user.Resources[lastDaySpinKey] = new Resource()
                    {
                        Name = lastDaySpinKey,
                        Count = currentNumberOfDaysSpun
                    };
                    TriggerAchievement(AchievementAction.Spin, "Days", AchievementProgress.Increment, 1, user);
                }

                // The tier start date is set once, in UTC, and kept on later spins.
                user.Stats.HighRollerTotalSpins++;
                user.Stats.HighRollerTierSpins++;
                if (!user.Stats.HighRollerTierStartDate.HasValue)
                {
                    user.Stats.HighRollerTierStartDate = DateTime.UtcNow;
                }
            }

            // SpinExp goes to the user directly and is not scaled by ExpMultiplier, unlike the Exp
            // entries in resources.
            user.UpdateResource(new Resource { Name = "Exp", Count = result.Result.SpinExp });

            // Track XP
            if (this.Config.GrantMachineXP)
            {
                string machineXPResourceKey = GameConfig.GetMachineXPResourceKey(this.Config.Name);
                MachineLevel oldMachineXPLevel = GameConfig.Instance.GetMachineLevelForXP(user.GetResource(machineXPResourceKey).Count, this.Config.MachineRarity);
                double newXP = result.Result.SpinExp;
                user.UpdateResource(new Resource { Name = machineXPResourceKey, Count = newXP });

                // Make sure XP is equal to exp in case more rewards are added in.
                IEnumerable<Resource> expResources = resources.Where(r => r.Name == "Exp");
                double exp = 0;
                foreach(Resource r in expResources) {
					exp += r.Count;
                }
                user.UpdateResource(new Resource { Name = machineXPResourceKey, Count = exp });

                // Check for any level ups and award rewards
                MachineLevel newMachineXPLevel = GameConfig.Instance.GetMachineLevelForXP(user.GetResource(machineXPResourceKey).Count, this.Config.MachineRarity);
                double levelUpCredits = 0;
                double levelUpSpins = 0;

                // Handle a length offset for better indexing. Some machines may not have all rarity representation.
                int raritySensitiveIndex = this.Config.MachineRarity - 1;
                // Each step reads MachineLevels at the current level's Level number, so the list
                // is laid out with the entry after level n stored at index n. The credits and
                // wheel spins of every level passed through are summed. Going from level 3 to 5,
                // for example, adds the rewards of the entries at indices 3 and 4.
                while (oldMachineXPLevel.Level < newMachineXPLevel.Level)
                {
                    oldMachineXPLevel = GameConfig.Instance.MachineLevels[oldMachineXPLevel.Level];
                    if (raritySensitiveIndex >= 0 && raritySensitiveIndex < oldMachineXPLevel.LevelUpCreditReward.Length)
                    {
                        levelUpCredits += oldMachineXPLevel.LevelUpCreditReward[raritySensitiveIndex];
                    }
                    if (raritySensitiveIndex >= 0 && raritySensitiveIndex < oldMachineXPLevel.LevelUpSpinReward.Length)
                    {
                        levelUpSpins += oldMachineXPLevel.LevelUpSpinReward[raritySensitiveIndex];
                    }
                }
                // A level-up is reported only when it pays something. Credits go straight to the
                // user's balance and wheel spins to the lobby wheel's spin resource.
                if (levelUpCredits > 0 || levelUpSpins > 0)
                {
                    result.Result.MachineLevelUp = new MachineLevelUp
                    {
                        Level = newMachineXPLevel,
                        GrantedWheelSpins = levelUpSpins,
                        GrantedCredits = levelUpCredits
                    };
                    if (levelUpCredits > 0)
                    {
                        user.Credits += levelUpCredits;
                    }
                    if (levelUpSpins > 0)
                    {
                        user.UpdateResource(new Resource { Name = Engine.Machine.LobbyWheelMachine.SpinAmountKey, Count = levelUpSpins });
                    }
                }
            }

            // Exp wins are scaled after machine XP used them unscaled. With multiplier 2, a 5 Exp
            // win reaches the user as 10.
            foreach (Resource r in resources)
            {
                if (r.Name == "Exp")
                    r.Count *= options.ExpMultiplier;
            }

            // A grant fires when the user's balance of the source resource equals the configured
            // count exactly and this spin's winnings include that resource. When Scaling is set,
            // the granted amount is scaled from the user's bet, but the Payout entry records the
            // unscaled configured count. The grant is applied to the user at once.
            if (this.Config.ConditionalGrants != null)
            {
                foreach (ConditionalResourceGrant grant in this.Config.ConditionalGrants)
                {
                    if (user.GetResource(grant.SourceResource.Name).Count == grant.SourceResource.Count
                        && resources.Exists(r => r.Name == grant.SourceResource.Name))
                    {
                        Resource newResource = new Resource
                        {
                            Name = grant.ResultResource.Name,
                            Count = grant.Scaling ? Payout.CalculatedScaledPayout(grant.ResultResource.Count, user.BetAmount, user, 1, grant.ResultResource.Name == "Exp") : grant.ResultResource.Count
                        };
						user.UpdateResource(newResource);
                        result.Result.Winnings.Add(new ConditionalGrantResult
                        {
                            GrantSource = grant.SourceResource.Name,
                            Payout = new Payout
                            {
                                Type = this.Config.MachineCategory,
                                RewardType = newResource.Name,
                                MachineCategory = this.Config.MachineCategory,
                                Amount = grant.ResultResource.Count
                            }
                        });
                    }
                }
            }

            // Each trade fires at most once per spin, when the balance of the source reaches the
            // required count. GenerateTradeList is applied to the user, and two winnings entries
            // record the cost as a negative amount and the gain as a positive one.
            if (this.Config.ResourceTrades != null)
            {
                foreach (ResourceTrade trade in this.Config.ResourceTrades)
                {
                    if (user.GetResource(trade.SourceResource.Name).Count >= trade.SourceResource.Count)
                    {
                        user.UpdateResources(trade.GenerateTradeList());
                        result.Result.Winnings.Add(new TradeSource
                        {
                            Payout = new Payout
                            {
                                Type = this.Config.MachineCategory,
                                RewardType = trade.SourceResource.Name,
                                MachineCategory = this.Config.MachineCategory,
                                Amount = -trade.SourceResource.Count
                            }
                        });

                        result.Result.Winnings.Add(new TradeResult
                        {
                            Payout = new Payout
                            {
                                Type = this.Config.MachineCategory,
                                RewardType = trade.ResultResource.Name,
                                MachineCategory = this.Config.MachineCategory,
                                Amount = trade.ResultResource.Count
                            }
                        });
                    }
                }
            }

            // Update spin and result statistics. Trigger achievements.
            double totalWinnings = resources.Sum(resource => resource.Name == "Credits" ? resource.Count : 0);

            // Achievement tracking runs only on high-roller machines outside simulation, and
            // totalWinnings counts only Credits resources. Line wins feed a per-symbol Win target,
            // and a Count of 5 also feeds FiveOfKind. FreeSpin scatters and resource grants each
            // feed their own actions.
            if (this.Config.HighRoller && !options.SimulationMode)
            {
                foreach (Winning w in result.Result.Winnings)
                {
                    if (w is WinningLine)
                    {
                        TriggerAchievement(AchievementAction.Win, w.Payout.Symbol.Name, AchievementProgress.Increment, 1, user);
                        if (w.Payout.Count == 5) {
							TriggerAchievement(AchievementAction.FiveOfKind, null, AchievementProgress.Increment, 1, user);
                        }
                        
                    }
                    else if (w is WinningScatter)
                    {
                        if (w.Payout.RewardType == "FreeSpin")
                        {
                            TriggerAchievement(AchievementAction.FreeSpin, null, AchievementProgress.Increment, 1, user);
                        }
                    }
                    else if (w is ResourceGrant)
                    {
                        TriggerAchievement(AchievementAction.Collect, w.Payout.RewardType, AchievementProgress.Increment, w.Payout.Amount, user);
                    }
                }

                // A win resets the Lose streak and a loss resets the Win streak. Win tiers are bet
                // multiples checked from highest down, and only one fires. With bet 100 and
                // thresholds 50, 25 and 10, a 3000 win counts as MegaWin.
                if (totalWinnings == 0)
                {
                    TriggerAchievement(AchievementAction.Spin, "Lose", AchievementProgress.Increment, 1, user);
                    TriggerAchievement(AchievementAction.Spin, "Win", AchievementProgress.Reset, 0, user);
                }
                else
                {
                    TriggerAchievement(AchievementAction.Spin, "Win", AchievementProgress.Increment, 1, user);
                    TriggerAchievement(AchievementAction.Spin, "Lose", AchievementProgress.Reset, 0, user);

                    if (totalWinnings >= (this.Config.UltraWinThreshold * bet))
                    {
                        TriggerAchievement(AchievementAction.EpicWin, null, AchievementProgress.Increment, 1, user);
                    }
                    else if (totalWinnings >= (this.Config.MegaWinThreshold * bet))
                    {
                        TriggerAchievement(AchievementAction.MegaWin, null, AchievementProgress.Increment, 1, user);
                    }
                    else if (totalWinnings >= (this.Config.BigWinThreshold * bet))
                    {
                        TriggerAchievement(AchievementAction.BigWin, null, AchievementProgress.Increment, 1, user);
                    }
                }

                // Only the first AchievementCompleteBuff is handled per spin. It writes that
                // achievement's target Count into its progress key, then the buff is removed.
                AchievementCompleteBuff achieveComplete = user.BuffManager.ActiveBuffs.FirstOrDefault(b => b.GetType() == typeof(AchievementCompleteBuff)) as AchievementCompleteBuff;
                if (achieveComplete != null && achieveComplete.Achievement != null)
                {
                    String achieveComplKey = achieveComplete.Achievement.GetResourceKey();
                    user.Resources[achieveComplKey] = new Resource()
                    {
                        Name = achieveComplKey,
                        Count = achieveComplete.Achievement.Count
                    };
                    user.BuffManager.ActiveBuffs.Remove(achieveComplete);
                }

                // Check for achievement completions
                List<Achievement> completedAchievements = new List<Achievement>();
                // An achievement completes once its progress reaches Count, unless its completion
                // key already exists. Complete(user) is called and the achievement is reported on
                // the result.
                foreach (Achievement a in activeAchievements)
                {
                    if (!user.Resources.ContainsKey(a.GetCompletionKey()) && user.GetResource(a.GetResourceKey()).Count >= a.Count)
                    {
                        completedAchievements.Add(a);
                        a.Complete(user);
                    }
                }
                result.Result.CompletedAchievements = completedAchievements;

                // Now check for group completion. Need at least one to trigger
                foreach (int groupId in completedAchievements.Select(a => a.Group).Distinct())
                {
					// Checks each group that had a completion this spin. A group completes when no
					// active achievement remains in it and it has no completion key yet. The
					// reward then depends on its type: BonusBuff adds to DailyBonusCreditBuff,
					// TimeAdjustment overwrites DailyBonusTimeMod, and Credits adds to the
					// balance. Any other type grants nothing but is still listed on the result.
					string groupCompletionKey = Achievement.GetGroupCompletionKey(groupId);
                    // All the active should be empty!
                    Achievement[] remainingActiveAchievements = GameConfig.Instance.GetActiveAchievements(user, groupId).ToArray();
                    if (remainingActiveAchievements.Length == 0 && !user.Resources.ContainsKey(groupCompletionKey))
                    {
                        user.UpdateResource(new Resource { Name = groupCompletionKey, Count = 1 });

                        AchievementGroupReward groupReward = GameConfig.Instance.AchievementGroupRewards.FirstOrDefault(r => r.Group == groupId);
                        if (groupReward != null)
                        {
                            switch (groupReward.Type)
                            {
                                case "BonusBuff":
                                    user.UpdateResource(new Resource
                                    {
                                        Name = "DailyBonusCreditBuff",
                                        Count = groupReward.Amount
                                    });
                                    break;
                                case "TimeAdjustment":
                                    user.Resources["DailyBonusTimeMod"] = new Resource 
                                    {
                                        Name = "DailyBonusTimeMod",
                                        Count = groupReward.Amount
                                    };
                                    break;
                                case "Credits":
                                    user.Credits += groupReward.Amount;
                                    break;
                            }
                            (result.Result.CompletedGroupAchievements ??= new List<AchievementGroupReward>()).Add(groupReward);
                        }
                    }
                }
            }

            // Applies every won resource, including the scaled Exp, after all the checks above
            // that read pre-award balances.
            user.UpdateResources(resources);

            // The cost is 1 unless the bet scales, in which case it is the multiplied bet. Free
            // spins and locked-reel respins cost nothing. With ScalingBet, bet 50 and multiplier
            // 2, 100 is deducted from the bet resource as a negative Count.
            double betcost = 1;
            if (this.Config.ScalingBet)
            {
                betcost = bet;
            }
            double bonustaxcost = 0;
            if (ignoreBuffs || options.FreeSpin)
            {
                betcost = 0;
            }

            var finalBetCost = betcost + bonustaxcost;

            Resource spinCost = new Resource { Name = this.Config.BetResource, Count = -1 * (finalBetCost) };
			result.Result.SpinCost = spinCost;
			user.UpdateResource(spinCost);
            
            //update basic bonus
            if (options.ActiveBasicFeatures != null)
            {
                // Each active basic feature spins with the multiplied bet and sees the finished
                // result before its own output is appended.
                foreach (BasicBonusFeature feature in options.ActiveBasicFeatures)
                {
                    result.Result.BasicFeatureResults.Add(feature.Spin(bet,user,result.Result));
                }
            }
            return result;
        }

        /// <summary>
        /// Removes each listed buff that is still active, then empties the given list, which also
        /// clears the caller's list object. The same options object is passed on, so the retry
        /// counters decremented in Spin carry into the nested spin.
        /// </summary>
        protected override Spin RetrySpin(List<Buff> addedBuffs, double bet, User user, SpinOptions options)
        {
            if (addedBuffs != null)
            {
                foreach (Buff addedBuff in addedBuffs)
                {
                    if (user.BuffManager.ActiveBuffs.Contains(addedBuff))
                    {
                        user.BuffManager.ActiveBuffs.Remove(addedBuff);
                    }
                }
                addedBuffs.Clear();
                addedBuffs = null;
            }

            // The bet was already multiplied by the user's bet multiplier, which Spin applies again.
            return Spin(bet / user.BetMultiplier, user, options);
        }

        /// <summary>
        /// For even heights the middle index is height/2, the lower of the two centre rows; height
        /// 4 reads row 2 and height 3 reads row 1. With 18 or more reels the result has 15 fewer
        /// reels than the input. The collapsed reel is only added once reel 17 is reached, so with
        /// fewer reels it never appears.
        /// </summary>
        protected MachineSymbols GetEvaluationSymbols(MachineSymbols visibleSymbols)
        {
            var result = new MachineSymbols();
            // Reels 2 to 17 are collapsed into one evaluation reel made of their middle symbols.
            // That reel is appended at index 2 once reel 17 is reached, and the reels after 17
            // follow at indices 3 and up. Scatter matches are mapped back to reels 2 to 17 and 18
            // and up further down.
            var startIdx = 2;
            var endIdx = 17;
            var reelIdx = 0;
            var collapsedReel = new ReelSymbols();
            foreach (var item in visibleSymbols)
            {
                if (reelIdx >= startIdx && reelIdx <= endIdx)
                {
                    var mid = item.Count / 2;
                    collapsedReel.Add(item[mid]);
                    if (reelIdx == endIdx)
                    {
                        result.Add(collapsedReel);
                    }


                }
                else
                {
                    result.Add(item);
                }
                reelIdx++;
            }



            return result;
        }

        /// <summary>
        /// Boards that are not ways-pay go to the base evaluator. Otherwise ways wins, scatters,
        /// independent scatters and anticipation are computed here, and the winnings are sorted
        /// before returning.
        /// </summary>
        protected override SpinResult CalculateResultsForLayout(MachineSymbols visibleSymbols, User user, List<int> finalReelPositions)
        {
            if (!config.WaysPay)
            {
                Logger.Log("wtf shouldn't be here");
                return base.CalculateResultsForLayout(visibleSymbols, user, finalReelPositions);
            }

            SpinResult results = new SpinResult();
            List<int> anticipatedReels = new List<int>();
            string hitSound = null;
            string matchSound = null;
            int requiredSymbolCountForVFX = 999;
            string[] perReelHitSounds = new string[this.Config.ReelCount];
            List<SuperSymbolAnticipationResult> superSymbolResults = new List<SuperSymbolAnticipationResult>();
            List<Buff> validBuffs = user.BuffManager.GetValidActiveBuffs(config.Name, config.BetResource);

            // Apply sticky symbols before evaluation
            foreach (Buff buff in validBuffs)
            {
                // Sticky buffs overwrite cells of visibleSymbols in place, so the replacements are
                // both evaluated and returned as the result's MachineSymbols.
                if (buff is StickySymbolBuff)
                {
                    StickySymbolBuff stickyBuff = buff as StickySymbolBuff;
                    visibleSymbols[stickyBuff.X][stickyBuff.Y] = stickyBuff.GetStickySymbol(visibleSymbols[stickyBuff.X][stickyBuff.Y], config);
                }
            }

            // Scoring runs on the collapsed grid, while anticipation further down reads the full
            // visible grid.
            MachineSymbols evalSymbols = GetEvaluationSymbols(visibleSymbols);
            List<WinningWays> waysWinnings = GetWaysWinnings(evalSymbols);
            foreach (WinningWays ways in waysWinnings)
            {
                results.Winnings.Add(ways);
            }

            List<Point2> anticipatedSymbols = new List<Point2>();
            Dictionary<string, ScatterPayout> bestScatters = new Dictionary<string, ScatterPayout>();
            foreach (Payout payout in config.Payouts)
            {
                if (payout is ScatterPayout)
                {
                    ScatterPayout scatter = payout as ScatterPayout;
                    List<SymbolWithPosition> scatterMatch = scatter.GetScatterMatches(evalSymbols, null);
                    if (scatterMatch != null)
                    {
                        bool awardScatter = true;
                        // A credit scatter competes with any line wins whose payline mask covers
                        // one of its symbols. If the lines pay at least the scatter amount, the
                        // lines stay and the scatter is dropped; otherwise the lines are removed.
                        // For example, lines totalling 30 against a scatter of 50 lose to the
                        // scatter.
                        if (scatter.IsCredits && !(payout is ConcurrentScatterPayout))
                        {
                            List<WinningLine> intersecting = GetWinningsIntersectingScatter(results.Winnings, scatter, scatterMatch);
                            if (intersecting != null)
                            {
                                double lineTotal = 0;
                                foreach (WinningLine line in intersecting)
                                {
                                    lineTotal += (line.Payout as LinePayout).CalculatePayoutWithMultipliers(new PaylineSymbols(line.Symbols), config);
                                }

                                // Keep the lines if they pay at least as much as the scatter
                                if (lineTotal >= scatter.Amount)
                                {
                                    awardScatter = false;
                                }
                                else
                                {
                                    foreach (WinningLine line in intersecting)
                                    {
                                        results.Winnings.Remove(line);
                                    }
                                }
                            }
                        }

                        if (awardScatter)
                        {
                            // Only the highest-paying scatter per PaylineSet and RewardType pair
                            // is kept; on a tie the earlier payout in config order stays. Two
                            // credit scatters of one set paying 20 and 40 leave only the 40.
                            string scatterKey = scatter.PaylineSet + scatter.RewardType;
                            if (bestScatters.ContainsKey(scatterKey))
                            {
                                ScatterPayout existing = bestScatters[scatterKey];
                                if (existing.Amount < scatter.Amount)
                                {
                                    bestScatters[scatterKey] = scatter;
                                }
                            }
                            else
                            {
                                bestScatters[scatterKey] = scatter;
                            }
                        }
                    }
                }
                else if (payout is IndependantScatterPayout)
                {
                    // Every matching symbol is its own win at its coordinates in the collapsed
                    // grid, so a match in the collapsed reel reports x 2. When a DoubleExpBuff is
                    // active, an Exp payout adds a second copy flagged DoubleExpAdded.
                    IndependantScatterPayout independantScatter = payout as IndependantScatterPayout;
                    int reelIndex = 0;
                    foreach (ReelSymbols reel in evalSymbols)
                    {
                        int symbolIndex = 0;
                        foreach (Symbol symbol in reel)
                        {
                            if (independantScatter.ScatterMatch(symbol))
                            {
                                results.Winnings.Add(new WinningIndependantScatter
                                {
                                    Payout = payout,
                                    Pos = new Point2(reelIndex, symbolIndex),
                                    DoubleExpAdded = false
                                });
                                if (payout.RewardType == "Exp")
                                {
                                    if (user.BuffManager.ActiveBuffs.Find(b => b is DoubleExpBuff) != null)
                                    {
                                        results.Winnings.Add(new WinningIndependantScatter
                                        {
                                            Payout = payout,
                                            Pos = new Point2(reelIndex, symbolIndex),
                                            DoubleExpAdded = true
                                        });
                                    }
                                }
                            }
                            symbolIndex++;
                        }
                        reelIndex++;
                    }
                }
            }

            foreach (KeyValuePair<string, ScatterPayout> scatterEntry in bestScatters)
            {
                // Matches are recomputed for each kept scatter, then moved back to full-grid
                // reels. Collapsed entry 5 becomes reel 7, row 0, and evaluation reel 3 becomes
                // reel 18.
                List<SymbolWithPosition> matches = scatterEntry.Value.GetScatterMatches(evalSymbols, null);
                foreach (SymbolWithPosition match in matches)
                {
                    // Symbols of the collapsed middle reels map back to their own reel
                    if (match.x == 2)
                    {
                        match.x = 2 + match.y;
                        match.y = 0;
                    }
                    // and those of the reels after them, at 3 and up, to reels 18 and up
                    else if (match.x > 2)
                    {
                        match.x += 15;
                    }
                }
                List<Point2> matchPoints = matches.Select(s => new Point2(s.x, s.y)).ToList();
                results.Winnings.Add(new WinningScatter
                {
                    Payout = scatterEntry.Value,
                    Symbols = matches,
                    Matches = matchPoints
                });
            }

            // Anticipation reads the full visible grid rather than the collapsed one. When several
            // anticipations trigger, the last one's HitSound wins, and MatchSound is only replaced
            // by non-empty values.
            if (this.Config.Anticipation != null)
            {
                foreach (Anticipation anticipation in this.Config.Anticipation)
                {
                    int superReelIndex;
                    int superSize;
                    if (anticipation is ScatterAnticipation)
                    {
                        List<int> reels;
                        List<Point2> symbolPoints;
                        if ((anticipation as ScatterAnticipation).IsAnticipated(visibleSymbols, config, out reels, out symbolPoints))
                        {
                            anticipatedReels.AddRange(reels);
                            hitSound = anticipation.HitSound;
                            if (!string.IsNullOrEmpty(anticipation.MatchSound))
                            {
                                matchSound = anticipation.MatchSound;
                            }
                        }

                        // Per-reel hit sounds are set from the returned symbol points whether or
                        // not the anticipation triggered, cycling through the sound list. With 3
                        // sounds and 5 points, the points get sounds 0, 1, 2, 0 and 1, and a later
                        // point on the same reel overwrites an earlier one.
                        string[] hitSounds = anticipation.GetHitSounds();
                        for (int i = 0; i < symbolPoints.Count; i++)
                        {
                            Point2 point = symbolPoints[i];
                            perReelHitSounds[(int)point.x] = hitSounds[i % hitSounds.Length];
                        }
                        anticipatedSymbols.AddRange(symbolPoints);
                    }
                    else if (anticipation is SuperSymbolAnticipation && (anticipation as SuperSymbolAnticipation).IsAnticipated(visibleSymbols, validBuffs, out superReelIndex, out superSize))
                    {
                        superSymbolResults.Add(new SuperSymbolAnticipationResult
                        {
                            Symbol = anticipation.Symbols[0],
                            ReelIndex = superReelIndex,
                            Size = superSize
                        });
                        hitSound = anticipation.HitSound;
                        if (!string.IsNullOrEmpty(anticipation.MatchSound))
                        {
                            matchSound = anticipation.MatchSound;
                        }
                    }

                    // Keeps the smallest VFX threshold across all configured anticipations,
                    // starting from 999.
                    if (anticipation.RequiredSymbolCountForVFX < requiredSymbolCountForVFX)
                    {
                        requiredSymbolCountForVFX = anticipation.RequiredSymbolCountForVFX;
                    }
                }

                // Removes duplicate reels while keeping first-seen order; the symbol points are
                // de-duplicated using Point2 as the comparer.
                List<int> distinctReels = new List<int>();
                foreach (int reel in anticipatedReels)
                {
                    if (!distinctReels.Contains(reel))
                    {
                        distinctReels.Add(reel);
                    }
                }
                anticipatedSymbols = anticipatedSymbols.Distinct(new Point2()).ToList();

                results.AnticipationResults = new AnticipationResults
                {
                    Reels = distinctReels,
                    Symbols = anticipatedSymbols,
                    SuperSymbols = superSymbolResults,
                    HitSound = hitSound,
                    MatchSound = matchSound,
                    PerReelHitSounds = perReelHitSounds.ToList(),
                    RequiredSymbolCountForVFX = requiredSymbolCountForVFX
                };
            }
            else
            {
                // A machine without anticipation config returns no anticipation data at all.
                results.AnticipationResults = null;
            }

            // Credits first, then by descending amount within the same reward type
            results.Winnings.Sort((a, b) =>
            {
                // Credits of 50 and 100 plus Exp and FreeSpin wins sort as Credits 100, Credits
                // 50, Exp, FreeSpin. List.Sort is not stable, so entries with equal type and
                // amount may swap places.
                if (a.Payout.RewardType == b.Payout.RewardType)
                {
                    return -a.Payout.Amount.CompareTo(b.Payout.Amount);
                }
                if (a.Payout.RewardType == "Credits")
                {
                    return -1;
                }
                if (b.Payout.RewardType == "Credits")
                {
                    return 1;
                }
                // Other reward types are grouped by name, so the order holds both ways
                return string.CompareOrdinal(a.Payout.RewardType, b.Payout.RewardType);
            });

            // FinalPositions are the unshifted stops, and MachineSymbols is the grid after sticky
            // replacements.
            results.FinalPositions = finalReelPositions;
            results.MachineSymbols = visibleSymbols;
            return results;
        }

        /// <summary>
        /// Supplies the x of each helper. It lives on the instance, so its count carries over from
        /// one ReelToDictionary call to the next, including across spins.
        /// </summary>
        private int reelNumber;
        /// <summary>
        /// Maps each symbol name on the reel to a helper whose multiplier counts its occurrences
        /// and whose y is the row of its first occurrence. Reel A, B, A gives A with multiplier 2
        /// at row 0 and B with multiplier 1 at row 1. A reel of exactly 16 symbols, the size of the
        /// collapsed reel, gets y 0, and reelNumber advances once more per distinct name.
        /// </summary>
        protected Dictionary<string, SymbolEvalHelper> ReelToDictionary(ReelSymbols reel)
        {
            Dictionary<string, SymbolEvalHelper> outputDictionary = new Dictionary<string, SymbolEvalHelper>();

            int row = 0;
            foreach (Symbol s in reel)
            {                
                if (outputDictionary.ContainsKey(s.Name))
                {
                    outputDictionary[s.Name].multiplier += 1;
                }
                else
                {
                    SymbolEvalHelper newHelper = new SymbolEvalHelper();                   
                    newHelper.x = reelNumber;//need to reset after each eval is done!!!!
                    newHelper.y = ((reel.Count == 16) ? 0 : row);
                    newHelper.multiplier = 1;
                    newHelper.reelCount = 1;
                    newHelper.SelectedSymbol = s;
                    newHelper.contiguous = true;
                    outputDictionary.Add(s.Name, newHelper);
                    if(reel.Count == 16) //think this is a hack
                        reelNumber += 1;

                }
                row += 1;
            }
            
            reelNumber += 1;
            return outputDictionary;
        }
        /// <summary>
        /// Only symbols present on evaluation reel 0 can win. The chain extends reel by reel while
        /// the symbol or a different wild appears, multiplying the ways by the matches on each
        /// reel. It pays a LinePayout only when the chain length equals the payout's Count exactly,
        /// so a 4-reel chain does not pay a Count-3 entry. Wilds are config symbols whose Type is
        /// "wild" in any case.
        /// </summary>
        protected List<WinningWays> GetWaysWinnings(MachineSymbols evalSymbols)
        {
            List<WinningWays> winningWays = new List<WinningWays>();
            List<Symbol> wildSymbols = new List<Symbol>();
            List<Point> winningLocations = new List<Point>();
            wildSymbols.AddRange(config.Symbols.FindAll(s => s.Type != null && s.Type.ToLower() == "wild"));

            int reelCount = evalSymbols.Count();
            int i = 0;
                     
            Dictionary<string, SymbolEvalHelper> currentSymbols = new Dictionary<string, SymbolEvalHelper>(ReelToDictionary(evalSymbols[i]));
            for (int j = i + 1; j < reelCount; j++)
            {
                Dictionary<string, SymbolEvalHelper> nextReel = new Dictionary<string, SymbolEvalHelper>(ReelToDictionary(evalSymbols[j]));

                foreach (KeyValuePair<string, SymbolEvalHelper> csym in currentSymbols)
                {
                    // Once a chain breaks it stays broken, so a symbol missing from reel 2 cannot
                    // resume on reel 3. A on reels 0 and 1 only ends with reelCount 2.
                    if (currentSymbols[csym.Key].contiguous == true)
                    {
                        bool didAWin = false;
                        int nextReelMatchCount = 0;
                        SymbolEvalHelper symbolOnNextReel;
                        // nextReelMatchCount counts how often the symbol itself appears on reel j.
                        didAWin = nextReel.TryGetValue(csym.Key, out symbolOnNextReel);
                        if (didAWin)
                        {                            
                            // Collects the Location of every copy of this symbol on reels 0
                            // through j. The one winningLocations list is shared by every winning
                            // this method returns.
                            for (int m = 0; m <= j; m++)
                            {
                                ReelSymbols matching = evalSymbols[m];
                                foreach (Symbol s in matching)
                                {
                                    if (s.Name == csym.Key)
                                    {
                                        winningLocations.Add(s.Location);
                                    }
                                }
                            }
                            // Each other wild name found on reel j adds its own count. Example:
                            // symbol A appears twice on reel 0, and reel 1 holds one A and two
                            // wilds. A's multiplier becomes 2 × (1 + 2) = 6 and its reelCount
                            // becomes 2.
                            nextReelMatchCount = symbolOnNextReel.multiplier;
                        }
                        foreach (Symbol wildSym in wildSymbols)
                        {
                            SymbolEvalHelper wildOnNextReel;
                            bool hasWild = nextReel.TryGetValue(wildSym.Name, out wildOnNextReel);
                            // Excluding the symbol's own name keeps a wild chain from counting its
                            // own copies twice, once as the symbol and once as a wild.
                            if (hasWild && wildSym.Name != csym.Key)
                            {
                                //find all symbols of this time and to list for this reel                                
                                for (int m = 0; m <= j; m++)
                                {

                                    ReelSymbols matching = evalSymbols[m];
                                    foreach (Symbol s in matching)
                                    {
                                        if (s.Name == wildSym.Name)
                                        {
                                            winningLocations.Add(s.Location);
                                        }
                                    }
                                }

                                didAWin = true;
                                nextReelMatchCount += wildOnNextReel.multiplier;
                            }
                        }
                        if (didAWin)
                        {
                            currentSymbols[csym.Key].multiplier *= nextReelMatchCount;
                            currentSymbols[csym.Key].reelCount += 1;
                        }
                        else
                        {
                            currentSymbols[csym.Key].contiguous = false;
                        }
                    }
                }
            }

            foreach (Payout pay in config.Payouts)
            {
                if (pay is LinePayout)
                {
                    LinePayout linePayout = pay as LinePayout;
                    string payName = linePayout.Symbol.Name;
                    SymbolEvalHelper symbolHelper;
                    if (currentSymbols.TryGetValue(payName, out symbolHelper)) {
                        // The multiplier becomes the ways count stored on the winning; locations
                        // are not filtered per payout.
                        if (symbolHelper.reelCount == linePayout.Count)
                        {
                            WinningWays waysWinning = new WinningWays();
                            waysWinning.Payout = pay;
                            waysWinning.Multiplier = symbolHelper.multiplier;
                            waysWinning.WinningSymbolLocations = winningLocations;
                            winningWays.Add(waysWinning);
                            
                        }

                    }

                }
            }
            
            return winningWays;
        }

        /// <summary>
        /// Needs at least one qualified hype. It picks one by weight using its own Random rather
        /// than the machine's generator: with weights 1 and 3, a roll below 1 picks the first and a
        /// roll from 1 to 4 the second. It then returns the hype with HypeChanceOnWin or
        /// HypeChanceOnLoss probability, or null.
        /// </summary>
        protected Hype CalculateHypeToPlay(List<Hype> qualifiedHypes, List<Winning> winnings)
        {
            Random r = new Random();

            double totalWeight = 0;
            foreach (Hype h in qualifiedHypes) {
                totalWeight += h.Weight;
            }

            double cumulativeProb = r.NextDouble() * totalWeight;
            int selectedIndex = 0;
            for (int i = 0; i < qualifiedHypes.Count; i++) { 
                if (cumulativeProb < qualifiedHypes[i].Weight) {
                    selectedIndex = i;
                    break;
                } else {
                    cumulativeProb -= qualifiedHypes[i].Weight;
                }
            }

            Hype result = qualifiedHypes[selectedIndex];

            // The win chance applies when some winning's payout covers all of the hype's symbols
            // with the same line type and count. A hype with no symbols matches on type and count
            // alone.
            bool isReducedCondition = false;
            foreach(Winning w in winnings) {
                bool isSymbolListMatched = true;
                foreach(Symbol sym in result.Symbols) {
                    List<Symbol> matchedSymbols = w.Payout.GetMatchingSymbols();
                    if(!matchedSymbols.Contains(sym)) {
                        isSymbolListMatched = false;
                        break;
                    }
                }

                if(isSymbolListMatched && result.LineType == w.Payout.Type && result.Count == w.Payout.Count) {
                    isReducedCondition = true;
                    break;
                }
            }

            double result_prob = 0;
            if (isReducedCondition)
            {
                result_prob = r.NextDouble();
                if (result_prob < result.HypeChanceOnWin)
                {
                    return result;
                }
            }
            else
            {
                result_prob = r.NextDouble();
                if(result_prob < result.HypeChanceOnLoss)
                {
                    return result;
                }
            }
            
            return null;
        }
        /// <summary>
        /// Returns null rather than an empty list when no line covers a scatter symbol. Each line
        /// is added at most once, and only WinningLine entries are checked.
        /// </summary>
        protected List<WinningLine> GetWinningsIntersectingScatter(List<Winning> winnings, ScatterPayout scatter, List<SymbolWithPosition> scatterMatch)
        {
            List<WinningLine> intersecting = null;
            foreach (Winning w in winnings)
            {
                WinningLine line = w as WinningLine;
                if (line == null)
                {
                    continue;
                }
                foreach (SymbolWithPosition symPos in scatterMatch)
                {
                    if (line.Payline.Mask[symPos.x][symPos.y])
                    {
                        if (intersecting == null)
                        {
                            intersecting = new List<WinningLine>();
                        }
                        intersecting.Add(line);
                        break;
                    }
                }
            }
            return intersecting;
        }

        /// <summary>
        /// Acts on the first active achievement whose Action name and Target match; an empty Target
        /// counts as null, so a null target matches it. Increment adds the amount to the
        /// action/target progress key and Reset overwrites it. When no such achievement is active,
        /// nothing is recorded.
        /// </summary>
        public void TriggerAchievement(AchievementAction action, String target, AchievementProgress progress, double amount, User user)
        {
            List<Achievement> activeAchievements = GameConfig.Instance.GetActiveAchievements(user);
            String thisTarget = null;
            foreach (Achievement anAchieve in activeAchievements)
            {
                thisTarget = String.IsNullOrEmpty(anAchieve.Target) ? null : anAchieve.Target;
                if (anAchieve.Action == action.ToString() && target == thisTarget)
                {
                    if (progress == AchievementProgress.Increment)
                    {
                        user.UpdateResource(new Resource { Name = Achievement.GetResourceKey(action, target), Count = amount });
                    }
                    else if (progress == AchievementProgress.Reset)
                    {
                        String resourceKey = Achievement.GetResourceKey(action, target);
                        user.Resources[resourceKey] = new Resource { Name = resourceKey, Count = amount };
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Only the Down mode is changed; Up and Neutral stay as they are.
        /// </summary>
        public void PostSpinManagedWeightCheck(User user)
        {
            // Suspend downers if the player's balance is at or below the lower band
            if (user.ResultMode == SpinResultMode.Down && user.GetResource("Credits").Count <= user.Level.LowerBand)
            {
                user.ResultMode = SpinResultMode.Neutral;
            }
        }

        /// <summary>
        /// Only BigWin counts, and GetManagedResultType uses it to reset SpinsSinceBigWin.
        /// </summary>
        public bool IsBigWinType(ResultType type)
        {
            return type == ResultType.BigWin;
        }

        /// <summary>
        /// Works in three stages. Overdue counters can force a result type and return at once.
        /// Otherwise the mode and credit bands set user.ResultMode, a weighted draw from that
        /// mode's column of SpinResultWeights picks a type, and the spin counters are advanced or
        /// reset from that type.
        /// </summary>
        public ResultType GetManagedResultType(
             User user
            , SpinOptions options
            , bool ignoreThresholdCounters)
        {
            bool ignoreBands = options.IgnoreManagedBands;
            bool hasBonus = false;
            ManagedMode mode = options.Mode;

            // The bonus counter and the Bonus threshold are only used on bonus-category machines.
            hasBonus = config.MachineCategory == MachineConfig.MACHINE_TYPE_BONUS;

            if (!ignoreThresholdCounters)
            {
                // Checks the counters by priority: big win, free spin, bonus, then any win with a
                // 40 percent chance. A forced type resets its own counter and halves the others.
                // For example, SpinsSinceBigWin 51 over a threshold of 50 returns BigWin and
                // halves SpinsSinceFreeSpin from 20 to 10; these early returns skip the increments
                // further down.
                if (user.GetResource("SpinsSinceBigWin").Count > this.Config.ManagedBigWinThreshold)
                {
                    user.GetResource("SpinsSinceBigWin").Count = 0;
                    user.GetResource("SpinsSinceFreeSpin").Count /= 2;
                    if(hasBonus) {
                        user.GetResource("SpinsSinceBonus").Count /= 2;
                    }
                    user.GetResource("SpinsSinceAnyWin").Count /= 2;

                    return ResultType.BigWin;
                }
                else if (user.GetResource("SpinsSinceFreeSpin").Count > this.Config.ManagedFreeSpinThreshold)
                {
                    user.GetResource("SpinsSinceFreeSpin").Count = 0;
                    user.GetResource("SpinsSinceBigWin").Count /= 2;
                    if(hasBonus) {
                        user.GetResource("SpinsSinceBonus").Count /= 2;
                    }
                    user.GetResource("SpinsSinceAnyWin").Count /= 2;
                    return ResultType.Freespin3;
                }
                else if (hasBonus && user.GetResource("SpinsSinceBonus").Count > this.Config.ManagedBonusThreshold)
                {
                    user.GetResource("SpinsSinceBonus").Count = 0;
                    user.GetResource("SpinsSinceBigWin").Count /= 2;
                    user.GetResource("SpinsSinceFreeSpin").Count /= 2;
                    user.GetResource("SpinsSinceAnyWin").Count /= 2;

                    return ResultType.Bonus;
                }
                else if (user.GetResource("SpinsSinceAnyWin").Count > this.Config.ManagedAnyWinThreshold && NextDouble(options) < .4)
                {
                    user.GetResource("SpinsSinceAnyWin").Count = 0;
                    return ResultType.StandardWin;
                }
            }

            // NeutralOnly pins the user to Neutral. Other modes allow Up, Down or both, and any
            // mode that is not allowed is reset to Neutral below.
            if (mode == ManagedMode.NeutralOnly)
            {
                user.ResultMode = SpinResultMode.Neutral;
            }
            else
            {
                // Users may be suspended in neutral state if the given up or down modes have been specified
                bool allowUp = (mode == ManagedMode.Default || mode == ManagedMode.NeutralUp);
                bool allowDown = (mode == ManagedMode.Default || mode == ManagedMode.NeutralDown);

                // Perform settings for supended state if applicable
                // User neutral spins will not increment band state counters while suspended
                if (user.GetResource("ManagedGraceDays").Count > 0)
                {
                    user.GetResource("SpinsSinceUpperBand").Count = 0;
                    user.GetResource("SpinsSinceLowerBand").Count = 0;
                    user.ResultMode = SpinResultMode.Neutral;
                }
                // User not suspended. Perform normal managed values
                else if (!ignoreBands)
                {
                    // Check upper band
                    if (user.GetResource("Credits").Count > user.Level.UpperBand)
                    {
                        user.GetResource("SpinsSinceUpperBand").Count = 0;
                        if (user.ResultMode == SpinResultMode.Up)
                        {
                            user.ResultMode = SpinResultMode.Neutral;
                        }
                        // The user has hit the upper outer band. Special downer results are forced
                        // to hamper balance growth.
                        if (user.GetResource("Credits").Count > user.Level.UpperBandOuter && allowDown)
                        {
                          user.ResultMode = SpinResultMode.Down;
                        }
                    }
                    else
                    {
                        user.GetResource("SpinsSinceUpperBand").Count++;
                    }

                    // Check lower band
                    if (user.GetResource("Credits").Count <= user.Level.LowerBand)
                    {
                        user.GetResource("SpinsSinceLowerBand").Count = 0;
                        if (user.ResultMode == SpinResultMode.Down)
                        {
                            user.ResultMode = SpinResultMode.Neutral;
                        }
                    }
                    else
                    {
                        user.GetResource("SpinsSinceLowerBand").Count++;
                    }

                    // If lower band condition, force a downer if it is still within spin threshold
                    if (user.GetResource("SpinsSinceLowerBand").Count > GameConfig.Instance.ManagedGameConfig.ManagedLowerBandThreshold && allowDown)
                    {
                        user.ResultMode = SpinResultMode.Down;
                    }
                    // Otherwise, check the upper band, if it is still within spins and in upper outer band
                    // then force an upper
                    else if (user.GetResource("SpinsSinceUpperBand").Count > GameConfig.Instance.ManagedGameConfig.ManagedUpperBandThreshold && allowUp)
                    {
                        user.ResultMode = SpinResultMode.Up;
                    }
                }

                if ((!allowDown && user.ResultMode == SpinResultMode.Down) || (!allowUp && user.ResultMode == SpinResultMode.Up))
                {
                    user.ResultMode = SpinResultMode.Neutral;
                }
            }
              
            //random double to search for result type
            #region GetWeightes
            float upSum = 0;
            float neutralSum = 0;
            float downSum = 0;

            // Only the column of the current mode is summed. A mode outside Up, Neutral and Down
            // leaves every total at 0.
            foreach (SpinResultWeights weights in this.Config.SpinResultWeights)
            {
                if (user.ResultMode == SpinResultMode.Down)
                {
                    downSum += weights.DownWeight;
                }
                else if (user.ResultMode == SpinResultMode.Neutral)
                {
                    neutralSum += weights.NeutralWeight;
                }
                else if (user.ResultMode == SpinResultMode.Up)
                {
                    upSum += weights.UpWeight;
                }
            }            
            #endregion
            float totalSum = 0;
            if (user.ResultMode == SpinResultMode.Down)
            {
                totalSum = downSum;
            }
            else if (user.ResultMode == SpinResultMode.Neutral)
            {
                totalSum = neutralSum;
            }
            else if (user.ResultMode == SpinResultMode.Up)
            {
                totalSum = upSum;
            }

            float randomNumber = (float)NextDouble(options) * totalSum;
            int newIdx = 0;
            float accum = 0;
            // Picks the first entry with non-zero weight whose weight exceeds the remaining roll.
            // With weights 0, 5, 5 and roll 7, the second entry leaves 2 and the third is chosen.
            // If nothing is chosen, index 0 is used.
            for (int i = 0; i < config.SpinResultWeights.Count; i++)
            {
                SpinResultWeights weights = config.SpinResultWeights[i];
                float weight = 0;
                if (user.ResultMode == SpinResultMode.Down)
                {
                    weight = weights.DownWeight;
                }
                else if (user.ResultMode == SpinResultMode.Neutral)
                {
                    weight = weights.NeutralWeight;
                }
                else if (user.ResultMode == SpinResultMode.Up)
                {
                    weight = weights.UpWeight;
                }
                if (weight != 0 && randomNumber < weight)
                {
                    newIdx = i;
                    break;
                }

                randomNumber -= weight;
            }
            
            ResultType managedResult = config.SpinResultWeights[newIdx].Type;
            //set up a "default" result to save time
            if (resultsCollection.Results[managedResult].Count == 0)
            {
                managedResult = ResultType.StandardWin;
            }
          
            // SpinsSinceAnyWin always grows by 1, while the other counters grow by the mode's
            // increment.
            double increment = this.Config.ManagedDownIncrement;

            if (user.ResultMode == SpinResultMode.Up)
            {
                increment = this.Config.ManagedUpIncrement;
            }
            else if (user.ResultMode == SpinResultMode.Down)
            {
                increment = this.Config.ManagedDownIncrement;
            }
            else
            {
                increment = this.Config.ManagedNeutralIncrement;
            }

            user.GetResource("SpinsSinceAnyWin").Count++;
            user.GetResource("SpinsSinceBigWin").Count += increment;
            if (hasBonus)
            {
                user.GetResource("SpinsSinceBonus").Count += increment;
            }
            
            user.GetResource("SpinsSinceFreeSpin").Count += increment;

            // Every type outside the listed loss types counts as a win and clears
            // SpinsSinceAnyWin. BigWin, Bonus on bonus machines and the free spin types also clear
            // their own counters.
            if (managedResult != ResultType.UtterLoss &&
                    managedResult != ResultType.LossWAnticipatedBonus &&
                    managedResult != ResultType.LossWAnticipatedFreespin &&
                    managedResult != ResultType.LossWDiamonds &&
                    managedResult != ResultType.UtterLossWithWilds)
            {
                user.GetResource("SpinsSinceAnyWin").Count = 0;
                if (IsBigWinType(managedResult))
                {
                    user.GetResource("SpinsSinceBigWin").Count = 0;
                }
                if (hasBonus && managedResult == ResultType.Bonus)
                {
                    user.GetResource("SpinsSinceBonus").Count = 0;
                }
                if (managedResult == ResultType.Freespin3 ||
                    managedResult == ResultType.Freespin4 ||
                    managedResult == ResultType.Freespin5)
                {
                    user.GetResource("SpinsSinceFreeSpin").Count = 0;
                }
            }

            return managedResult;
        }

        /// <summary>
        /// Moves each stop back by half its reel height, or not at all for height 1, and wraps the
        /// result into the strip. On a 20-symbol strip with height 4, stop 1 becomes -1 and then
        /// 19. The list must not be longer than the layout or the height list.
        /// </summary>
        protected List<int> OffsetToCenter(List<int> position) 
        {
            // Works on a copy, so the caller's list is left unchanged.
            position = new List<int>(position);
            for (int i = 0; i < position.Count; i++)
            {
                int reelLength = this.Config.Layout[i].Count;
                int offset = this.IndividualReelHeights[i] == 1 ? 0 : this.IndividualReelHeights[i] / 2;
                position[i] = (position[i] - offset) % reelLength;
                if (position[i] < 0)
                {
                    position[i] += reelLength;
                }
            }
            return position;
        }
	}
}
