using System;
using System.Collections.Generic;
using Excel;
using System.Linq;

namespace Engine
{
	/// <summary>
	/// Runs the hidden-reel bonus round. The layout in config is changed in place one reel per
	/// spin, and ResetGameValues puts it back between rounds.
	/// </summary>
	public class HybridIndependentReelBonusMachine : HybridIndependentReelMachine
    {
        
        HiddenReelsData HiddenReelsData;

        WeightedMachineLayout OriginalWeightedMachineLayout;

        int ReelToDisplay = 7;
         int[] ReelsToMerge = new int[] {7, 8, 11, 12};

        int CurrentSpinCounter = 0;
        bool FinishedLastSpin = false;

        List<int> ReelsToHold;

        List<int> reelStopOrder;

        public HybridIndependentReelBonusMachine(SlotConfig slotConfig, MachineResultCollection results = null, List<ISlotFeatureParams> featureParams = null)
            : base(slotConfig, results, featureParams)
        {
            HiddenReelsData = slotConfig.HiddenReelsData;

            ResetGameValues();
        }

        /// <summary>
        /// Generates a spin result based on the configured recipe. Will generate a spin result for a given bet using the passed options.
        /// </summary>
        /// <param name="bet">The bet to use for the spin.</param>
        /// <param name="user">The user associated with the spin result.</param>
        /// <param name="options">Specific flags and options related to the configured recipes. </param>
        /// <returns>A spin result representing the outcome of the spin.</returns>
        public override Spin Spin(double bet, User user, SpinOptions options)
        {
            // A round that ended on the last call restores the original layout and counters before
            // this spin, so one machine instance can play round after round.
            if (FinishedLastSpin)
            {
                ResetGameValues();
            }

            // Hold Reel Mechanic 
            if (CurrentSpinCounter < HiddenReelsData.MaxNumSpins - 1)
            {
                int ReelNumToShow = HiddenReelsData.ReelReplacementOrderList[CurrentSpinCounter];
                int HiddenReelNumToShow = HiddenReelsData.ReelSwapDictionary[ReelNumToShow];

                if (options.HeldReels == null)
                    options.HeldReels = new List<int>();
                else
                    options.HeldReels.Clear();

                // Reels revealed on earlier spins are held. With CurrentSpinCounter 2, the first
                // two entries of ReelReplacementOrderList are held and the third is swapped in
                // below.
                for (int i = 0; i < CurrentSpinCounter; i++)
                {
                    options.HeldReels.Add(HiddenReelsData.ReelReplacementOrderList[i]);

                    // Only reels revealed on earlier spins are held, so reelStopOrder keeps just
                    // the reels that still stop this spin.
                    reelStopOrder.Remove(HiddenReelsData.ReelReplacementOrderList[i]);
                }

                options.WinningHeldSymbol = "FGCatPlus1, FGLOCKEDCAT";

                //Swap the hidden reel
                SwapReelWithHidden(ReelNumToShow, HiddenReelNumToShow);
            }
            // Once we've stopped on all the spins, display the last one.
            else
            {
                // The last spin swaps in every reel not yet revealed at once, so no hidden reel
                // stays unshown even if ReelReplacementOrderList is longer than MaxNumSpins.
                for (int i = CurrentSpinCounter; i < HiddenReelsData.ReelReplacementOrderList.Count; i++)
                {
                    int ReelNumToShow = HiddenReelsData.ReelReplacementOrderList[i];
                    int HiddenReelNumToShow = HiddenReelsData.ReelSwapDictionary[ReelNumToShow];

                    SwapReelWithHidden(ReelNumToShow, HiddenReelNumToShow);

                    // This is set inside the loop, so it stays false when no reels are left to
                    // reveal. CalculateResultsForLayout still sets it once spins run out.
                    FinishedLastSpin = true;
                }

                if (options.HeldReels == null)
                    options.HeldReels = new List<int>();
                else
                    options.HeldReels.Clear();
                
                for (int i = 0; i < CurrentSpinCounter; i++)
                {
                    options.HeldReels.Add(HiddenReelsData.ReelReplacementOrderList[i]);

                    reelStopOrder.Remove(HiddenReelsData.ReelReplacementOrderList[i]);
                }

                // The display reel is moved to the end of the stop order so it always stops last
                // on the final spin.
                reelStopOrder.Remove(ReelToDisplay);
                reelStopOrder.Add(ReelToDisplay);

                options.WinningHeldSymbol = "FGCatPlus1, FGLOCKEDCAT";
            }

            // Save these so we can use them in CalculateResults

            ReelsToHold = options.HeldReels;
            // The counter goes up before base.Spin runs, so CalculateResultsForLayout reads the
            // reel revealed this spin at index CurrentSpinCounter - 1.
            CurrentSpinCounter++;
            

            return base.Spin(bet, user, options);

        }


        protected override Spin RetrySpin(List<Buff> addedBuffs, double bet, User user, SpinOptions options)
        {
            return base.RetrySpin(addedBuffs, bet, user, options);
        }

        /// <summary>
        /// Generates visible symbols and position data based on the machine config and settings provided by the spin options.
        /// </summary>
        /// <param name="options">Specific machine settings to use while generating the spin output.</param>
        /// <param name="forcedPositions">Specific reel positions to target instead of randomized reel positions. This overrides any force from the options.</param>
        /// <param name="visibleSymbols">The symbols that are presented to the player and are to be used in result calculation. This is an output parameter.</param>
        /// <param name="finalReelPositions"> The reel position that all reels stopped on after the spin. This is an output parameter. </param>
        protected override void GetVisibleSymbols(SpinOptions options, List<int> forcedPositions, ref MachineSymbols visibleSymbols, ref List<int> finalReelPositions, ref List<int> reelPositionShifts)
        {
            int currentReelNum = 0;

            int reelToForce = -1;
            bool forcingHeldReels;

            forcingHeldReels = ((options.HeldReels != null) && (options.HeldReels.Count > 0));

            foreach (WeightedReelLayout layout in config.Layout)
            {
                int stopIndex = 0;
                if (forcingHeldReels)
                {
                    reelToForce = options.HeldReels.Contains(currentReelNum) ? currentReelNum : -1;
                }

                if (options.ManagedMode)
                {
                    // In managed mode the stops come in order from forcedPositions, one per reel,
                    // and override holds. The list needs at least one entry per reel.
                    stopIndex = forcedPositions[finalReelPositions.Count];
                }
                else if (reelToForce == currentReelNum)
                {
                    // A held reel stops on the first entry whose symbol name is a substring of
                    // WinningHeldSymbol, which is a comma-joined list, so any listed name matches.
                    // A reel with one entry always stops at 0.
                    stopIndex = layout.Count > 1 ? layout.FindIndex(item => options.WinningHeldSymbol.Contains(item.Symbol.Name)) : 0;

                    // FindIndex returns -1 when no symbol on the held reel matches. This is
                    // treated as a config error and not replaced with a random stop.
                    if ((stopIndex == -1) || ((stopIndex >= layout.Count)))
                    {
                        throw new Exception(string.Format("In HybridIndependentReelMachine:GetVisibleSymbols, " +
                            "the index to the symbol in the held reel is bad! " +
                            "Index: {0}; WinningHeldSymbol: {1}; item 0: {2}; current reel is: {3}; reel we're looking for: {4}",
                            stopIndex, options.WinningHeldSymbol, layout[0].Symbol.Name, currentReelNum, reelToForce));
                    }
                }
                else
                {
                    int max = 0;

                    foreach (WeightedSymbol reelItem in layout)
                    {
                        max += reelItem.GetWeight(options.LuckFactor);
                    }

                    // A zero total weight makes max 0 and the modulo throws. Every reel needs a
                    // positive total weight for this luck factor.
                    int index = NextInt(options) % max;

                    int runningTotal = 0;
                    stopIndex = 0;
                    // This picks by cumulative weight. With weights 3, 1, 2 and index 3, entry 0
                    // covers 0 to 2 and entry 1 covers 3, so stopIndex is 1.
                    for (int i = 0; i < layout.Count; i++)
                    {
                        if ((runningTotal + layout[i].GetWeight(options.LuckFactor)) > index)
                            break;
                        stopIndex++;
                        runningTotal += layout[i].GetWeight(options.LuckFactor);

                    }

                    if (stopIndex >= layout.Count)
                    {
                        throw new Exception("Index issue!!!");
                    }

                    if (options.Verbose)
                        Console.WriteLine("Index: " + stopIndex + " " + max);
                }

                finalReelPositions.Add(stopIndex);
                int shift = 0;
                // The shift comes from scanning the window below the stop. A later match in the
                // scan overwrites an earlier one, so the last qualifying row sets the shift.
                for (int symbolIndex = 0; symbolIndex < IndividualReelHeights[currentReelNum]; symbolIndex++)
                {
                    Symbol symbol = null;
                    int reelOffset = (stopIndex + symbolIndex) % layout.Count;
                    symbol = layout[reelOffset].Symbol;
                    WeightedSymbol weightedSymbol = layout[reelOffset]; //we store this off to actually get the SHIFT value

                    if (symbol != null)
                    {
                        if (this.Config.MachineType == "Classic")
                        {
                            // A Classic reel shifts by at most one row. For height 3, only row 1
                            // can shift, and the later check wins when a "+-" symbol sits there.
                            if (symbolIndex == IndividualReelHeights[currentReelNum] - 2) //if this is 2 from the bottom, we can shift up
                            {
                                if (weightedSymbol.ShiftType == "+" || weightedSymbol.ShiftType == "+-")
                                {
                                    shift = 1;
                                    continue;
                                }
                            }
                            if (symbolIndex == 1) //if this is 2 from the top, we can shift down
                            {
                                if (weightedSymbol.ShiftType == "-" || weightedSymbol.ShiftType == "+-")
                                {
                                    shift = -1;
                                    continue;
                                }
                            }
                        }
                        else  //for MEGAREEL, we can shift by as much as 2
                        {
                            // Other machine types can shift two rows. For height 5, rows 3 and 4
                            // give +1 and +2, and rows 0 and 1 give -2 and -1.
                            if (symbolIndex >= IndividualReelHeights[currentReelNum] - 2) //if this is within 2 from the bottom, we can shift up
                            {
                                if (weightedSymbol.ShiftType == "+" || weightedSymbol.ShiftType == "+-")
                                {
                                    if (symbolIndex == IndividualReelHeights[currentReelNum] - 1)
                                    {
                                        shift = 2;
                                    }
                                    else if (symbolIndex == IndividualReelHeights[currentReelNum] - 2)
                                    {
                                        shift = 1;
                                    }
                                    continue;
                                }
                            }
                            if (symbolIndex <= 1) //if this is within 2 from the top, we can shift down
                            {
                                if (weightedSymbol.ShiftType == "-" || weightedSymbol.ShiftType == "+-")
                                {
                                    if (symbolIndex == 0)
                                    {
                                        shift = -2;
                                    }
                                    else if (symbolIndex == 1)
                                    {
                                        shift = -1;
                                    }
                                    continue;
                                }
                            }
                        }
                    }
                }
                reelPositionShifts.Add(shift);
                ReelSymbols reel = new ReelSymbols();
                for (int i = 0; i < IndividualReelHeights[currentReelNum]; i++)
                {
                    Symbol symbol = null;

                    // layout.Count is added before the modulo so a negative shift near stop 0 does
                    // not give a negative index. With stop 0, shift -2 and 10 entries, row 0 reads
                    // entry 8.
                    int reelOffset = (stopIndex + i + shift + layout.Count) % layout.Count; //we need to factor in the shifting

                    // Each visible symbol is a copy, so setting Location does not change the
                    // shared symbol in the layout.
                    symbol = layout[reelOffset].Symbol.Copy();

                    if (symbol != null)
                    {
                        symbol.Location = new Point(currentReelNum, reel.Count);
                        reel.Add(symbol);
                    }
                    else
                    {
                        throw new Exception("Symbol not found!");
                    }

                }
                visibleSymbols.Add(reel);
                currentReelNum++; //going to the next reel!
            }
        }

        /// <summary>
        /// Calculates the spin results for a given layout.
        /// </summary>
        /// <param name="visibleSymbols"> The symbols visible to the player that are used to calculate the spin results.</param>
        /// <param name="user">The user associated with the spin result.</param>
        /// <param name="finalReelPositions"> The reel position that all reels stopped on after the spin.</param>
        /// <returns> A spin result representing the outcome of the spin. </returns>
        protected override SpinResult CalculateResultsForLayout(MachineSymbols visibleSymbols, User user, List<int> finalReelPositions)
        {
            SpinResult result = base.CalculateResultsForLayout(visibleSymbols, user, finalReelPositions);

            MachineSymbols evalSymbols = GetEvaluationSymbols(visibleSymbols);
            string POISON = "POISON";

            // Only the top row of the reel revealed this spin is checked for POISON. On the last
            // spin, when several reels are swapped in, this is the last one in the order.
            bool isPoisonBomb = (visibleSymbols[HiddenReelsData.ReelReplacementOrderList[CurrentSpinCounter - 1]][0].Name == POISON);
            bool outOfSpins = (CurrentSpinCounter >= HiddenReelsData.MaxNumSpins);

            // We need to store this on the machine config so that we can show it without pachinko data
            Config.HiddenReelsData.Results = visibleSymbols;
            Config.HiddenReelsData.Checking = HiddenReelsData.ReelReplacementOrderList[CurrentSpinCounter - 1];
            
            
            // Each spin that goes on grants one free spin, so the round keeps going through
            // FreeSpin grants until poison lands or MaxNumSpins is reached.
            bool shouldKeepSpinning = !isPoisonBomb && !outOfSpins;

            Symbol specialSymbol = null;

            if (shouldKeepSpinning)
            {
                result.Winnings.Add(new Winning()
                {
                    Payout = new ResourceGrantPayout()
                    {
                        Amount = 1,
                        MachineCategory = this.Config.MachineCategory,
                        RewardType = "FreeSpin",
                        Type = "scatter"
                    }
                });
            }
            else
            {
                FinishedLastSpin = true;
                // The break only leaves the inner loop, so a POISON on a later reel replaces the
                // earlier one. The VFX uses the last POISON found in the evaluation symbols.
                foreach(ReelSymbols reel in evalSymbols)
                {

                    foreach(Symbol symbol in reel)
                    {
                        if (symbol.Name == POISON)
                        {
                            specialSymbol = symbol;
                            break;
                        }
                    }
                }
            }
           

            HoldReelsDisplayMechanic ToHoldDispMech = new HoldReelsDisplayMechanic();
            ToHoldDispMech.ReelsToHold = ReelsToHold;

            result.DisplayMechanics.Add(ToHoldDispMech);

            MergeMegaReelDisplayMechanic MergeReelMech = new MergeMegaReelDisplayMechanic();
            MergeReelMech.ReelToDisplay = ReelToDisplay;
            MergeReelMech.ReelsToMerge = ReelsToMerge;
            MergeReelMech.CurrentSpin = CurrentSpinCounter;
            MergeReelMech.MaxSpins = HiddenReelsData.MaxNumSpins;

            result.DisplayMechanics.Add(MergeReelMech);


            //Reel Stop Order
            ReelCustomStopOrderDisplayMechanic ReelStopOrderDispMech = new ReelCustomStopOrderDisplayMechanic();
            ReelStopOrderDispMech.ReelStopOrder = reelStopOrder.ToArray();

            result.DisplayMechanics.Add(ReelStopOrderDispMech);

            
            if (specialSymbol != null)
            {
                SpawnSymbolVFXDisplayMechanic SpawnSymbolDisplayMech = new SpawnSymbolVFXDisplayMechanic();
                SpawnSymbolDisplayMech.Symbol = specialSymbol ;

                result.DisplayMechanics.Add(SpawnSymbolDisplayMech);
            }

            return result;
        }

        void ResetGameValues()
        {
            CurrentSpinCounter = 0;
            FinishedLastSpin = false;

            // The first call records the starting reels. Later calls put them back, which undoes
            // the reel swaps from SwapReelWithHidden.
            if (OriginalWeightedMachineLayout != null)
            {
                for (int i = 0; i < config.Layout.Count; i++)
                {
                    config.Layout[i] = OriginalWeightedMachineLayout[i];
                }
            }
            else
            {
                OriginalWeightedMachineLayout = new WeightedMachineLayout();
                for (int i = 0; i < Config.Layout.Count; i++)
                {
                    OriginalWeightedMachineLayout.Add(Config.Layout[i]);
                }
            }

            // The stop order starts over as every reel index in order, and the Spin method removes
            // held reels from it.
            if (reelStopOrder == null)
                reelStopOrder = new List<int>();
            else
                reelStopOrder.Clear();

            for (int i = 0; i < Config.Layout.Count; i++)
            {
                reelStopOrder.Add(i);
            }

        }

        /// <summary>
        /// The entries are copied into a new list, so later changes to config.Layout do not change
        /// HiddenReelsData.HiddenReels.
        /// </summary>
        void SwapReelWithHidden(int originalReelNumber, int hiddenReelNumber)
        {
            WeightedReelLayout newReel = new WeightedReelLayout();

            for (int i = 0; i < HiddenReelsData.HiddenReels[hiddenReelNumber].Count; i++)
            {
                newReel.Add(HiddenReelsData.HiddenReels[hiddenReelNumber][i]);
            }

            // hiddenReelNumber comes from ReelSwapDictionary and must be a valid index into
            // HiddenReels.
            config.Layout[originalReelNumber] = newReel;
        }


	}

    public class SymbolEvalHelper
    {
        public Symbol SelectedSymbol;
        public int x, y;

        public int reelCount;
        public int multiplier;
        public bool contiguous; 

        public SymbolEvalHelper()
        {

        }

    }
}
