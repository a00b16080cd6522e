/*
 * Runs one slot spin for a user. It picks a stop per reel (a weighted random draw, forced
 * positions, or a precomputed managed result) and reads the visible window. It then applies
 * sticky, locked-reel and super-symbol buffs and the configured features, and scores paylines,
 * scatters, anticipations and hypes in CalculateResultsForLayout. Spin then grants exp,
 * machine-level rewards, conditional grants, trades and achievement progress, and charges the bet
 * and ante; it can rerun itself through RetrySpin while retry counters in SpinOptions allow. The
 * SlotConfig, the machine's Random, the feature list and the optional result collection are set
 * once in the constructor and shared by every spin, while the user's BuffManager and resources
 * carry state from one spin to the next.
 */
using Engine.Config;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    public class SlotMachine : ISlotMachine
    {
        /// <summary>
        /// Builds the feature list in a fixed order: wild burst, mega symbol, random wild
        /// multiplier, breaking chains, machine progression, racing, locked reels. The order
        /// matters because Spin calls PreSpinUpdate front to back but PostSpinUpdate and
        /// PostResourceGrantedUpdate back to front. results may be null only for machines that
        /// never spin in managed mode, since Spin reads resultsCollection there.
        /// </summary>
        public SlotMachine(SlotConfig slotConfig, MachineResultCollection results = null, List<ISlotFeatureParams> featureParams = null)
        {
            config = slotConfig;
            // Each instance is seeded from the shared static RandSeed rather than a fixed value,
            // so separate machines draw different sequences.
            Rand = new Random(RandSeed.Next());
            resultsCollection = results;
            Features = new List<ISlotFeature>();

            // Both branches assign jackpotMachine, so a machine built by this constructor always
            // has one and the null checks in Spin do not fire for it.
            if (GameConfig.Instance.HasProgressiveConfigForMachine(slotConfig.Name))
            {
                ProgressiveJackpotConfig jackpotConfig = GameConfig.Instance.GetProgressiveConfigForMachine(slotConfig.Name);
                jackpotMachine = new ProgressiveJackpotMachine(jackpotConfig);
            }
            else
            { 
                jackpotMachine = new ProgressiveJackpotMachine();
            }

            if (slotConfig.WildBurstOptions != null)
            {
                Features.Add(new WildBurstSlotFeature(slotConfig));
            }

            if (slotConfig.MegaSymbolConfig != null)
            {
                Features.Add(new MegaSymbolFeature(slotConfig));
            }

            if (slotConfig.RandomWildMultiplierOptions != null)
            {
                // Only the first entry's IsWildSymbols flag decides which of the two multiplier
                // features is added; either feature receives the whole config.
                if (slotConfig.RandomWildMultiplierOptions[0].IsWildSymbols)
                {
                    Features.Add(new RandomWildSymbolMultiplierFeature(slotConfig));
                }
                else
                {
                    Features.Add(new RandomWildMultiplierFeature(slotConfig));
                }
            }

            if (featureParams != null)
            {
                // Only the first BreakingChainsSlotFeatureParams in the list is looked at; a
                // disabled entry, or a null starting layout, adds no feature.
                var breakingChainsParam = featureParams.FirstOrDefault(p => p is BreakingChainsSlotFeatureParams) as BreakingChainsSlotFeatureParams;
                if (breakingChainsParam != null && breakingChainsParam.IsEnabled)
                {
                    var startingLayout = BreakingChainsSlotFeature.GetStartingLayout(slotConfig, breakingChainsParam);

                    if (startingLayout != null)
                    {
                        Features.Add(new BreakingChainsSlotFeature(startingLayout.DeepCopy()));
                    }
                }
            }

            if(slotConfig.MachineProgressionConfigs != null)
            {
                Features.Add(new MachineProgressionFeature(slotConfig));
            }

            if(slotConfig.RacingConfigs != null)
            {
                Features.Add(new RacingFeature(slotConfig));
            }

            if (slotConfig.LockedReelsConfigs != null)
            {
                Features.Add(new LockedReelsFeature(slotConfig));
            }
        }

        /// <summary>
        /// Static and shared by every SlotMachine; it only supplies the seed for each instance's
        /// Rand.
        /// </summary>
        private static Random RandSeed = new Random();

        public SlotConfig Config
        {
            get { return config; }
        }

        /// <summary>
        /// Set only by the constructor; Spin uses it for the regular and the event progressive
        /// jackpot rolls.
        /// </summary>
        public ProgressiveJackpotMachine jackpotMachine { get; private set; }

        public string GetBetResourceName()
        {
            return Config.BetResource;
        }

        /// <summary>
        /// Compares the machine identifier, which is the bet resource name, with
        /// MACHINE_TYPE_BONUS; any other identifier returns true.
        /// </summary>
        public bool ShouldAutoSpinInTransition()
        {
            // for bonus machine we will use the transitionAutoSpin field to see whether or not a bonus transition should auto spin
            if (GetMachineIdentifier() == MachineConfig.MACHINE_TYPE_BONUS)
            {
                return config.TransitionAutoSpin;
            }

            //base games by default should auto spin in transition
            return true;
        }

        /// <summary>
        /// Ordered feature list. A feature added later gets PreSpinUpdate after the earlier ones,
        /// but it sees PostSpinUpdate and PostResourceGrantedUpdate before them because those loops
        /// run in reverse.
        /// </summary>
        protected List<ISlotFeature> Features { get; set; }

        /// <summary>
        /// Uses options.PRNG when one is supplied, otherwise the machine's Rand. Only the reel-stop
        /// draw and the managed threshold and weight rolls go through NextInt and NextDouble; other
        /// draws in this class use Rand directly, so a supplied PRNG does not control them.
        /// </summary>
        protected int NextInt(SpinOptions options)
        {
            if (options.PRNG != null)
                return options.PRNG.NextInt();
            else
                return Rand.Next();
        }

        protected double NextDouble(SpinOptions options)
        {
            if (options.PRNG != null)
                return options.PRNG.NextDouble();
            else
                return Rand.NextDouble();
        }

        /// <summary>
        /// Checks affordability before Spin charges. A free locked-reels respin passes whatever the
        /// balance. Otherwise scaling-bet machines need bet × BetMultiplier plus the ante, and
        /// fixed-bet machines need 1 plus the ante, matching the betCost of 1 that Spin charges
        /// them. Example: bet 100, multiplier 2 and ante 50 on a base machine need a balance of
        /// 250.
        /// </summary>
        public bool CanSpin(double bet, User user)
        {
            Resource r = user.GetResource(Config.BetResource);

            var lockedReelsFeature = Features.FirstOrDefault(feature => feature is LockedReelsFeature) as LockedReelsFeature;
            // The free pass applies only when the feature is active and has a last config; IsFree
            // then returns true before the balance is read.
            if (lockedReelsFeature != null && lockedReelsFeature.LockedReelsActive && lockedReelsFeature.LastLockedReelsConfig != null)
            {
                if (lockedReelsFeature.LastLockedReelsConfig.IsFree)
                    return true;
            }

            // Spin charges the bet times the user's bet multiplier, plus the ante outside
            // free-spin and bonus machines.
            double ante = Config.MachineCategory == MachineConfig.MACHINE_TYPE_FREE_SPIN || Config.MachineCategory == MachineConfig.MACHINE_TYPE_BONUS ? 0 : user.AnteAmount;
            if (config.ScalingBet && r.Count < bet * user.BetMultiplier + ante)
                return false;
            if (!config.ScalingBet && r.Count < 1 + ante)
                return false;
            return true;
        }

        /// <summary>
        /// Everything after the reel loop changes user state. RetrySpin undoes only the buffs
        /// listed in addedBuffs; other changes made before the retry checks, such as expired-buff
        /// removal and the feature updates, stay in place when the spin reruns.
        /// </summary>
        public virtual Spin Spin(double bet, User user, SpinOptions options)
        {
            // Local flag that makes this spin free: at the end it sets betCost to 0 and skips the
            // ante. It is set by a live melting sticky buff that awards free spins, by a
            // locked-reel buff with turns left under ReelRespin, and from the locked-reels
            // feature. It is separate from resultSpin.KeepGoing, which is what the returned Spin
            // reports.
            bool KeepGoing = false;
            // From here on, bet includes the user's multiplier. It is stored as BetAmount and used
            // for the win thresholds, exp and the scaling bet cost, and RetrySpin divides it back
            // out.
            bet *= user.BetMultiplier;

            //Pick the payouts for this spin.
            MachineSymbols visibleSymbols = new MachineSymbols();

            List<DisplayMechanic> preSpinDisplayMechanics = new List<DisplayMechanic>();

            //Process Buffs
            List<Buff> addedBuffs = new List<Buff>();

            //Remove expired buffs
            List<Buff> removedBuffs = new List<Buff>();
            // Buffs at zero turns are dropped before the reels spin. A buff decremented to 0 at
            // the end of the previous spin therefore still applied to that spin and is gone for
            // this one. The one-spin hidden, super-stack and super-symbol buffs are dropped
            // unconditionally, so each spin adds its own again.
            List<Buff> ValidBuffs = user.BuffManager.GetValidActiveBuffs(config.Name, config.BetResource);
            foreach (Buff buff in ValidBuffs)
            {
                if (buff is MeltingStickySymbolBuff)
                {
                    MeltingStickySymbolBuff sBuff = buff as MeltingStickySymbolBuff;
                    if (sBuff.TurnsRemaining <= 0)
                    {
                        removedBuffs.Add(sBuff);
                    }
                    else
                    {
                        // A live melting sticky buff that awards free spins makes this spin cost
                        // nothing.
                        if (sBuff.AwardFreeSpins)
                        {
                            KeepGoing = true;
                        }
                    }
                }
                else if (buff is LockedReelBuff)
                {
                    LockedReelBuff sBuff = buff as LockedReelBuff;
                    if (sBuff.TurnsRemaining <= 0)
                    {
                        removedBuffs.Add(buff);
                    }
                }
                else if (buff is SyncHiddenSymbolBuff
                    || buff is SuperStackSymbolBuff
                    || buff is SuperStackVisualBuff
                    || buff is SuperSymbolReplaceBuff
                    || buff is SuperSymbolVisualBuff)
                {
                    removedBuffs.Add(buff);
                }
            }

            // Removals are collected first and applied to ActiveBuffs after the scan, so the list
            // being scanned does not change mid-loop.
            foreach (Buff removedBuff in removedBuffs)
            {
                user.BuffManager.ActiveBuffs.Remove(removedBuff);
            }

            // Fetched before any progress is recorded, so the completion check near the end tests
            // the achievements that were active at the start of this spin.
            List<Engine.Config.Achievement> activeAchievements = GameConfig.Instance.GetActiveAchievements(user);
            List<int> stopPositions = new List<int>();
            List<int> shifts = new List<int>();
            WeightedResultString targetResult = null;

            List<int> targetReelPositions = null;
            // Managed mode draws a whole precomputed result of the category GetManagedResultType
            // picks, using Rand rather than the PRNG, and takes that result's reel positions as
            // the stops. Bet resources other than "Credits" skip the threshold counters in that
            // choice.
            if (options.ManagedMode)
            {
                bool notCreditsBet = Config.BetResource != "Credits";

                targetResult = resultsCollection.GetResult(GetManagedResultType(user, options, notCreditsBet), Rand);
                targetReelPositions = targetResult.GetReelPositions();
            }

            List<int> finalPositionsOverride = options.FinalPositionsOverride;
            if (finalPositionsOverride != null && finalPositionsOverride.Count > 0)
            {
                // Shift from centre-row positions to top-row stops before the reel loop reads
                // them. The options keep the centre-row positions, so a retry that reuses them
                // stops on the same rows.
                finalPositionsOverride = OffsetToCenter(finalPositionsOverride);
            }

            // Index into the override list; it advances once per reel, so a non-empty override
            // needs at least one entry per reel. An empty but non-null override leaves every stop
            // at 0 instead of falling back to the random pick.
            int currentForcedPositionIndex = 0;
            // One pass per reel: choose the stop index (the top visible row), work out a shift of
            // up to two rows, then read the visible rows into the window.
            foreach (WeightedReelLayout reels in config.Layout)
            {
                int index = 0;
                if (options.ManagedMode)
                {
                    // Managed results give one stop per reel in layout order, so stopPositions.Count
                    // is the index of the current reel.
                    index = targetReelPositions[stopPositions.Count];
                }
                else if (finalPositionsOverride != null)
                {
                    if (finalPositionsOverride.Count > 0)
                    {
                        index = finalPositionsOverride[currentForcedPositionIndex];
                        currentForcedPositionIndex++;
                    }
                }
                else
                {
                    // Weighted pick: sum each symbol's weight for the luck factor, draw a value
                    // below the total, and walk the strip until the running weight passes it.
                    // Example: weights 5, 3, 2 and a draw of 6 give 0+5 ≤ 6, then 5+3 > 6, so
                    // index 1. A total weight of 0 makes the modulo throw DivideByZeroException.
                    int totalWeight = 0;
                    foreach (WeightedSymbol weightedSymbol in reels)
                    {
                        totalWeight += weightedSymbol.GetWeight(options.LuckFactor);
                    }

                    int rand = NextInt(options) % totalWeight;

                    int weightSoFar = 0;
                    for (int i = 0; i < reels.Count; i++)
                    {
                        if (weightSoFar + reels[i].GetWeight(options.LuckFactor) > rand)
                            break;
                        index++;
                        weightSoFar += reels[i].GetWeight(options.LuckFactor);
                    }

                    // Reached only if the walk never breaks, which requires the draw not to be
                    // below totalWeight.
                    if (index >= reels.Count)
                        throw new Exception("Index issue!!!");

                    if (options.Verbose)
                        Console.WriteLine("Index: " + index + " " + totalWeight);
                }
                // stopPositions keeps the unshifted index. The shift below changes which rows show
                // but not this stored value; CalculateResultsForLayout can later overwrite it for
                // a locked reel.
                stopPositions.Add(index);
                // The shift moves the window so that a stacked symbol near an edge comes fully
                // into view. Rows are scanned top to bottom and each match assigns shift, so the
                // lowest matching row decides; a '+' match skips that row's '-' check through
                // continue.
                int shift = 0;
                for (int row = 0; row < config.VisibleSymbolsPerReel; row++)
                {
                    Symbol symbol = null;
                    int symbolIndex = (index + row) % reels.Count;
                    symbol = reels[symbolIndex].Symbol;
                    WeightedSymbol wSymbol = reels[symbolIndex];

                    if (symbol != null)
                    {
                        // Classic machines shift by at most one row: '+' or '+-' on the
                        // second-to-last row gives +1, and '-' or '+-' on row 1 gives -1. Example
                        // with 3 rows: both checks land on the middle row, and '+-' there yields
                        // +1 because the '+' test runs first and continues.
                        if (Config.MachineType == "Classic")
                        {
                            if (row == config.VisibleSymbolsPerReel - 2)
                            {
                                if (wSymbol.ShiftType == "+" || wSymbol.ShiftType == "+-")
                                {
                                    shift = 1;
                                    continue;
                                }
                            }

                            if (row == 1)
                            {
                                if (wSymbol.ShiftType == "-" || wSymbol.ShiftType == "+-")
                                {
                                    shift = -1;
                                }
                            }
                        }
                        else
                        {
                            // Other machines shift by up to two rows: '+' on the last row gives +2
                            // and on the second-to-last +1; '-' on row 0 gives -2 and on row 1 -1.
                            // Example: 3 rows on a 20-symbol strip with stop 18 and a '+' symbol
                            // on row 2 set shift 2, and the window then reads strip indices 0, 1
                            // and 2.
                            if (row >= config.VisibleSymbolsPerReel - 2)
                            {
                                if (wSymbol.ShiftType == "+" || wSymbol.ShiftType == "+-")
                                {
                                    if (row == config.VisibleSymbolsPerReel - 1)
                                    {
                                        shift = 2;
                                    }
                                    else if (row == config.VisibleSymbolsPerReel - 2)
                                    {
                                        shift = 1;
                                    }
                                    continue;
                                }
                            }


                            if (row <= 1)
                            {
                                if (wSymbol.ShiftType == "-" || wSymbol.ShiftType == "+-")
                                {
                                    if (row == 0)
                                    {
                                        shift = -2;
                                    }
                                    else if (row == 1)
                                    {
                                        shift = -1;
                                    }
                                }
                            }
                        }
                    }

                }
                shifts.Add(shift);

                ReelSymbols layout = new ReelSymbols();
                for (int row = 0; row < config.VisibleSymbolsPerReel; row++)
                {
                    Symbol symbol = null;                
                    // Adding reels.Count keeps the sum non-negative for a negative shift at a low
                    // index, because C#'s % keeps the sign of the left operand. Example: index 0,
                    // row 0, shift -2 on 20 symbols gives (0+0-2+20) % 20 = 18.
                    int symbolIndex = ((index + row + shift + reels.Count) % reels.Count);

                    symbol = reels[symbolIndex].Symbol;

                    if (symbol != null)
                    {
                        layout.Add(symbol);
                    }
                    else
                    {
                        // A null symbol in the shifted window throws after the stop was recorded
                        // and expired buffs were removed, but before sticky buffs are added or
                        // anything is charged.
                        throw new Exception("Symbol not found!");
                    }
                }
                visibleSymbols.Add(layout);
            }

            // Sticky patterns add buffs for cells of the visible window, and each branch's result
            // goes into addedBuffs so RetrySpin can remove it. Wilds and melting wilds are tried
            // on every cell whether or not the spin is managed.
            if (!string.IsNullOrEmpty(Config.StickyPattern) && config.StickyPattern == "Wilds")
            {
                for (int i = 0; i < visibleSymbols.Count; i++)
                {
                    for (int j = 0; j < visibleSymbols[i].Count; j++)
                    {
                        // addedBuffs gathers every cell's list. It is used later to undo
                        // buffs on a retry.
                        addedBuffs.AddRange(user.BuffManager.TryAddStickyWild(i, j, visibleSymbols[i][j], config.Name, config.BetResource));
                    }
                }
            }
            else if (!string.IsNullOrEmpty(Config.StickyPattern)
                && (config.StickyPattern == "MeltingWilds" || config.StickyPattern == "MeltingWildsSingleSymbol"))
            {
                // StickyClearPattern is read as "Spins:n"; any other shape or prefix keeps the
                // default of 3 turns. Example: "Spins:5" gives 5 turns. A non-numeric n makes
                // Convert.ToInt32 throw, and a null pattern throws on Split.
                string[] splitTurn = config.StickyClearPattern.Split(':');
                int stickyTurns = 3;
                if (splitTurn.Length == 2)
                {
                    if (splitTurn[0] == "Spins")
                    {
                        stickyTurns = Convert.ToInt32(splitTurn[1]);
                    }
                }
                for (int i = 0; i < visibleSymbols.Count; i++)
                {
                    for (int j = 0; j < visibleSymbols[i].Count; j++)
                    {
                        addedBuffs.AddRange(user.BuffManager.TryAddMeltingStickyWild(i, j,
                            visibleSymbols[i][j], stickyTurns, config.Name,
                            config.BetResource, visibleSymbols[i].Count,
                            false, config.StickyPattern == "MeltingWildsSingleSymbol"));
                    }
                }
            }
            else if (!options.ManagedMode || targetResult == null)
            {
                if (!string.IsNullOrEmpty(Config.StickyPattern) && config.StickyPattern == "SyncHidden")
                {
                    addedBuffs = user.BuffManager.TryAddSyncHidden(visibleSymbols,
                        config.Symbols, config.Name, config.BetResource);
                }
                else if (!string.IsNullOrEmpty(Config.StickyPattern) && config.StickyPattern == "SuperStack")
                {
                    // The super-stack symbol is drawn from the first MechanicWeights list with
                    // Rand. It goes to the client as a pre-spin display mechanic and is passed to
                    // TryAddSuperStacks.
                    SuperStackDisplayMechanic superStackDisplay = new SuperStackDisplayMechanic();
                    superStackDisplay.Symbol = WeightedReelLayoutEx.PickSymbolFromWeightedList(config.MechanicWeights[0], Rand);
                    preSpinDisplayMechanics.Add(superStackDisplay);

                    addedBuffs = user.BuffManager.TryAddSuperStacks(visibleSymbols, config.MechanicWeights,
                        config.Name, config.BetResource, superStackDisplay.Symbol);
                }

                if (config.SuperSymbols != null && config.SuperSymbols.Count > 0)
                {
                    // Shortest strip length over all reels, passed with reel 0's visible row count
                    // to the super-symbol buffs.
                    int shortestReelLength = config.Layout[0].Count;
                    foreach (var singleReelLayout in config.Layout)
                    {
                        if (singleReelLayout.Count < shortestReelLength)
                            shortestReelLength = singleReelLayout.Count;
                    }

                    // addedBuffs is replaced here, so when a SyncHidden or SuperStack pattern also
                    // ran, it holds only the super-symbol buffs afterwards.
                    addedBuffs = user.BuffManager.TryAddSuperSymbols(config.Symbols, config.SuperSymbols,
                    config.Name, config.BetResource, visibleSymbols[0].Count, shortestReelLength);
                }
            }
            else
            {
                if (config.StickyPattern == "SuperStack")
                {
                    addedBuffs = user.BuffManager.TryAddPredeterminedSuperStacks(targetResult, visibleSymbols, config.MechanicWeights,
                        config.Name, config.BetResource);
                }
                else if (!string.IsNullOrEmpty(Config.StickyPattern) && config.StickyPattern == "SyncHidden")
                {
                    addedBuffs = user.BuffManager.TryAddPredeterminedSyncHidden(targetResult, visibleSymbols,
                        config.Symbols, config.Name, config.BetResource);
                }

                if (config.SuperSymbols != null && config.SuperSymbols.Count > 0)
                {
                    int shortestReelLength = config.Layout[0].Count;
                    foreach (var singleReelLayout in config.Layout)
                    {
                        if (singleReelLayout.Count < shortestReelLength)
                            shortestReelLength = singleReelLayout.Count;
                    }

                    addedBuffs = user.BuffManager.TryAddPredeterminedSuperSymbols(targetResult, config.Symbols, config.SuperSymbols,
                    config.Name, config.BetResource, visibleSymbols[0].Count, shortestReelLength);
                }
            }

            // Features adjust the window before scoring, in list order. Sticky and locked-reel
            // buffs are not yet shown here, because CalculateResultsForLayout overlays those cells
            // itself.
            foreach (ISlotFeature feature in Features)
            {
                feature.PreSpinUpdate(visibleSymbols, user);
            }

            // When the mega symbol feature is present, super stacks are added again with the
            // symbol from the feature's display mechanic, and addedBuffs is replaced by that list.
            MegaSymbolFeature megaSymbolFeature = Features.Find(s => s is MegaSymbolFeature) as MegaSymbolFeature;
            if (megaSymbolFeature != null)
            {
                addedBuffs = user.BuffManager.TryAddSuperStacks(visibleSymbols, config.MechanicWeights,
                    config.Name, config.BetResource, megaSymbolFeature.SSDisplayMechanic.Symbol);
            }

            // stopPositions is passed as finalReelPositions, and locked reels overwrite their
            // entries in this same list. result.FinalPositions and the later ReelRespin landing
            // positions therefore show the locked positions.
            SpinResult result = CalculateResultsForLayout(visibleSymbols, user, stopPositions);

            // Appended after scoring because CalculateResultsForLayout creates a fresh SpinResult.
            foreach (DisplayMechanic displayMechanic in preSpinDisplayMechanics)
            {
                result.DisplayMechanics.Add(displayMechanic);
            }

            WinningProgressiveJackpot progressiveJackpotWin = null;
            // A regular jackpot roll and then an event jackpot roll; both can add a winning to the
            // same result.
            if (options.ProgressiveJackpotEnabled)
            {
                if (jackpotMachine == null)
                {
                    throw new Exception("ProgressiveJackpotEnabled in the spin options enabled but jackpotMachine is null");
                }
                else
                {
                    progressiveJackpotWin = jackpotMachine.CalculateJackpotWin(result, user, Rand);
                    if (progressiveJackpotWin != null)
                    {
                        result.Winnings.Add(progressiveJackpotWin);
                    }
                }
            }

            if (options.PJEventSpinOption != ProgressiveJackpotEventSpinOption.None)
            {
                if (jackpotMachine == null)
                {
                    throw new Exception("ProgressiveJackpotEnabled in the spin options enabled but jackpotMachine is null");
                }
                else
                {
                    progressiveJackpotWin = jackpotMachine.CalculateJackpotEventWin(options.PJEventSpinOption, user, Rand);
                    if (progressiveJackpotWin != null)
                    {
                        result.Winnings.Add(progressiveJackpotWin);
                    }
                }
            }
            
            // One shift per reel in layout order, the same order as FinalPositions.
            result.PositionShifts = shifts;

            Spin resultSpin = new Spin()
            {
                BetAmount = bet,
                Result = result,
                User = user,
                SpinOptions = options
            };

            // Post-spin updates run before the retry checks, so they also run for attempts that
            // are then thrown away and respun.
            for (int i = Features.Count - 1; i >= 0; i--)
            {
                ISlotFeature feature = Features[i];
                feature.PostSpinUpdate(result, user);
            }

            // Credit-win retry: while RetryCount is positive and the result has no Credits
            // winning, the count drops by one and RetrySpin reruns Spin with the same options
            // object. At a count of 30 the fsRetry resource is bumped once, for the first retry of
            // a chain that starts there.
            if (options.RetryCount > 0)
            {
                if (resultSpin.Result.Winnings.Find(w => w.Payout.RewardType == "Credits") == null)
                {
                    if (options.RetryCount == 30)
                    {
                        // if this is the start of a long retry chain track it in the user resources.
                        user.GetResource("fsRetry").Count += 1;
                    }
                    options.RetryCount--;
                    return RetrySpin(addedBuffs, bet, user, options);
                }
            }

            // RTP-up retry: reruns while there is no Credits, FreeSpin or Bonus winning. After
            // each decrement the remaining count is stored on the user under RTP_UP_COUNT_KEY, so
            // it outlives this call.
            if (options.RTPUpRetry > 0)
            {
                if (resultSpin.Result.Winnings.Find(w => w.Payout.RewardType == "Credits") == null &&
                    resultSpin.Result.Winnings.Find(w => w.Payout.RewardType == "FreeSpin") == null &&
                    resultSpin.Result.Winnings.Find(w => w.Payout.RewardType == "Bonus") == null)
                {
                    //if no credits and no freespin and no bonus, we retry
                    options.RTPUpRetry--;
                    user.SetResource(SpinOptions.RTP_UP_COUNT_KEY, options.RTPUpRetry);
                    return RetrySpin(addedBuffs, bet, user, options);
                }
            }

            // RTP-down retry is the opposite test and reruns while any of those three kinds is
            // present. Each rerun decrements one counter, so the total reruns are bounded by the
            // sum of RetryCount, RTPUpRetry and RTPDownRetry.
            if (options.RTPDownRetry > 0)
            {
                if (resultSpin.Result.Winnings.Find(w => w.Payout.RewardType == "Credits") != null ||
                    resultSpin.Result.Winnings.Find(w => w.Payout.RewardType == "FreeSpin") != null ||
                    resultSpin.Result.Winnings.Find(w => w.Payout.RewardType == "Bonus") != null)
                {
                    options.RTPDownRetry--;
                    return RetrySpin(addedBuffs, bet, user, options);
                }
            }

            // Respin pattern: each symbol of a line win, a scatter win or an independent scatter
            // win becomes a melting sticky buff. This branch acts only when StickyClearPattern
            // splits into more than two parts with "Spins" first. The second part is either
            // "SymbolDependent", which uses each symbol's RespinCount, or a fixed number of turns.
            if (!string.IsNullOrEmpty(Config.StickyPattern) && config.StickyPattern == "Respin")
            {
                string[] splitTurn = config.StickyClearPattern.Split(':');
                int stickyTurns = 3;
                if (splitTurn.Length > 2)
                {
                    if (splitTurn[0] == "Spins")
                    {
                        List<SymbolWithPosition> respinSymbols = new List<SymbolWithPosition>();
                        foreach (Winning w in resultSpin.Result.Winnings)
                        {
                            if (w is WinningLine)
                            {
                                WinningLine lineWin = w as WinningLine;
                                respinSymbols.AddRange(lineWin.Symbols);
                            }
                            else if (w is WinningScatter)
                            {                             
                                WinningScatter scatterWin = w as WinningScatter;
                                respinSymbols.AddRange(scatterWin.Symbols);
                            }
                            else if (w is WinningIndependantScatter)
                            {
                                WinningIndependantScatter indepScatterWin = w as WinningIndependantScatter;
                                SymbolWithPosition indepSymbolLanding = new SymbolWithPosition();
                                indepSymbolLanding.Symbol = indepScatterWin.Payout.Symbol;
                                // Independent scatters carry a single position instead of a symbol
                                // list, so one SymbolWithPosition is built from Pos with its
                                // coordinates cast to int.
                                indepSymbolLanding.x = (int)indepScatterWin.Pos.x;
                                indepSymbolLanding.y = (int)indepScatterWin.Pos.y; 
                                respinSymbols.Add(indepSymbolLanding);
                            }
                        }

                        foreach (SymbolWithPosition s in respinSymbols)
                        {
                            if (splitTurn[1] == "SymbolDependent")
                            {
                                stickyTurns = s.Symbol.RespinCount;
                            }
                            else
                            {
                                stickyTurns = Convert.ToInt32(splitTurn[1]);
                            }

                            if (stickyTurns > 0)
                            {
                                // Each call replaces addedBuffs. A non-empty return means this
                                // cell got a buff, and only then is a RespinData entry added for
                                // its reel with the symbol's curve.
                                addedBuffs = user.BuffManager.TryAddMeltingStickyWild(
                                    s.x, s.y, s.Symbol, stickyTurns, config.Name, config.BetResource, visibleSymbols[s.x].Count, true);

                                if (addedBuffs.Count > 0)
                                {
                                    result.RespinSymbolLanding.Add(new RespinData() { reel = s.x, curve = s.Symbol.RespinCurve });
                                }
                            }
                        }
                    }
                }
            }
            else if (!string.IsNullOrEmpty(Config.StickyPattern) && config.StickyPattern == "ReelRespin")
            {
                List<SymbolWithPosition> respinSymbols = new List<SymbolWithPosition>();
                foreach (Winning w in resultSpin.Result.Winnings)
                {
                    if (w is WinningLine)
                    {
                        WinningLine lineWin = w as WinningLine;
                        respinSymbols.AddRange(lineWin.Symbols);
                    }
                    else if (w is WinningScatter)
                    {
                        WinningScatter scatterWin = w as WinningScatter;
                        respinSymbols.AddRange(scatterWin.Symbols);
                    }
                }
                bool hitLastTurnNumber = false;
                foreach (Buff buff in user.BuffManager.ActiveBuffs)
                {
                    if (buff is LockedReelBuff)
                    {
                        LockedReelBuff lockedReel = buff as LockedReelBuff;
                        // A lock at 1 here drops to 0 in the per-spin decrement further down, so
                        // this spin is its last locked one.
                        if (lockedReel.TurnsRemaining == 1)
                        {
                            hitLastTurnNumber = true;
                        }
                        if (lockedReel.TurnsRemaining > 0)
                        {
                            // Any lock with turns left makes this spin free.
                            KeepGoing = true;
                        }
                    }
                }

                for (int i = 0; i < respinSymbols.Count; i++)
                {
                    SymbolWithPosition sp = respinSymbols[i];
                    if (sp.Symbol.RespinCount > 0)
                    {
                        int curReelIndex = sp.x;
                        LockedReelBuff[] lockedReelBuffs = user.BuffManager.GetLockedReels(Config.Name);
                        LockedReelBuff buff = lockedReelBuffs.FirstOrDefault(r => r.ReelIndex == curReelIndex);
                        if (buff == null)
                        {
                            // The landing position is the stop index from the reel loop, or the
                            // locked position CalculateResultsForLayout wrote into the same list;
                            // a negative value is wrapped by adding the strip length.
                            int landingPosition = stopPositions[curReelIndex];
                            if (landingPosition < 0)
                            {
                                landingPosition = landingPosition + Config.Layout[curReelIndex].Count;
                            }
                            user.BuffManager.ActiveBuffs.Add(new LockedReelBuff(curReelIndex, landingPosition, sp.Symbol.RespinCount));
                        }
                    }
                }

                if (hitLastTurnNumber)
                {
                    result.IsLockedReelsLastSpin = true;
                }
                else result.IsLockedReelsLastSpin = false;
            }
            else if (!string.IsNullOrEmpty(Config.StickyPattern) && config.StickyPattern == "MultiStickyRespin")
            {
                List<SymbolWithPosition> respinSymbols = new List<SymbolWithPosition>();
                List<SymbolWithPosition> lineSymbols = new List<SymbolWithPosition>();
                foreach (Winning w in resultSpin.Result.Winnings)
                {
                    if (w is WinningLine)
                    {
                        WinningLine lineWin = w as WinningLine;
                        respinSymbols.AddRange(lineWin.Symbols);
                    }
                    else if (w is WinningScatter)
                    {
                        WinningScatter scatterWin = w as WinningScatter;
                        respinSymbols.AddRange(scatterWin.Symbols);
                    }
                }

                // After this assignment both names refer to the same list, so middle-row additions
                // go into respinSymbols as well.
                lineSymbols = respinSymbols;

                List<Symbol> symbolsPossiblyWithLineTrigger = config.Symbols;
                int middleRow = config.VisibleSymbolsPerReel / 2;
                foreach(Symbol sym in symbolsPossiblyWithLineTrigger)
                {
                    if (sym.StickyRespinTrigger != null && sym.StickyRespinTrigger.ToLower() == "line")
                    {
                        for (int reel = 0; reel < visibleSymbols.Count; reel++)
                        {
                            if (visibleSymbols[reel][middleRow].Name == sym.Name)
                            {
                                SymbolWithPosition symWithPos = new SymbolWithPosition();
                                symWithPos.Symbol = visibleSymbols[reel][middleRow];
                                symWithPos.x = reel;
                                symWithPos.y = middleRow;

                                // A middle-row symbol already present at the same reel and row
                                // from a win is not added twice.
                                bool alreadyAdded = false;
                                foreach(SymbolWithPosition existingSym in lineSymbols)
                                {
                                    if (existingSym.x == symWithPos.x && existingSym.y == symWithPos.y)
                                    {
                                        alreadyAdded = true;
                                    }
                                }
                                if (!alreadyAdded)
                                {
                                    lineSymbols.Add(symWithPos);
                                }
                            }
                        }
                    }
                }

                LockedReelBuff buff = null;
                // Read before this spin adds any locks; the all-locked check later adds
                // newlyLockedReels to its length.
                LockedReelBuff[] lockedReelBuffs = user.BuffManager.GetLockedReels(Config.Name);
                int newlyLockedReels = 0;
                List<int> persistedLockedReels = new List<int>();
                // A trigger on a reel that is already locked counts as persisted and adds no buff;
                // a trigger on an unlocked reel adds a lock for RespinCount turns.
                for (int i = 0; i < lineSymbols.Count; i++)
                {
                    SymbolWithPosition sp = lineSymbols[i];
                    if (sp.Symbol.RespinCount > 0)
                    {
                        int curReelIndex = sp.x;
                        buff = lockedReelBuffs.FirstOrDefault(r => r.ReelIndex == curReelIndex);
                        if (buff == null)
                        {
                            newlyLockedReels++;
                            int landingPosition = stopPositions[curReelIndex];
                            if (landingPosition < 0)
                            {
                                landingPosition = landingPosition + Config.Layout[curReelIndex].Count;
                            }
                            user.BuffManager.ActiveBuffs.Add(new LockedReelBuff(curReelIndex, landingPosition, sp.Symbol.RespinCount));
                        }
                        else
                        {
                            persistedLockedReels.Add(curReelIndex);
                        }
                    }
                }

                //Subtract one turn from all existing locked reels regardless of whether they are fresh or not
                //So that the last turn must come off a triggering turn
                foreach (Buff b in user.BuffManager.ActiveBuffs)
                {
                    if (b is LockedReelBuff)
                    {
                        LockedReelBuff lockedReel = b as LockedReelBuff;
                        lockedReel.TurnsRemaining--;
                    }
                }

                //if any of the reels trigger and the maximum number of possible reels(all of them) isnt locked, extend the turn count.
                if (newlyLockedReels > 0 && persistedLockedReels.Count + newlyLockedReels < Config.ReelCount)
                {
                    //iterate existing locked reels that persisted to this turn and add to their TurnsRemaining
                    for (int i = 0; i < persistedLockedReels.Count; i++)
                    {
                        // Each persisted reel is set to TotalTurns - 1, the count a fresh lock has
                        // after the decrement above, so all locks restart together. Example: with
                        // TotalTurns 3, a persisted lock at 1 falls to 0 in the decrement and is
                        // then set back to 2.
                        foreach (Buff b in user.BuffManager.ActiveBuffs)
                        {
                            if (b is LockedReelBuff)
                            {
                                LockedReelBuff lockedReel = b as LockedReelBuff;
                                if (persistedLockedReels[i] == lockedReel.ReelIndex)
                                {
                                    //plus one to get it back to the turn before triggering, minus one because of the decrement above
                                    lockedReel.TurnsRemaining = lockedReel.TotalTurns - 1;
                                    lockedReel.IsForcedLocked = true;
                                }
                            }
                        }
                    }
                }

                //if all reels are locked, safety check in case the game destroys too many triggers, END THE LOCKED REELS.
                //End all the locked reels groups
                if ((lockedReelBuffs.Length + newlyLockedReels) >= Config.ReelCount)
                {
                    List<Buff> ValidBuffsAll = user.BuffManager.GetValidActiveBuffs(config.Name, config.BetResource);
                    foreach (Buff buffLock in ValidBuffsAll)
                    {
                        if (buffLock is LockedReelBuff)
                        {
                            LockedReelBuff lockedReel = buffLock as LockedReelBuff;

                            //if it is a fresh buff, set to 0, do not apply to all the buffs, will get cleaned up next turn
                            if (lockedReel.TurnsRemaining == lockedReel.TotalTurns - 1)
                            {
                                user.BuffManager.ActiveBuffs.Remove(buffLock);
                            }
                            else
                            {
                                lockedReel.TurnsRemaining = 0;
                                lockedReel.IsForcedLocked = true;
                            }
                        }
                    }
                }

                // This is the last spin only when some lock has reached 0 and none has turns left.
                // The general per-spin decrement below is skipped for this pattern because its
                // locks were already decremented above.
                bool hitLastTurnNumber = false;
                bool isOtherLocksActive = false;
                foreach (Buff b in user.BuffManager.ActiveBuffs)
                {
                    if (b is LockedReelBuff)
                    {
                        LockedReelBuff lockedReel = b as LockedReelBuff;
                        if (lockedReel.TurnsRemaining == 0)
                        {
                            hitLastTurnNumber = true;
                        }
                        if (lockedReel.TurnsRemaining > 0)
                        {
                            isOtherLocksActive = true;
                        }
                    }
                }

                if (hitLastTurnNumber && !isOtherLocksActive)
                {
                    result.IsLockedReelsLastSpin = true;
                }
                else result.IsLockedReelsLastSpin = false;
            }
            // Every other pattern ages melting sticky and locked-reel buffs by one turn here,
            // after scoring; buffs that reach 0 are removed at the start of the next spin.
            if (config.StickyPattern != "MultiStickyRespin")
            {
                //Remove Melting Wilds Based on Turns
                ValidBuffs = user.BuffManager.GetValidActiveBuffs(config.Name, config.BetResource);
                foreach (Buff buff in ValidBuffs)
                {
                    if (buff is MeltingStickySymbolBuff)
                    {
                        MeltingStickySymbolBuff sBuff = buff as MeltingStickySymbolBuff;
                        sBuff.TurnsRemaining--;
                    }
                    else if (buff is LockedReelBuff)
                    {
                        LockedReelBuff lockedReelBuff = buff as LockedReelBuff;
                        lockedReelBuff.TurnsRemaining--;
                    }
                }
            }


            // Values below 1 are raised to 1 and written back into the options object, so later
            // uses of the same options see the raised value.
            if (options.ExpMultiplier < 1)
            {
                options.ExpMultiplier = 1;
            }

            // Spin exp comes from the multiplied bet plus the user's ante amount, unless the
            // managed config turns exp off for spins.
            result.SpinExp = GameConfig.Instance.ManagedGameConfig.NoExpOnSpin ? 0 : user.GetExpRewardForSpin(bet + user.AnteAmount, options.ExpMultiplier);

            // AllWinnings turns the result into resources. This list feeds machine XP and the
            // conditional grants, has its Exp scaled by ExpMultiplier, and is granted to the user
            // only near the end of Spin.
            List<Resource> results = resultSpin.AllWinnings();
            // High-roller machines give no spin exp; instead they count spins and consecutive days
            // toward achievements.
            if (Config.HighRoller)
            {
                result.SpinExp = 0;

                TriggerAchievement(AchievementAction.Spin, "Times", AchievementProgress.Increment, 1, user);

                // Used to determine when to reset "days" achievement
                string highRollerLastDay = "HRLastDaySpin";
                // Days are counted from a fixed reference date, and HRLastDaySpin stores the day
                // number of the last spin. A gap of one day extends the streak, a larger gap
                // resets it first, and a gap of 0 leaves it alone. Example: stored 100 and today
                // 102 give a gap of 2, so Days resets to 0 and then increments.
                DateTime highRollerAchievementDateBegin = new DateTime(2000, 1, 1);
                int previousNumberOfDaysSpun = (int)user.GetResource(highRollerLastDay).Count;
                int currentNumberOfDaysSpun = (int)(DateTime.Now - highRollerAchievementDateBegin).TotalDays;
                int difference = currentNumberOfDaysSpun - previousNumberOfDaysSpun;
                
                if (difference >= 1)
                {
                    //Reset if breaking a streak
                    if (difference > 1)
                    {
                        TriggerAchievement(AchievementAction.Spin, "Days", AchievementProgress.Reset, 0, user);
                    }
                    user.Resources[highRollerLastDay] = new Resource()
                    {
                        Name = highRollerLastDay,
                        Count = currentNumberOfDaysSpun
                    };
                    TriggerAchievement(AchievementAction.Spin, "Days", AchievementProgress.Increment, 1, user);
                }

                user.Stats.HighRollerTotalSpins++;
                user.Stats.HighRollerTierSpins++;

                if (!user.Stats.HighRollerTierStartDate.HasValue)
                {
                    user.Stats.HighRollerTierStartDate = DateTime.UtcNow;
                }
            }
            user.UpdateResource(new Resource()
            {
                Name = "Exp",
                Count = result.SpinExp,
            });

            // Machine XP receives this spin's exp and then the Exp winnings in the list, before
            // their multiplier is applied. Each level crossed between the level before and the
            // level after adds that level's credit and wheel-spin rewards for the machine's
            // rarity.
            if (this.Config.GrantMachineXP)
            {
                string machineXPResource = GameConfig.GetMachineXPResourceKey(this.Config.Name);
                var currentLevel = GameConfig.Instance.GetMachineLevelForXP(user.GetResource(machineXPResource).Count, this.Config.MachineRarity);

                double spinExp = result.SpinExp;
                user.UpdateResource(new Resource()
                {
                    Name = machineXPResource,
                    Count = spinExp,
                });

                //Check to see if there were any existing exp rewards that didnt fit into above machine levels and therefore didn't unlock vfx but did unlock
                //rewards that didn't result in a vfx from above. These should be cleared as they will apply to the ExpBar that triggers a vfx.
                var existingExps = results.Where(r => r.Name == "Exp");
                double extraExpAmount = 0;
                foreach (var e in existingExps)
                {
                    extraExpAmount += e.Count;
                }
                user.UpdateResource(new Resource()
                {
                    Name = machineXPResource,
                    Count = extraExpAmount,
                });

                var updatedLevel = GameConfig.Instance.GetMachineLevelForXP(user.GetResource(machineXPResource).Count, this.Config.MachineRarity);

                double creditsReward = 0;
                double spinRewards = 0;
                // Rarity is 1-based, so rarity 2 reads index 1 of each reward array; the bounds
                // checks skip rewards for a rarity outside an array instead of throwing.
                int rarityIndex = this.Config.MachineRarity - 1;
                // Steps currentLevel to MachineLevels[currentLevel.Level] until it reaches the
                // updated level. When index L holds level L + 1, going from level 3 to 5 adds the
                // rewards of MachineLevels[3] and MachineLevels[4].
                while (currentLevel.Level < updatedLevel.Level)
                {
                    currentLevel = GameConfig.Instance.MachineLevels[currentLevel.Level];
                    if (rarityIndex >= 0 && rarityIndex < currentLevel.LevelUpCreditReward.Length)
                    {
                        creditsReward += currentLevel.LevelUpCreditReward[rarityIndex];
                    }
                    if (rarityIndex >= 0 && rarityIndex < currentLevel.LevelUpSpinReward.Length)
                    {
                        spinRewards += currentLevel.LevelUpSpinReward[rarityIndex];
                    }
                }

                if (creditsReward > 0 || spinRewards > 0)
                {
                    result.MachineLevelUp = new MachineLevelUp()
                    {
                        Level = updatedLevel,
                        GrantedWheelSpins = spinRewards,
                        GrantedCredits = creditsReward
                    };

                    // I'm not using 'UpdateResource' because we don't want the spin accumulating resource (OldSpinAmount) changed by this
                    if (creditsReward > 0)
                        user.Credits += creditsReward;

                    // We use SpinAmount because we don't want the Lobby Wheel to know the difference between earned spins and freespins
                    if (spinRewards > 0)
                        user.UpdateResource(new Resource() { Name = Engine.Machine.LobbyWheelMachine.SpinAmountKey, Count = spinRewards });
                }
            }

            // Exp winnings are multiplied here, after machine XP took their unmultiplied counts
            // and before user.UpdateResources grants them.
            foreach (Resource resource in results)
            {
                if (resource.Name == "Exp")
                {
                    resource.Count *= options.ExpMultiplier;
                }
            }

            // A conditional grant fires when the user's count of the source resource equals the
            // configured count exactly and this spin's winnings contain that resource. At this
            // point the balance does not yet include this spin's winnings. Scaling grants scale by
            // the user's bet amount, while the recorded winning shows the unscaled count.
            if (Config.ConditionalGrants != null)
            {
                foreach (var grant in Config.ConditionalGrants)
                {
                    if (user.GetResource(grant.SourceResource.Name).Count == grant.SourceResource.Count &&
                        results.Exists(r=>r.Name == grant.SourceResource.Name))
                    {
                        var resultResource = new Resource()
                        {
                            Name = grant.ResultResource.Name,
                            Count = grant.Scaling ?
                                Payout.CalculatedScaledPayout(grant.ResultResource.Count, user.BetAmount, user, 1, grant.ResultResource.Name == "Exp") : grant.ResultResource.Count
                        };

                        user.UpdateResource(resultResource);
                        result.Winnings.Add(new ConditionalGrantResult()
                        {
                            GrantSource = grant.SourceResource.Name,
                            Payout = new Payout
                            {
                                Type = Config.MachineCategory,
                                RewardType = resultResource.Name,
                                MachineCategory = Config.MachineCategory,
                                Amount = grant.ResultResource.Count
                            }
                        });
                    }
                }
            }

            // A trade whose source balance meets the requirement runs GenerateTradeList at once,
            // then records a negative TradeSource and a TradeResult winning. Balances are checked
            // before this spin's winnings are granted.
            if (Config.ResourceTrades != null)
            {
                foreach (ResourceTrade trade in Config.ResourceTrades)
                {
                    if (user.GetResource(trade.SourceResource.Name).Count >= trade.SourceResource.Count)
                    {
                        user.UpdateResources(trade.GenerateTradeList());
                        result.Winnings.Add(new TradeSource()
                        {
                            Payout = new Payout
                            {
                                Type = Config.MachineCategory,
                                RewardType = trade.SourceResource.Name,
                                MachineCategory = Config.MachineCategory,
                                Amount = -1 * trade.SourceResource.Count
                            }
                        });

                        result.Winnings.Add(new TradeResult()
                        {
                            Payout = new Payout
                            {
                                Type = Config.MachineCategory,
                                RewardType = trade.ResultResource.Name,
                                MachineCategory = Config.MachineCategory,
                                Amount = trade.ResultResource.Count
                            }
                        });
                    }
                }
            }

            // Sums Credits from the resource list, which was taken before conditional grants and
            // trades were appended, so those are not counted here.
            double creditWin = results.Sum((resource) => resource.Name == "Credits" ? resource.Count : 0);

            // Win achievements are skipped in simulation mode, but the spin and day counters above
            // still run there.
            if (Config.HighRoller && !options.SimulationMode)
            {
                foreach (Winning w in resultSpin.Result.Winnings)
                {
                    if (w is WinningLine)
                    {
                        TriggerAchievement(AchievementAction.Win, w.Payout.Symbol.Name, AchievementProgress.Increment, 1, user);

                        if (w.Payout.Count == 5)
                        {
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

                if (creditWin == 0)
                {
                    TriggerAchievement(AchievementAction.Spin, "Lose", AchievementProgress.Increment, 1, user);
                    TriggerAchievement(AchievementAction.Spin, "Win", AchievementProgress.Reset, 0, user);
                }
                else
                {
                    TriggerAchievement(AchievementAction.Spin, "Win", AchievementProgress.Increment, 1, user);
                    TriggerAchievement(AchievementAction.Spin, "Lose", AchievementProgress.Reset, 0, user);

                    // Thresholds are multiples of the multiplied bet and are checked from the
                    // highest down, so a spin counts toward one tier only. Example: bet 10 with
                    // thresholds 50, 25 and 10 and a win of 300 counts EpicWin alone.
                    if (creditWin >= Config.UltraWinThreshold * bet)
                    {
                        TriggerAchievement(AchievementAction.EpicWin, null, AchievementProgress.Increment, 1, user);
                    }
                    else if (creditWin >= Config.MegaWinThreshold * bet)
                    {
                        TriggerAchievement(AchievementAction.MegaWin, null, AchievementProgress.Increment, 1, user);
                    }
                    else if (creditWin >= Config.BigWinThreshold * bet)
                    {
                        TriggerAchievement(AchievementAction.BigWin, null, AchievementProgress.Increment, 1, user);
                    }
                }

                //Deal with achievement combo buffs
                AchievementCompleteBuff completeBuff = user.BuffManager.ActiveBuffs
                    .FirstOrDefault(b => b.GetType() == typeof(AchievementCompleteBuff)) as AchievementCompleteBuff;

                if (completeBuff != null)
                {
                    if (completeBuff.Achievement != null)
                    {
                        //Grant the achievement
                        string resourceKey = completeBuff.Achievement.GetResourceKey();
                        user.Resources[resourceKey] = new Resource()
                        {
                            Name = resourceKey,
                            Count = completeBuff.Achievement.Count
                        };

                        user.BuffManager.ActiveBuffs.Remove(completeBuff);
                    }
                }

                var currentAchievements = new List<Engine.Config.Achievement>();

                //Claim any achievements that dont have completed tags yet and that are reached
                foreach (Engine.Config.Achievement achievement in activeAchievements)
                {
                    if (!user.Resources.ContainsKey(achievement.GetCompletionKey())
                        && user.GetResource(achievement.GetResourceKey()).Count >= achievement.Count)
                    {
                        currentAchievements.Add(achievement);
                        achievement.Complete(user);
                    }
                }

                result.CompletedAchievements = currentAchievements;

                // Group bonus: for each group touched this spin, if no active achievements remain
                // in the group and the group key is unset, the key is set and the reward applied.
                // BonusBuff adds to DailyBonusCreditBuff, TimeAdjustment overwrites
                // DailyBonusTimeMod, and Credits adds to user.Credits directly; other types are
                // recorded but grant nothing.
                foreach (int groupId in currentAchievements.Select(a => a.Group).Distinct())
                {
                    string groupCompletionKey = Engine.Config.Achievement.GetGroupCompletionKey(groupId);

                    var groupAchievements = GameConfig.Instance.GetActiveAchievements(user, groupId).ToArray();
                    if (groupAchievements.Length == 0 && !user.Resources.ContainsKey(groupCompletionKey))
                    {
                        user.UpdateResource(new Resource()
                        {
                            Name = groupCompletionKey,
                            Count = 1,
                        });

                        // grant the group completion bonus
                        var groupReward = GameConfig.Instance.AchievementGroupRewards
                            .FirstOrDefault(r => r.Group == groupId);

                        if (groupReward != null)
                        {
                            switch (groupReward.Type)
                            {
                                case "BonusBuff":
                                    user.UpdateResource(new Resource()
                                    {
                                        Name = "DailyBonusCreditBuff",
                                        Count = groupReward.Amount
                                    });
                                    break;
                                case "TimeAdjustment":
                                    user.Resources["DailyBonusTimeMod"] = new Resource()
                                    {
                                        Name = "DailyBonusTimeMod",
                                        Count = groupReward.Amount
                                    };
                                    break;
                                case "Credits":
                                    user.Credits += groupReward.Amount;
                                    break;
                            }

                            (result.CompletedGroupAchievements ??= new List<Engine.Config.AchievementGroupReward>()).Add(groupReward);
                        }
                    }
                }
            }

            // The credits compared here do not yet include this spin's winnings or its cost.
            if (options.ManagedMode)
            {
                PostSpinManagedWeightCheck(user);
            }

            // The returned spin keeps going while any melting sticky or locked-reel buff for this
            // machine still has turns after this spin's decrement.
            List<Buff> validBuffsAfterSpin = user.BuffManager.GetValidActiveBuffs(config.Name, config.BetResource);
            foreach (Buff buff in validBuffsAfterSpin)
            {
                if (buff is MeltingStickySymbolBuff && (buff as MeltingStickySymbolBuff).TurnsRemaining > 0)
                {
                    resultSpin.KeepGoing = true;
                }
                else if (buff is LockedReelBuff && (buff as LockedReelBuff).TurnsRemaining > 0)
                {
                    resultSpin.KeepGoing = true;
                }
            }
            // Runs in reverse feature order, before the winnings list is actually granted on the
            // next statements.
            for (int i = Features.Count - 1; i >= 0; i--)
            {
                ISlotFeature feature = Features[i];
                feature.PostResourceGrantedUpdate(result, user);
            }

            // Conditional grants and trades already changed the user's resources directly and are
            // not in this list, so they are not granted twice.
            user.UpdateResources(results);
            user.DrainWinPoints(results);

            // With the locked-reels feature, KeepGoing becomes the last config's IsFree, but only
            // after the first respin and only when some lock has turns left or the feature reports
            // the spin end.
            var lockedReelsFeature = Features.FirstOrDefault(feature => feature is LockedReelsFeature) as LockedReelsFeature;
            if (lockedReelsFeature != null)
            {
                resultSpin.Result.LockedReelResult = lockedReelsFeature.LockedReelResult;

                if (!resultSpin.Result.LockedReelResult.OnFirstRespin)
                {
                    foreach (LockedReelBuff buff in lockedReelsFeature.GetLockedReelBuffs(user))
                    {
                        if (buff.TurnsRemaining > 0 || resultSpin.Result.LockedReelResult.OnSpinEnd)
                        {
                            KeepGoing = lockedReelsFeature.LastLockedReelsConfig.IsFree;
                            break;
                        }
                    }
                }

                // When both the feature's multiplier and its payout amount exceed 1, the gap
                // between MultiPlierPayoutAmount and the credit payouts already in the result is
                // added as one more Credits winning and granted as that gap times the bet.
                // Example: payout amount 20, existing credit payouts 5 and bet 10 add a winning of
                // 15 and grant 150.
                if (lockedReelsFeature.CurrentMultiplier > 1f && lockedReelsFeature.MultiPlierPayoutAmount > 1f)
                {
                    var creditWinnings = resultSpin.Result.Winnings.Where(win => win.Payout.RewardType == "Credits").ToList();
                    var currentCreditWin = creditWinnings.Sum(wins => wins.Payout.Amount);

                    var bigWin = lockedReelsFeature.MultiPlierPayoutAmount - currentCreditWin;
                    result.Winnings.Add(new Winning { Payout = new Payout { RewardType = "Credits", Amount = bigWin } });

                    Resource resourceGranted = new Resource();
                    resourceGranted.Name = "Credits";
                    resourceGranted.Count = (bigWin) * bet;
                    user.UpdateResource(resourceGranted);
                }

                // The returned spin keeps going while any of the feature's locked-reel buffs has
                // turns left.
                if (lockedReelsFeature.GetLockedReelBuffs(user).Any(b => b.TurnsRemaining > 0))
                {
                    resultSpin.KeepGoing = true;
                }
            }

            // Fixed-bet machines cost 1 of the bet resource and scaling ones cost the multiplied
            // bet. A KeepGoing or FreeSpin spin costs 0. Example: a scaling bet of 100 with
            // AnteBet 20 on a base machine costs 120.
            double betCost = 1;

            if (Config.ScalingBet)
            {
                betCost = bet;
            }

            if (KeepGoing || options.FreeSpin)
            {
                betCost = 0;
            }

            //Apply Ante
            //Ante should not be applied on free spin or bonus machines.
            double scaledAnteBet = 0;
            if (!(KeepGoing || options.FreeSpin
                || Config.MachineCategory == MachineConfig.MACHINE_TYPE_FREE_SPIN
                || Config.MachineCategory == MachineConfig.MACHINE_TYPE_BONUS))
            {
                scaledAnteBet = options.AnteBet;
            }

            double finalBetCost = betCost + scaledAnteBet;

            Resource resourceCost = new Resource();
            resourceCost.Name = Config.BetResource;
            resourceCost.Count = -1 * finalBetCost;

            //If you have any freespins, betting credits does not subtract your credits
            if (user.GetResource("mailFreespins").Count > 0 && Config.BetResource == "Credits")
            {
                resourceCost.Count = 0;
            }

            // The cost is charged after the winnings were granted, so a win from this spin is
            // already in the balance when the bet is taken.
            result.SpinCost = resourceCost;

            user.UpdateResource(resourceCost);

            // Basic features from the options run last, each with the multiplied bet and the
            // finished result.
            if (options.ActiveBasicFeatures != null)
            {
                foreach (var bonusFeature in options.ActiveBasicFeatures)
                {
                    result.BasicFeatureResults.Add(bonusFeature.Spin(bet, user, result));
                }
            }

            return resultSpin;
        }

        /// <summary>
        /// Removes this attempt's added buffs from the user before the rerun; buffs no longer in
        /// ActiveBuffs are skipped. Clear also empties the caller's list, which is the same object.
        /// </summary>
        protected virtual Spin RetrySpin(List<Buff> addedBuffs, double bet, User user, SpinOptions options)
        {
            if (addedBuffs != null)
            {
                foreach (Buff buff in addedBuffs)
                {
                    if (user.BuffManager.ActiveBuffs.Contains(buff))
                    {
                        user.BuffManager.ActiveBuffs.Remove(buff);
                    }
                }
                addedBuffs.Clear();
                addedBuffs = null;
            }

            // The bet was already multiplied by the user's bet multiplier, which Spin applies again.
            return Spin(bet / user.BetMultiplier, user, options);
        }

        /// <summary>
        /// Scores a finished window. Sticky and locked-reel buffs first overwrite cells, changing
        /// the caller's visibleSymbols and finalReelPositions in place. Each payline then takes its
        /// best line payout per payline set, and scatters, anticipations and hypes follow. Extra
        /// resource grants are rolled, the winnings sorted, and flush effects and multi-scatter
        /// jackpots checked.
        /// </summary>
        protected virtual SpinResult CalculateResultsForLayout(MachineSymbols visibleSymbols, User user, List<int> finalReelPositions)
        {
            SpinResult result = new SpinResult();

            List<int> animatedAnticipationReels = new List<int>();
            string hitSound = null;
            string matchSound = null;
            List<Hype> qualifiedHypes = new List<Hype>();
            // Starts at 999 and takes the smallest RequiredSymbolCountForVFX over the configured
            // anticipations, so 999 is reported when none is lower.
            int requiredSymbolCountForVFX = 999;
            // One slot per reel; reels that no anticipation point touches stay null.
            string[] perReelHitSounds = new string[this.Config.ReelCount];

            List<SuperSymbolAnticipationResult> superAnticipations = new List<SuperSymbolAnticipationResult>();

            List<Buff> ValidBuffs = user.BuffManager.GetValidActiveBuffs(config.Name, config.BetResource);
            foreach (Buff buff in ValidBuffs)
            {
                // A sticky buff replaces one cell with the symbol it returns for what landed
                // there.
                if (buff is StickySymbolBuff)
                {
                    StickySymbolBuff sBuff = buff as StickySymbolBuff;
                    visibleSymbols[sBuff.X][sBuff.Y] = sBuff.GetStickySymbol(visibleSymbols[sBuff.X][sBuff.Y], config);
                }
                else if (buff is LockedReelBuff)
                {
                    // A locked reel shows its locked strip position instead of the spun one, and
                    // that position replaces the reel's entry in finalReelPositions. Rows wrap, so
                    // position 19 on a 20-symbol strip shows 19, 0 and 1.
                    LockedReelBuff lockedReelBuff = buff as LockedReelBuff;
                    for (int row = 0; row < config.VisibleSymbolsPerReel; row++)
                    {
                        int reelIndex = lockedReelBuff.ReelIndex;

                        //mod the position by the reel length
                        int symbolIndex = ((lockedReelBuff.ReelPosition + row) % Config.Layout[reelIndex].Count);
                        finalReelPositions[reelIndex] = lockedReelBuff.ReelPosition;
                        visibleSymbols[reelIndex][row] = Config.Layout[reelIndex][symbolIndex].Symbol;
                    }
                }
            }

            List<PaylineSymbols> maskedLines = new List<PaylineSymbols>();
            foreach (Payline payline in config.Paylines)
            {
                maskedLines.Add(payline.GetMaskedLine(visibleSymbols));
            }

            List<Point2> anticipatedPoints = new List<Point2>();
            foreach (PaylineSymbols line in maskedLines)
            {
                PaylineSymbols paylineToUse = line;
                PaylineSymbols orderedLine = new PaylineSymbols();
                // Each distinct PaylineSet among the line payouts is scored separately, so one
                // payline can win once per set.
                List<string> setList = new List<string>();
                foreach (Payout p in config.Payouts)
                {
                    if (p is LinePayout && !setList.Contains(p.PaylineSet))
                    {
                        setList.Add(p.PaylineSet);
                    }
                }

                foreach (string setName in setList)
                {
                    List<LinePayout> payoutsToEvaluate = new List<LinePayout>();
                    foreach (Payout p in config.Payouts)
                    {
                        if (p is LinePayout)
                        {
                            LinePayout linePayout = p as LinePayout;
                            if (linePayout.LineMatches(line, config.DisableWildOnlyPayouts) && p.PaylineSet == setName)
                            {
                                payoutsToEvaluate.Add(linePayout);
                            }
                        }
                    }

                    if (payoutsToEvaluate.Count > 0)
                    {
                        LinePayout highestPayout = null;
                        double highestAmount = 0;

                        //if there is a progressive payout, prioritize it over non progressive payuts but de prioritize it over other progressive payout
                        bool encounteredProgressivePayout = false;
                        // Non-progressive payouts compete on their multiplied value and the
                        // largest wins, but only until a progressive payout appears. After that
                        // only progressive payouts compete, and the smallest Amount is kept.
                        // Example: regular payouts worth 40 and 60 followed by a progressive of
                        // 500 pick the progressive, even if another regular payout follows.
                        foreach (LinePayout payout in payoutsToEvaluate)
                        {
                            if (!payout.IsScalingProgressive && !encounteredProgressivePayout)
                            {
                                double calculatedPayout = payout.CalculatePayoutWithMultipliers(line, config);

                                if (highestPayout == null || highestAmount < calculatedPayout)
                                {
                                    highestPayout = payout;
                                    highestAmount = calculatedPayout;
                                }
                            }
                            //prefer the lower progressive over other progressive. dont calculate multipliers because they get cut out
                            else if (payout.IsScalingProgressive)
                            {
                                if (!encounteredProgressivePayout || highestAmount > payout.Amount)
                                {
                                    highestPayout = payout;
                                    highestAmount = payout.Amount;
                                    encounteredProgressivePayout = true;
                                }
                            }
                            
                        }

                        // The line multiplier from the config is multiplied by each buff that
                        // targets this machine and bet resource and is both a ResourceInflowBuff
                        // for the chosen reward type and a MultiplierBuff.
                        double multiplier = line.GetMultiplierTotal(Config);

                        //Check for resource inflow buffs.
                        foreach (Buff buff in user.BuffManager.ActiveBuffs)
                        {
                            if (buff.IsMachineSpecific() && buff.TargetMachine == config.Name)
                            {
                                if (buff.IsMachineTypeSpecific() && buff.TargetMachineType == config.BetResource)
                                {
                                    if (buff is ResourceInflowBuff && highestPayout.RewardType == (buff as ResourceInflowBuff).TargetResource)
                                    {
                                        if (buff is MultiplierBuff)
                                        {
                                            multiplier *= (buff as MultiplierBuff).ResourceMultiplier;
                                        }
                                    }
                                }
                            }
                        }

                        bool overruled = false;
                        // With PayoutType "Longest", an earlier winning line with the same symbol
                        // and set is removed when this line is at least as long and overrules it,
                        // and this line is dropped when the earlier one is longer and overrules
                        // it. Checking stops at the first earlier line that decides either way.
                        if (this.Config.PayoutType == "Longest")
                        {
                            WinningLine longestLineMatchWinning = null;
                            foreach (Winning w in result.Winnings)
                            {
                                if (w is WinningLine)
                                {
                                    WinningLine wLine = w as WinningLine;
                                    if (highestPayout.Symbol == wLine.Payout.Symbol
                                                        && highestPayout.PaylineSet == wLine.Payout.PaylineSet)
                                    {
                                        if (highestPayout.Count >= wLine.Payout.Count)
                                        {
                                            if (PaylineEx.Overrules(line, wLine.Symbols, highestPayout.Symbol))
                                            {
                                                longestLineMatchWinning = wLine;
                                                break;
                                            }
                                        }
                                        else if (highestPayout.Count < wLine.Payout.Count)
                                        {
                                            if (PaylineEx.Overrules(wLine.Symbols, line, highestPayout.Symbol))
                                            {
                                                overruled = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            if (longestLineMatchWinning != null)
                            {
                                result.Winnings.Remove(longestLineMatchWinning);
                            }
                        }

                        // For an UnorderedLinePayout the reported symbols are the line's cells
                        // whose symbol matches one of the payout's symbols, in line order; other
                        // payouts report the whole masked line.
                        if (highestPayout.LineMatches(line, config.DisableWildOnlyPayouts))
                        {
                            //unordered payout win, use ordered symbols.
                            if (highestPayout is UnorderedLinePayout)
                            {
                                List<Symbol> matchingSymbols = highestPayout.GetMatchingSymbols();
                                for (int j = 0; j < paylineToUse.Count; j++)
                                {
                                    for (int k = 0; k < matchingSymbols.Count; k++)
                                    {
                                        if (paylineToUse[j].Symbol.Name == matchingSymbols[k].Name)
                                        {
                                            orderedLine.Add(paylineToUse[j]);
                                            break;
                                        }
                                    }
                                }
                            }

                            if (orderedLine.Count > 0)
                            {
                                paylineToUse = orderedLine;
                            }

                        }

                        if (!overruled)
                        {
                            result.Winnings.Add(new WinningLine()
                            {
                                Payline = line.Payline,
                                Symbols = paylineToUse,
                                Payout = highestPayout,
                                Multiplier = multiplier
                            });
                        }
                    }
                }

                MachineMask paylineMask = config.Paylines[0].DisabledMask;//Disabled mask is the same on all of the config 
                
                    //Determination of which anticipation shape to tranceive, overrules the other winnings.
                    if (this.Config.Anticipation != null)
                    {
                        foreach (Anticipation anticipation in this.Config.Anticipation)
                        {
                            //anticipate if it is a kind of line anticipation.
                            if (anticipation is LineAnticipation)
                            {
                                if ((anticipation as LineAnticipation).IsAnticipated(line, out List<int> anticipatedReels, out List<Point2> points, paylineMask))
                                {
                                    //override hit sound that we will use for anticipations with the highest priority
                                    animatedAnticipationReels.AddRange(anticipatedReels);
                                    anticipatedPoints.AddRange(points);
                                    if (!string.IsNullOrEmpty(anticipation.HitSound))
                                    {
                                        hitSound = anticipation.HitSound;
                                    }

                                    if (!string.IsNullOrEmpty(anticipation.MatchSound))
                                    {
                                        matchSound = anticipation.MatchSound;
                                    }
                                }

                                string[] sounds = anticipation.GetHitSounds();
                                for (int i = 0; i < points.Count; i++)
                                {
                                    Point2 p = points[i];
                                    perReelHitSounds[(int)p.x] = sounds[i % sounds.Length];
                                }

                                anticipatedPoints.AddRange(points);
                            }
                            //anticipate if it is a kind of line anticipation.
                            else if (anticipation is SetLineAnticipation)
                            {
                                if ((anticipation as SetLineAnticipation).IsAnticipated(line, out List<int> anticipatedReels, out List<Point2> points, paylineMask))
                                {
                                    //override hit sound that we will use for anticipations with the highest priority
                                    animatedAnticipationReels.AddRange(anticipatedReels);
                                    anticipatedPoints.AddRange(points);
                                    if (!string.IsNullOrEmpty(anticipation.HitSound))
                                    {
                                        hitSound = anticipation.HitSound;
                                    }

                                    if (!string.IsNullOrEmpty(anticipation.MatchSound))
                                    {
                                        matchSound = anticipation.MatchSound;
                                    }
                                }

                                string[] sounds = anticipation.GetHitSounds();
                                for (int i = 0; i < points.Count; i++)
                                {
                                    Point2 p = points[i];
                                    perReelHitSounds[(int)p.x] = sounds[i % sounds.Length];
                                }

                                anticipatedPoints.AddRange(points);
                            }
                            //anticipate if it is a kind of line anticipation.
                            else if (anticipation is OrderedLineAnticipation)
                            {
                                if ((anticipation as OrderedLineAnticipation).IsAnticipated(line, out List<int> anticipatedReels, out List<Point2> points, paylineMask))
                                {
                                    //override hit sound that we will use for anticipations with the highest priority
                                    animatedAnticipationReels.AddRange(anticipatedReels);
                                    anticipatedPoints.AddRange(points);
                                    if (!string.IsNullOrEmpty(anticipation.HitSound))
                                    {
                                        hitSound = anticipation.HitSound;
                                    }

                                    if (!string.IsNullOrEmpty(anticipation.MatchSound))
                                    {
                                        matchSound = anticipation.MatchSound;
                                    }
                                }

                                string[] sounds = anticipation.GetHitSounds();
                                for (int i = 0; i < points.Count; i++)
                                {
                                    Point2 p = points[i];
                                    perReelHitSounds[(int)p.x] = sounds[i % sounds.Length];
                                }

                                anticipatedPoints.AddRange(points);
                            }

                            // Applied for every configured anticipation, met or not.
                            if (anticipation.RequiredSymbolCountForVFX < requiredSymbolCountForVFX)
                            {
                                requiredSymbolCountForVFX = anticipation.RequiredSymbolCountForVFX;
                            }

                        }

                        // Line hypes sit inside the anticipation block, so they are checked only
                        // when Anticipation is configured. A hype index that qualified on an
                        // earlier line is skipped. ReelHypes and ID are written onto the Hype
                        // objects held by the shared config, so those values stay on them between
                        // spins.
                        if (this.Config.Hype != null)
                        {
                            for (int hypeIndex = 0; hypeIndex < this.Config.Hype.Count; hypeIndex++)
                            {
                                bool valid = false;
                                Hype hype = this.Config.Hype[hypeIndex];

                                Hype existingHype = qualifiedHypes.FirstOrDefault(h => h.ID == hypeIndex);

                                //dont check if it already exists in the qualified hypes
                                if (existingHype == null)
                                {
                                    if (hype is LineHype)
                                    {
                                        LineHype lineHype = hype as LineHype;
                                        valid = lineHype.IsHyped(line, this.Config, out List<bool> hypedReels);
                                        if (valid)
                                        {
                                            hype.ReelHypes = hypedReels;
                                            hype.ID = hypeIndex;
                                        }
                                    }
                                    else if (hype is SetLineHype)
                                    {
                                        SetLineHype lineHype = hype as SetLineHype;
                                        valid = lineHype.IsHyped(line, this.Config, out List<bool> hypedReels);
                                        if (valid)
                                        {
                                            hype.ReelHypes = hypedReels;
                                            hype.ID = hypeIndex;
                                        }
                                    }
                                    else if (hype is OrderedLineHype)
                                    {
                                        OrderedLineHype lineHype = hype as OrderedLineHype;
                                        valid = lineHype.IsHyped(line, this.Config, out List<bool> hypedReels);
                                        if (valid)
                                        {
                                            hype.ReelHypes = hypedReels;
                                            hype.ID = hypeIndex;
                                        }
                                    }

                                    if (valid)
                                    {
                                        qualifiedHypes.Add(hype);
                                        if (!string.IsNullOrEmpty(hype.HitSound))
                                        {
                                            hitSound = hype.HitSound;
                                        }
                                    }
                                }
                            }
                        }
                    }
            }                                      
            
            //Scatter Wins
            Dictionary<string, ScatterPayout> scatterWins = new Dictionary<string, ScatterPayout>();

            // A credit scatter, other than a concurrent one, that overlaps winning lines pays only
            // if its Amount beats the lines' combined value; in that case the lines are removed,
            // otherwise the scatter is dropped. Example: overlapping lines worth 30 against a
            // scatter of 25 keep the lines.
            foreach (Payout p in config.Payouts)
            {
                if (p is ScatterPayout)
                {
                    ScatterPayout scatterPayout = p as ScatterPayout;
                    List<SymbolWithPosition> scatterMatch = scatterPayout.GetScatterMatches(visibleSymbols, this.Config.Paylines[0]);
                    if (scatterMatch != null)
                    {
                        bool shouldCountScatter = true;

                        //if its direct credit scatter and overlaps with a winning line, then only pay out the higher of the two.
                        //no effect if concurrent
                        if (scatterPayout.IsCredits && !(p is ConcurrentScatterPayout))
                        {
                            List<WinningLine> lineWinnings = GetWinningsIntersectingScatter(result.Winnings, scatterPayout, scatterMatch);
                            if(lineWinnings != null)
                            {
                                double creditSum = 0;
                                foreach (WinningLine line in lineWinnings)
                                {
                                    creditSum += (line.Payout as LinePayout).CalculatePayoutWithMultipliers(new PaylineSymbols(line.Symbols), config);
                                }

                                if(creditSum >= scatterPayout.Amount)
                                {
                                    shouldCountScatter = false;
                                }
                                else
                                {
                                    foreach(WinningLine line in lineWinnings)
                                    {
                                        result.Winnings.Remove(line);
                                    }
                                }
                            }
                        }
                        
                        //Only the highest payout per symbol/rewardType/multiplier is evaluated
                        if (shouldCountScatter)
                        {
                            // The key joins PaylineSet and RewardType, so for each key only the
                            // scatter with the largest Amount is kept; on a tie the first one
                            // stays.
                            string key = scatterPayout.PaylineSet + scatterPayout.RewardType;
                            if (scatterWins.ContainsKey(key))
                            {
                                ScatterPayout currentScatter = scatterWins[key];

                                if(currentScatter.Amount < scatterPayout.Amount)
                                {
                                    scatterWins[key] = scatterPayout;
                                }
                            }
                            else
                            {
                                scatterWins[key] = scatterPayout;
                            }
                        }
                    }
                }
                else if (p is IndependantScatterPayout)
                {
                    // Independent scatters pay once per matching cell, scanning reel by reel from
                    // the top row down. An Exp payout with any DoubleExpBuff active adds a second
                    // identical winning flagged DoubleExpAdded.
                    IndependantScatterPayout scatterPayout = p as IndependantScatterPayout;
                    int reelIndex = 0;
                    foreach (ReelSymbols layout in visibleSymbols)
                    {
                        int row = 0;
                        foreach (Symbol symbol in layout)
                        {
                            if (scatterPayout.ScatterMatch(symbol))
                            {
                                result.Winnings.Add(new WinningIndependantScatter() { Payout = p, Pos = new Point2(reelIndex, row), DoubleExpAdded = false });
                                if (p.RewardType == "Exp")
                                {
                                    if (user.BuffManager.ActiveBuffs.Find(b => b is DoubleExpBuff) != null)
                                    {
                                        result.Winnings.Add(new WinningIndependantScatter() { Payout = p, Pos = new Point2(reelIndex, row), DoubleExpAdded = true });
                                    }
                                }
                            }

                            row++;
                        }

                        reelIndex++;
                    }
                }
            }

            // Kept scatters are matched again to build their symbol and point lists; a
            // DynamicScatterPayout also carries its DynamicMultiplier.
            foreach (var kvp in scatterWins)
            {
                var scatterMatch = kvp.Value.GetScatterMatches(visibleSymbols, this.Config.Paylines[0]);

                List<Point2> matches = scatterMatch.Select(s => new Point2(s.x, s.y)).ToList();

                if(kvp.Value is DynamicScatterPayout)
                {
                    DynamicScatterPayout dynamicPayout = kvp.Value as DynamicScatterPayout;
                    result.Winnings.Add(new WinningDynamicScatter { Payout = kvp.Value, Symbols = scatterMatch, Matches = matches, DynamicMultiplier = dynamicPayout.DynamicMultiplier });
                }
                else
                {
                    result.Winnings.Add(new WinningScatter { Payout = kvp.Value, Symbols = scatterMatch, Matches = matches });
                }
            }

            //Determination of which anticipation shape to tranceive, overrules the other winnings.
            if (this.Config.Anticipation != null)
            {
                // Scatter and super-symbol anticipations run once on the whole window, after line
                // scoring. Unlike line anticipations, a met one sets hitSound even when its
                // HitSound is null or empty.
                foreach (Anticipation anticipation in this.Config.Anticipation)
                {
                    //anticipate if it is a kind of scatter anticipation.
                    if (anticipation is ScatterAnticipation)
                    {
                        if ((anticipation as ScatterAnticipation).IsAnticipated(visibleSymbols, config, out List<int> anticipatedReels, out List<Point2> points))
                        {
                            //override hit sound that we will use for anticipations with the highest priority
                            animatedAnticipationReels.AddRange(anticipatedReels);
                            hitSound = anticipation.HitSound;
                            if (!string.IsNullOrEmpty(anticipation.MatchSound))
                            {
                                matchSound = anticipation.MatchSound;
                            }
                        }

                        string[] sounds = anticipation.GetHitSounds();
                        for (int i = 0; i < points.Count; i++)
                        {
                            Point2 p = points[i];
                            perReelHitSounds[(int)p.x] = sounds[i % sounds.Length];
                        }

                        anticipatedPoints.AddRange(points);
                    }
                    else if(anticipation is SuperSymbolAnticipation)
                    {
                        // Reads the buffs fetched at the top of this method and reports the
                        // anticipation's first symbol with the reel and size it found.
                        if ((anticipation as SuperSymbolAnticipation).IsAnticipated(visibleSymbols, ValidBuffs,
                            out int reelIndex, out int size))
                        {
                            superAnticipations.Add(new SuperSymbolAnticipationResult()
                            {
                                Symbol = anticipation.Symbols[0],
                                ReelIndex = reelIndex,
                                Size = size
                            });

                            hitSound = anticipation.HitSound;
                            if (!string.IsNullOrEmpty(anticipation.MatchSound))
                            {
                                matchSound = anticipation.MatchSound;
                            }
                        }
                    }

                    if (anticipation.RequiredSymbolCountForVFX < requiredSymbolCountForVFX)
                    {
                        requiredSymbolCountForVFX = anticipation.RequiredSymbolCountForVFX;
                    }

                }


                // Reels are de-duplicated in first-seen order, and points use Distinct with Point2
                // as the comparer.
                List<int> finalReels = new List<int>();
                foreach (int i in animatedAnticipationReels)
                {
                    if (!finalReels.Contains(i))
                    {
                        finalReels.Add(i);
                    }
                }

                anticipatedPoints = anticipatedPoints.Distinct(new Point2()).ToList();

                result.AnticipationResults = new AnticipationResults()
                {
                    Reels = finalReels,
                    Symbols = anticipatedPoints,
                    SuperSymbols = superAnticipations,
                    HitSound = hitSound,
                    MatchSound = matchSound,
                    PerReelHitSounds = perReelHitSounds.ToList(),
                    RequiredSymbolCountForVFX = requiredSymbolCountForVFX
                };
            }
            else
            {
                result.AnticipationResults = null;
            }

            //Resource grant stuff
            if (this.Config.ChanceOfResourceGrant != null)
            {
                // One weighted roll picks how many grants to make. Each grant then rolls an item
                // from the loot table and adds two winnings: the grant itself and a companion
                // whose reward type has "Granted" appended. Example: a count of 2 adds four
                // winnings.
                WeightedResource grantCount = ResourceEx.PickRandom(config.ChanceOfResourceGrant, Rand);

                for (int i = 0; i < grantCount.Count; i++)
                {
                    WeightedResource resource = ResourceEx.PickRandom(config.ResourceGrantLootTable, Rand);

                    result.Winnings.Add(new ResourceGrant
                    {
                        Payout = new ResourceGrantPayout
                        {
                            Amount = resource.Count,
                            MachineCategory = this.Config.MachineCategory,
                            RewardType = resource.Name
                        }
                    });

                    result.Winnings.Add(new Winning
                    {
                        Payout = new ResourceGrantPayout
                        {
                            Amount = resource.Count,
                            MachineCategory = this.Config.MachineCategory,
                            RewardType = resource.Name + "Granted"
                        }
                    });
                }
            }

            //Move credits to the front of the list
            //Can be used/overriden by the UI system later to simplify tallying the win amounts.
            result.Winnings.Sort(delegate (Winning a, Winning b)
            {
                // Winnings of the same reward type are ordered by descending amount, and Credits
                // winnings come before other types.
                if (a.Payout.RewardType == b.Payout.RewardType)
                {
                    return -a.Payout.Amount.CompareTo(b.Payout.Amount);
                }
                if (a.Payout.RewardType == "Credits")
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            });

            result.FinalPositions = finalReelPositions;
            result.MachineSymbols = visibleSymbols;

            // Scatter hypes are checked once on the full window, skipping hype indexes that
            // already qualified on a line.
            if (this.Config.Hype != null)
            {
                for (int hypeIndex = 0; hypeIndex < this.Config.Hype.Count; hypeIndex++)
                {
                    Hype hype = this.Config.Hype[hypeIndex];

                    Hype existingHype = qualifiedHypes.FirstOrDefault(h => h.ID == hypeIndex);

                    //dont check if it already exists in the qualified hypes
                    if (existingHype == null)
                    {
                        if (hype is ScatterHype)
                        {
                            ScatterHype scatterHype = hype as ScatterHype;
                            if (scatterHype.IsHyped(visibleSymbols, this.Config, out List<bool> hypedReels))
                            {
                                hype.ReelHypes = hypedReels;
                                hype.ID = hypeIndex;

                                qualifiedHypes.Add(hype);
                                if (!string.IsNullOrEmpty(hype.HitSound))
                                {
                                    hitSound = hype.HitSound;
                                }
                            }
                        }
                    }
                }
            }
            // One hype is picked from the qualified ones; CalculateHypeToPlay can return none, and
            // HypeResults then stays unset.
            if (qualifiedHypes.Count > 0)
            {
                Hype toPlay = CalculateHypeToPlay(qualifiedHypes, result.Winnings);
                if (toPlay != null)
                {
                    HypeResults hypeResults = new HypeResults()
                    {
                        Symbols = toPlay.Symbols,
                        HypeSeconds = toPlay.HypeSeconds,
                        HitSound = hitSound,
                        HypeType = toPlay.HypeType,
                        ReelHypes = toPlay.ReelHypes,
                    };
                    result.HypeResults = hypeResults;
                }
            }

            if (this.Config.FlushVFXConfigs != null)
            {
                // Every flush config that matches the window adds its spawn data, so several can
                // be reported.
                foreach (FlushVFXConfig flush in this.Config.FlushVFXConfigs)
                {
                    if (flush.CalculateFlush(visibleSymbols, this.Config.VisibleSymbolsPerReel, this.Config.Paylines[0]))
                    {
                        FlushVFXResult flushResult = new FlushVFXResult()
                        {
                            FlushSpawnData = flush.FlushSpawnData
                        };
                        result.FlushVFXResults.Add(flushResult);
                    }
                }
            }

            //multi scatters
            if (this.Config.MultiScatterJackpotConfigs != null)
            {
                // Only the first multi-scatter config naming this machine is evaluated, with a new
                // jackpot machine built each time. The local jackpotMachine hides the property of
                // the same name within this block. A winning is added only when both the trigger
                // check and the win calculation return one.
                foreach (MultiScatterJackpotConfig multiScatterConfig in this.Config.MultiScatterJackpotConfigs)
                {
                    if (multiScatterConfig.MachineName == this.Config.Name)
                    {
                        MultiScatterJackpotMachine jackpotMachine = new MultiScatterJackpotMachine(multiScatterConfig);
                        result.MultiScatterJackpotResult = jackpotMachine.CalculateIfWinAMultiScatterJackpot(user, result, this.Config);
                        if (result.MultiScatterJackpotResult != null)
                        {
                            var multiScatterWinning = jackpotMachine.CalculateJackpotWin(user, result);
                            if (multiScatterWinning != null)
                            {
                                result.Winnings.Add(multiScatterWinning);
                            }
                        }
                        break; //only one can be active so dont consider the others
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Weighted pick of one qualified hype, then a chance roll: HypeChanceOnWin if some winning
        /// covers all the hype's symbols with a matching LineType and Count, otherwise
        /// HypeChanceOnLoss. Example: weights 1 and 3 with a draw of 2.5 leave 1.5 after
        /// subtracting 1, which is below 3, so the second hype is chosen. It uses its own Random,
        /// not Rand or a supplied PRNG.
        /// </summary>
        private Hype CalculateHypeToPlay(List<Hype> qualifiedHypes, List<Winning> winnings)
        {
            Random random = new Random();

            double totalWeight = 0;
            foreach (Hype hype in qualifiedHypes)
            {
                totalWeight += hype.Weight;
            }
            double resultValue = random.NextDouble() * totalWeight;
            int index = 0;
            for (int i = 0; i < qualifiedHypes.Count; i++)
            {
                if (resultValue < qualifiedHypes[i].Weight)
                {
                    index = i;
                    break;
                }
                resultValue -= qualifiedHypes[i].Weight;
            }
            Hype qualifiedHype = qualifiedHypes[index];
            

            bool hitSpecificLineWin = false;
            //this will not work for hyping winning a progressive, but it shoudlnt have to once it gets locked and awarded
            foreach (Winning winning in winnings)
            {
                // A winning matches only if its payout's matching symbols contain every symbol of
                // the hype.
                bool hypedSymbolsMatch = true;
                foreach (Symbol sym in qualifiedHype.Symbols)
                {
                    List<Symbol> matchedSymbols = winning.Payout.GetMatchingSymbols();
                    if (!matchedSymbols.Contains(sym))
                    {
                        hypedSymbolsMatch = false;
                        break;
                    }
                }

                if (hypedSymbolsMatch)
                {
                    if (qualifiedHype.LineType == winning.Payout.Type)
                    {
                        if (qualifiedHype.Count == winning.Payout.Count)
                        {
                            hitSpecificLineWin = true;
                            break;
                        }
                    }
                }
            }

            double dice = 0;
            if (hitSpecificLineWin)
            {
                dice = random.NextDouble();
                //normal win logic
                if (dice < qualifiedHype.HypeChanceOnWin)
                {
                    return qualifiedHype;
                }
            }
            else
            {
                dice = random.NextDouble();
                if (dice < qualifiedHype.HypeChanceOnLoss)
                {
                    return qualifiedHype;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the winning lines whose payline mask covers at least one scatter cell, each line
        /// once, or null rather than an empty list when none do; the caller checks for null.
        /// </summary>
        private List<WinningLine> GetWinningsIntersectingScatter(List<Winning> winnings, ScatterPayout scatter, List<SymbolWithPosition> scatterMatch)
        {
            List<WinningLine> outList = null;

            foreach(Winning w in winnings)
            {
                if(!(w is WinningLine))
                {
                    continue;
                }
                else
                {
                    WinningLine line = w as WinningLine;

                    foreach(SymbolWithPosition scatterSym in scatterMatch)
                    {
                        if(line.Payline.Mask[scatterSym.x][scatterSym.y])
                        {
                            if (outList == null)
                                outList = new List<WinningLine>();
                            
                            outList.Add(line);
                            break;
                        }
                    }
                }
            }

            return outList;
        }

        /// <summary>
        /// Updates progress for the first active achievement whose Action string equals the enum
        /// name and whose Target equals the given target; an empty or null Target matches only a
        /// null target. Increment adds the amount through UpdateResource, Reset overwrites the
        /// resource with it, and nothing happens when no achievement matches.
        /// </summary>
        public void TriggerAchievement(AchievementAction action, string target, AchievementProgress progress, double amount, User user)
        {
            List<Engine.Config.Achievement> achievements = GameConfig.Instance.GetActiveAchievements(user);
            string key;
            string customTarget = null;
            foreach (Engine.Config.Achievement achievement in achievements)
            {
                if (string.IsNullOrEmpty(achievement.Target))
                    customTarget = null;
                else customTarget = achievement.Target;

                // The key comes from the requested action and target, so the tiers of one goal
                // share one progress resource: the first match updates it, once per event.
                key = Engine.Config.Achievement.GetResourceKey(action, target);

                if (achievement.Action == action.ToString() && target == customTarget)
                {
                    if (progress == AchievementProgress.Increment)
                    {
                        user.UpdateResource(new Resource()
                        {
                            Name = key,
                            Count = amount,
                        });
                    }
                    else if (progress == AchievementProgress.Reset)
                    {
                        user.Resources[key] = new Resource()
                        {
                            Name = key,
                            Count = amount,
                        };
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Only moves the user out of Down; Up and Neutral are left as they are.
        /// </summary>
        public void PostSpinManagedWeightCheck(User user)
        {
            if (user.ResultMode == SpinResultMode.Down && user.GetResource("Credits").Count <= user.Level.LowerBand)
            {
                user.ResultMode = SpinResultMode.Neutral;
            }
        }

        public bool IsBigWinType(ResultType type)
        {
            return type == ResultType.BigWin;
        }

        /// <summary>
        /// Chooses the category for a managed spin in three steps. Threshold counters can force
        /// BigWin, Freespin3, Bonus or StandardWin. Otherwise the user's ResultMode is updated from
        /// credit bands and the allowed modes. Finally a weighted roll over SpinResultWeights for
        /// that mode picks the type, and the user's counters are updated as it goes.
        /// </summary>
        public ResultType GetManagedResultType(User user, SpinOptions options, bool ignoreThresholdCounters)
        {
            bool ignoreManagedBands = options.IgnoreManagedBands;
            bool isBonus = false;
            SlotMachine.ManagedMode mode = options.Mode;

            isBonus = config.MachineCategory == MachineConfig.MACHINE_TYPE_BONUS;

            //Count doesnt matter here because it is managed weighting, i want the result to driven by a separate counter, then the usual spin result
            if (!ignoreThresholdCounters)
            {
                if (user.GetResource("SpinsSinceBigWin").Count > this.Config.ManagedBigWinThreshold)
                {
                    user.GetResource("SpinsSinceBigWin").Count = 0;
                    user.GetResource("SpinsSinceFreeSpin").Count /= 2;
                    if(isBonus)
                    {
                        user.GetResource("SpinsSinceBonus").Count /= 2;
                    }
                    user.GetResource("SpinsSinceAnyWin").Count /= 2;
                    return ResultType.BigWin;
                }
                else if (user.GetResource("SpinsSinceFreeSpin").Count > this.Config.ManagedFreeSpinThreshold)
                {
                    user.GetResource("SpinsSinceFreeSpin").Count = 0;
                    user.GetResource("SpinsSinceBigWin").Count /= 2;
                    if (isBonus)
                    {
                        user.GetResource("SpinsSinceBonus").Count /= 2;
                    }
                    user.GetResource("SpinsSinceAnyWin").Count /= 2;
                    return ResultType.Freespin3;
                }
                else if (isBonus && user.GetResource("SpinsSinceBonus").Count > this.Config.ManagedBonusThreshold)
                {
                    user.GetResource("SpinsSinceBonus").Count = 0;
                    user.GetResource("SpinsSinceBigWin").Count /= 2;
                    user.GetResource("SpinsSinceFreeSpin").Count /= 2;
                    user.GetResource("SpinsSinceAnyWin").Count /= 2;
                    return ResultType.Bonus;
                }
                else if (user.GetResource("SpinsSinceAnyWin").Count > this.Config.ManagedAnyWinThreshold && NextDouble(options) < 0.4)
                {
                    user.GetResource("SpinsSinceAnyWin").Count = 0;
                    return ResultType.StandardWin;
                }
            }

            if (mode == SlotMachine.ManagedMode.NeutralOnly)
            {
                user.ResultMode = SpinResultMode.Neutral;
            }
            else
            {
                bool allowUp = mode == SlotMachine.ManagedMode.Default || mode == SlotMachine.ManagedMode.NeutralUp;
                bool allowDown = mode == SlotMachine.ManagedMode.Default || mode == SlotMachine.ManagedMode.NeutralDown;
                // Grace days hold the user at Neutral and keep both band counters at 0.
                if (user.GetResource("ManagedGraceDays").Count > 0)
                {
                    user.GetResource("SpinsSinceUpperBand").Count = 0;
                    user.GetResource("SpinsSinceLowerBand").Count = 0;
                    user.ResultMode = SpinResultMode.Neutral;
                }
                else if (!ignoreManagedBands)
                {
                    // Above UpperBand the upper counter resets and Up falls back to Neutral; above
                    // UpperBandOuter the mode becomes Down if that is allowed. At or below
                    // LowerBand the lower counter resets and Down falls back to Neutral. Each
                    // counter otherwise grows by 1 per spin.
                    if (user.GetResource("Credits").Count > user.Level.UpperBand)
                    {
                        user.GetResource("SpinsSinceUpperBand").Count = 0;
                        if (user.ResultMode == SpinResultMode.Up)
                        {
                            user.ResultMode = SpinResultMode.Neutral;
                        }

                        if (user.GetResource("Credits").Count > user.Level.UpperBandOuter && allowDown)
                        {
                            user.ResultMode = SpinResultMode.Down;
                        }
                    }
                    else
                    {
                        user.GetResource("SpinsSinceUpperBand").Count++;
                    }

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

                    // Down is checked before Up. Example: with a lower threshold of 100, the 101st
                    // straight spin above LowerBand switches to Down.
                    if (user.GetResource("SpinsSinceLowerBand").Count > GameConfig.Instance.ManagedGameConfig.ManagedLowerBandThreshold && allowDown)
                    {
                        user.ResultMode = SpinResultMode.Down;
                    }
                    else if (user.GetResource("SpinsSinceUpperBand").Count > GameConfig.Instance.ManagedGameConfig.ManagedUpperBandThreshold && allowUp)
                    {
                        user.ResultMode = SpinResultMode.Up;
                    }
                }

                // A mode the ManagedMode does not allow is set back to Neutral, including one
                // carried over from an earlier spin.
                if ((!allowDown && user.ResultMode == SpinResultMode.Down) || (!allowUp && user.ResultMode == SpinResultMode.Up))
                {
                    user.ResultMode = SpinResultMode.Neutral;
                }
            }


            // Weighted roll over the current mode's weights, with zero-weight entries skipped.
            // Example: Neutral weights 2, 0 and 3 with a roll of 4 pass the first (leaving 2),
            // skip the zero and pick index 2. If the roll passes every entry, index stays 0.
            float totalWeight = 0;
            foreach (SpinResultWeights weights in this.Config.SpinResultWeights)
            {
                if (user.ResultMode == SpinResultMode.Down)
                {
                    totalWeight += weights.DownWeight;
                }
                else if (user.ResultMode == SpinResultMode.Neutral)
                {
                    totalWeight += weights.NeutralWeight;
                }
                else if (user.ResultMode == SpinResultMode.Up)
                {
                    totalWeight += weights.UpWeight;
                }
            }

            float roll = (float)NextDouble(options) * totalWeight;

            int index = 0;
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

                if (weight == 0)
                {
                    continue;
                }

                if (roll < weight)
                {
                    index = i;
                    break;
                }

                roll -= weight;
            }
            ResultType resultType = config.SpinResultWeights[index].Type;
            // Falls back to StandardWin when the collection holds no results of the drawn type;
            // Results needs an entry for every type the weights can draw.
            if (resultsCollection.Results[resultType].Count == 0)
            {
                resultType = ResultType.StandardWin;
            }

            // The drought counters grow by the current mode's increment each spin, and
            // SpinsSinceAnyWin by 1. A drawn winning type then resets the counters it satisfies.
            // Example: an Up increment of 2 raises SpinsSinceBigWin from 10 to 12 unless BigWin
            // was drawn, which sets it to 0.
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
            user.GetResource("SpinsSinceAnyWin").Count += 1;
            user.GetResource("SpinsSinceBigWin").Count += increment;

            if (isBonus)
            {
                user.GetResource("SpinsSinceBonus").Count += increment;
            }
            user.GetResource("SpinsSinceFreeSpin").Count += increment;

            // These five types count as non-wins for the counters; any other type resets
            // SpinsSinceAnyWin.
            if (resultType != ResultType.StandardWin && resultType != ResultType.LossWAnticipatedBonus && resultType != ResultType.LossWAnticipatedFreespin
                && resultType != ResultType.LossWDiamonds && resultType != ResultType.UtterLossWithWilds)
            {
                user.GetResource("SpinsSinceAnyWin").Count = 0;
                if (IsBigWinType(resultType))
                {
                    user.GetResource("SpinsSinceBigWin").Count = 0;
                }
                if (isBonus && resultType == ResultType.Bonus)
                {
                    user.GetResource("SpinsSinceBonus").Count = 0;
                }
                if (resultType == ResultType.Freespin3 || resultType == ResultType.Freespin4 || resultType == ResultType.Freespin5)
                {
                    user.GetResource("SpinsSinceFreeSpin").Count = 0;
                }
            }

            return resultType;
        }

        /// <summary>
        /// Scores the window the stops show, one stop per reel given as FinalPositionsOverride
        /// gives them (the centre row), for a player without buffs: nothing is charged or granted.
        /// </summary>
        public Winning[] GetWinningsForStop(List<int> finalPosition)
        {
            // Uses the same centre-to-top conversion as Spin, and a fresh User adds no buffs. No
            // stacked-symbol shift is applied here, unlike Spin's reel loop.
            // CalculateResultsForLayout still rolls resource grants with Rand, so repeated calls
            // can differ when ChanceOfResourceGrant is set.
            List<int> stops = OffsetToCenter(finalPosition);
            MachineSymbols visibleSymbols = new MachineSymbols();
            for (int reel = 0; reel < stops.Count; reel++)
            {
                ReelSymbols layout = new ReelSymbols();
                for (int row = 0; row < config.VisibleSymbolsPerReel; row++)
                {
                    layout.Add(config.Layout[reel][(stops[reel] + row) % config.Layout[reel].Count].Symbol);
                }
                visibleSymbols.Add(layout);
            }
            return CalculateResultsForLayout(visibleSymbols, new User(), stops).Winnings.ToArray();
        }

        /// <summary>
        /// The bet resource name serves as the machine identifier; ShouldAutoSpinInTransition
        /// compares it with MACHINE_TYPE_BONUS.
        /// </summary>
        public string GetMachineIdentifier() {
            return this.Config.BetResource;
        }

        public string GetSubmachineName()
        {
            return GetMachineIdentifier();
        }

        /// <summary>
        /// Returns the first feature assignable to T in list order, or null when there is none.
        /// </summary>
        public T GetFeature<T>() where T : ISlotFeature
        {
            Type type = typeof(T);
            return (T)Features.FirstOrDefault(o => type.IsAssignableFrom(o.GetType()));
        }


        /// <summary>
        /// Null is ignored. Added features go to the end, so they get PreSpinUpdate last and the
        /// post-spin updates first.
        /// </summary>
        public void AddFeature(ISlotFeature feature)
        {
            if (feature != null)
            {
                Features.Add(feature);
            }
        }

        /// <summary>
        /// Turns centre-row positions into top-row stops by subtracting half the visible rows,
        /// rounded down. Example: 3 rows give an offset of 1, so centre position 0 on a 20-symbol
        /// strip becomes 19.
        /// </summary>
        private List<int> OffsetToCenter(List<int> position)
        {
            var centerOffset = (int)(this.Config.VisibleSymbolsPerReel / 2.0f);
            return OffsetReelPosition(position, -centerOffset);
        }

        /// <summary>
        /// Works on a new list, so the caller's list is unchanged. Entry i is wrapped by reel i's
        /// strip length, and a negative remainder from C#'s % is lifted by adding that length; the
        /// list may not have more entries than config.Layout has reels.
        /// </summary>
        private List<int> OffsetReelPosition(List<int> position, int amount)
        {
            position = new List<int>(position);
            for (int i = 0; i < position.Count; i++)
            {
                var reelLength = this.Config.Layout[i].Count;
                position[i] = (position[i] + amount) % reelLength;
                if(position[i] < 0)
                {
                    position[i] += reelLength;
                }
            }

            return position;
        }

        /// <summary>
        /// Set only in the constructor and exposed through Config.
        /// </summary>
        protected SlotConfig config;
        /// <summary>
        /// Read only in managed mode; it is null when the machine was built without a result
        /// collection.
        /// </summary>
        protected MachineResultCollection resultsCollection;

        
        /// <summary>
        /// Limits on the modes GetManagedResultType may choose: Default allows both Up and Down,
        /// NeutralOnly forces Neutral, NeutralUp allows Up besides Neutral, and NeutralDown allows
        /// Down besides Neutral.
        /// </summary>
        public enum ManagedMode
        {
            Default,
            NeutralOnly,
            NeutralUp,
            NeutralDown
        }

        /// <summary>
        /// Machine-wide generator seeded in the constructor. It serves the reel pick when no PRNG
        /// is supplied, the managed result draw, the super-stack symbol, the jackpot rolls and the
        /// resource grants.
        /// </summary>
        protected System.Random Rand;


    }
}
