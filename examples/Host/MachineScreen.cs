/*
 * Builds in code the object tree a machine screen scene would carry. Build makes the root and the
 * machine view, with one reel per configured reel and one sprite per visible row, then adds each
 * feature view only when the config asks for it, and calls the root's Init last. BuildPick2 reads
 * root.MachineView, so it needs a root that Build has made. Art, Sound and Overlay load assets by
 * name, and Overlay first registers a builder for its path.
 */
using System.Collections.Generic;
using Engine;
using UnityEngine;
using ZallaTix;

namespace Host
{
    /// <summary>
    /// What the machine screen's scene holds, built for a machine: the root, the machine view with
    /// its reels, and the views the machine's features use, with their buttons, texts and prefabs
    /// wired as the scene would.
    /// </summary>
    public static class MachineScreen
    {
        /// <summary>
        /// This is the prefix of every asset path that Art, Overlay, the racing countdown and the
        /// wild multiplier overlays use; Sound uses Audio/ instead.
        /// </summary>
        public const string Folder = "MachinePrefabs/";

        /// <summary>
        /// Racing (a Racing sheet): the track, the racing dialogs and the timer. Random wild
        /// multipliers (their options sheet): the multiplier view. The red/black gamble where the
        /// platform's gamble limits allow it; the respin counter opens by itself (ShowRespinCounter);
        /// a scrolling background for a BackgroundScene; a meter per scaling progressive.
        /// </summary>
        public static SimpleMachineRoot Build(ISlotMachine machine, UILogic ui)
        {
            SlotConfig config = machine.Config;
            SimpleMachineRoot root = new GameObject("MachineScreen").AddComponent<SimpleMachineRoot>();
            root.UI = ui;
            // root.MachineView is set here because the ExitBonus transition in BuildPick2 later
            // points at it.
            SimpleMachineView view = Prefabs.Child<SimpleMachineView>(root, "MachineView");
            root.MachineView = view;
            // Reels are named one-based (Reel1, Reel2, ...) in config order, so view.Reels[i] is
            // the config's reel i.
            view.Reels = new List<SimpleReelView>();
            for (int i = 0; i < config.ReelCount; i++)
            {
                SimpleReelView reel = Prefabs.Child<SimpleReelView>(view, "Reel" + (i + 1));
                reel.SymbolHolder = Prefabs.Node(reel, "Symbols");
                reel.Symbols = new List<tk2dSprite>();
                view.Reels.Add(reel);
                for (int row = 0; row < config.VisibleSymbolsPerReel; row++)
                {
                    // The row sprites sit under the reel's Symbols node, the holder that
                    // SimpleReelView keeps.
                    tk2dSprite symbol = Prefabs.Child<tk2dSprite>(reel.SymbolHolder.transform, "Row" + (row + 1));
                    // Rows step down one unit each. With 3 visible rows, Row1 is at y 0, Row2 at
                    // -1 and Row3 at -2, which matches the top-to-bottom order SimpleReelView
                    // uses.
                    symbol.transform.localPosition = new Vector3(0, -row, 0);
                    reel.Symbols.Add(symbol);
                }
            }

            if (config.RacingConfigs != null)
            {
                // Only the first racing config is read here, and only for the contender count.
                AddRacing(view, config.RacingConfigs[0].Contenders);
            }
            if (config.RandomWildMultiplierOptions != null)
            {
                AddRandomWild(view, config.RandomWildMultiplierOptions);
            }
            // A machine gets the gamble when it has its own max-gamble entry or when a Default
            // entry exists. A null table means no machine gets it.
            Dictionary<string, int> gambles = RedBlackGambleFeatureConfigValues.MachineSpecificMaxGamble;
            if (gambles != null && (gambles.ContainsKey(config.Name) || gambles.ContainsKey("Default")))
            {
                AddGamble(view);
            }
            // A machine with no BackgroundScene gets no scrolling background.
            if (!string.IsNullOrEmpty(config.BackgroundScene))
            {
                AddScrollingBackground(root);
            }
            foreach (ScalingProgressive progressive in config.ScalingProgressives)
            {
                // There is one meter per progressive, named by its level (Progressive1, ...). Its
                // ID and machine name tie it to that progressive.
                SingleProgMeterUpdater meter = Prefabs.Child<SingleProgMeterUpdater>(root, "Progressive" + progressive.Level);
                meter.ID = progressive.Level;
                meter.MachineName = config.Name;
                meter.TextAsset = Prefabs.Child<tk2dTextMesh>(meter, "Value");
                meter.RoundToThousand = true;
            }

            // Init runs last, after every child view exists, and it is the only step that hands
            // the machine to the root.
            root.Init(machine);
            return root;
        }

        /// <summary>
        /// The pick-random-2 bonus screen under the machine screen, hidden until the bonus starts:
        /// a horseshoe to pick per result the bonus can draw, the overlays a pick reveals (a "5x"
        /// label on a win), the journey total and bet displays, a marker per end pick allowed, and
        /// the ExitBonus transition back to the machine view.
        /// </summary>
        public static SimplePickRandom2Machine BuildPick2(PickRandom2BonusMachine machine, SimpleMachineRoot root)
        {
            SimplePickRandom2Machine bonus = Prefabs.Child<SimplePickRandom2Machine>(root, "Pick2Bonus");
            // The bonus starts hidden, and the ExitBonus transition below hides it again on the
            // way back.
            bonus.gameObject.SetActive(false);
            Transform board = Prefabs.Node(bonus, "Board").transform;
            // There is one horseshoe per possible result.
            int items = machine.Config.PossibleResults.Count;
            bonus.PickableItems = new tk2dUIItem[items];
            bonus.RevealItems = new SimplePickRandom2Machine.RevealItem[items];
            for (int i = 0; i < items; i++)
            {
                bonus.PickableItems[i] = Prefabs.Child<tk2dUIItem>(board, "Horseshoe" + (i + 1));
                // Horseshoes are laid four to a row, one unit apart. For example, i = 5 sits at x
                // 1, y -1, the second item of the second row.
                bonus.PickableItems[i].transform.localPosition = new Vector3(i % 4, -(i / 4), 0);
                // Each reveal item shares its horseshoe's name and uses the HorseshoeFlip art.
                bonus.RevealItems[i] = new SimplePickRandom2Machine.RevealItem { Name = "Horseshoe" + (i + 1), RevealObject = Art("HorseshoeFlip") };
            }
            bonus.BonusRevealItems = new List<GameObject>();
            // There is one goal marker per step of FinishGoal, Goal1 up to GoalN.
            for (int i = 0; i < machine.Config.FinishGoal; i++)
            {
                bonus.BonusRevealItems.Add(Prefabs.Node(bonus, "Goal" + (i + 1)));
            }
            bonus.FinishGoalRewardGraphic = Prefabs.Node(bonus, "FinishGoalReward");
            bonus.ErrorItems = new List<tk2dSprite>();
            // There is one strike marker per fail pick that ends the bonus. For example,
            // NumberFailPicksEndBonus 3 gives Strike1 to Strike3.
            for (int i = 0; i < machine.Config.NumberFailPicksEndBonus; i++)
            {
                bonus.ErrorItems.Add(Prefabs.Child<tk2dSprite>(bonus, "Strike" + (i + 1)));
            }
            bonus.ErrorSpawnItem = Art("StrikeSpark");
            bonus.ErrorItemAlpha = 0.3f;
            bonus.ErrorSpawnMovementSpeed = 0.5f;
            // Each outcome has one overlay for the picked item and one for items revealed
            // unpicked, and RevealNonWinnings below is set true.
            bonus.WinPrefab = Overlay("Win");
            bonus.BigWinPrefab = Overlay("BigWin");
            bonus.LosePrefab = Overlay("Lose");
            bonus.ContinuePrefab = Overlay("Continue");
            bonus.NonPickWinPrefab = Overlay("NotPickedWin");
            bonus.NonPickBigWinPrefab = Overlay("NotPickedBigWin");
            bonus.NonPickLosePrefab = Overlay("NotPickedLose");
            bonus.NonPickContinuePrefab = Overlay("NotPickedContinue");
            bonus.BetAmountTarget = Prefabs.Child<CreditAmountTarget>(bonus, "Bet");
            // Each credit display gets its Text child as its TextField.
            bonus.BetAmountTarget.TextField = Prefabs.Child<tk2dTextMesh>(bonus.BetAmountTarget, "Text");
            bonus.MultiplierTotalDisplay = Prefabs.Child<CreditAmountTarget>(bonus, "JourneyTotal");
            bonus.MultiplierTotalDisplay.TextField = Prefabs.Child<tk2dTextMesh>(bonus.MultiplierTotalDisplay, "Text");
            bonus.MultiplierCountUpDelay = 0.5f;
            bonus.MultiplierCountUpTime = 1f;
            bonus.RevealNonWinnings = true;
            bonus.BigWinThreshhold = 20;

            // The exit transition hides the bonus object and shows the machine view for one
            // second. It is added to the root's transitions.
            SimpleTransition exit = Prefabs.Child<SimpleTransition>(root, "ExitBonus");
            exit.Root = root;
            exit.From = bonus.gameObject;
            exit.To = root.MachineView.gameObject;
            exit.Duration = 1f;
            root.Transitions.Add(exit);

            // As in Build, Init comes only after every field is wired.
            bonus.Init(machine, root);
            return bonus;
        }

        /// <summary>
        /// A pick's overlay: its art with a label for the multiplier.
        /// </summary>
        private static GameObject Overlay(string name)
        {
            // The builder is registered under the same MachinePrefabs/ path that Art then loads.
            // It makes an empty object with a Label text child.
            Resources.Register(Folder + name, () =>
            {
                GameObject overlay = new GameObject(name);
                Prefabs.Child<tk2dTextMesh>(overlay.transform, "Label");
                return overlay;
            });
            return Art(name);
        }

        /// <summary>
        /// The racing dialogs (choose a contender, place the bet, the end goal), the track and the
        /// timer, on the machine view's object as the dialog expects.
        /// </summary>
        private static void AddRacing(SimpleMachineView view, int contenders)
        {
            // The track, dialog and timer components all sit on the machine view's own object, not
            // on children.
            RacingFeatureView track = view.gameObject.AddComponent<RacingFeatureView>();
            RacingFeatureDialogView dialog = view.gameObject.AddComponent<RacingFeatureDialogView>();
            Transform dialogs = Prefabs.Node(view, "RacingDialogs").transform;
            dialog.ModalBG = Prefabs.Node(dialogs, "ModalBG");
            dialog.ContenderTintColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            dialog.ChooseContenderDialog = Prefabs.Node(dialogs, "ChooseContenderDialog");
            dialog.ContenderSelections = new List<tk2dUIItem>();
            dialog.ContenderNamesTxt = new List<tk2dTextMesh>();
            track.ContenderDistanceTexts = new List<tk2dTextMesh>();
            // For contender i, this adds a selectable entry with a sprite and a Name label to the
            // choose dialog, and a Track(i+1) distance text on the view. The two lists share the
            // same index.
            for (int i = 0; i < contenders; i++)
            {
                tk2dUIItem contender = Prefabs.Child<tk2dUIItem>(dialog.ChooseContenderDialog.transform, "Contender" + (i + 1));
                contender.gameObject.AddComponent<tk2dSprite>();
                dialog.ContenderSelections.Add(contender);
                dialog.ContenderNamesTxt.Add(Prefabs.Child<tk2dTextMesh>(contender, "Name"));
                track.ContenderDistanceTexts.Add(Prefabs.Child<tk2dTextMesh>(view, "Track" + (i + 1)));
            }

            dialog.PlaceBetDialog = Prefabs.Node(dialogs, "PlaceBetDialog");
            Transform placeBet = dialog.PlaceBetDialog.transform;
            dialog.BetDecreaseBtn = Prefabs.Child<tk2dUIItem>(placeBet, "BetDecrease");
            dialog.BetSelectedBtn = Prefabs.Child<tk2dUIItem>(placeBet, "PlaceBet");
            dialog.BetIncreaseBtn = Prefabs.Child<tk2dUIItem>(placeBet, "BetIncrease");
            dialog.BetAmountTxt = Prefabs.Child<tk2dTextMesh>(placeBet, "BetAmount");

            dialog.EndGoalReachedDialog = Prefabs.Node(dialogs, "EndGoalReachedDialog");
            Transform endGoal = dialog.EndGoalReachedDialog.transform;
            dialog.EndGoalReachedDialog.AddComponent<CreditAmountTarget>().TextField = Prefabs.Child<tk2dTextMesh>(endGoal, "Reward");
            dialog.GoalPlace1st = Prefabs.Node(endGoal, "Trophy1st");
            dialog.GoalPlace2nd = Prefabs.Node(endGoal, "Trophy2nd");
            dialog.GoalPlace3rd = Prefabs.Node(endGoal, "Trophy3rd");
            dialog.GoalWinPlacementTxt = Prefabs.Child<tk2dTextMesh>(endGoal, "Placement");
            dialog.CollectBtn = Prefabs.Child<tk2dUIItem>(endGoal, "Collect");
            dialog.CountdownVFX = Resources.Load(Folder + "RacingCountdown") as GameObject;
            dialog.CountdownDuration = 3f;
            dialog.ShowWinEndGoalDialogDelay = 1f;
            dialog.GoalEndResetGameDelay = 1f;

            RacingTimerFeatureView timer = view.gameObject.AddComponent<RacingTimerFeatureView>();
            Transform clock = Prefabs.Node(view, "RacingTimer").transform;
            timer.AttachedMachine = view;
            timer.MinimumTimeUntilPause = 10;
            // The timer starts from the same button that places the race bet.
            timer.StartRacingButton = dialog.BetSelectedBtn;
            timer.TimerText = Prefabs.Child<tk2dTextMesh>(clock, "Timer");
            timer.BestTimeText = Prefabs.Child<tk2dTextMesh>(clock, "BestTime");
            timer.FinalRaceTimer = Prefabs.Child<tk2dTextMesh>(clock, "FinalTime");
            timer.NewRecord = Prefabs.Node(clock, "NewRecord");
            // There are two brackets: 0 to 30 seconds gives a reward multiplier of 2, and 30 to 60
            // seconds a multiplier of 1.
            timer.TimeRankings = new List<TimeRanking>
            {
                new TimeRanking { MinimumSeconds = 0, MaximumSeconds = 30, RewardMultiplier = 2 },
                new TimeRanking { MinimumSeconds = 30, MaximumSeconds = 60, RewardMultiplier = 1 }
            };
            timer.TimeBrackets = new List<tk2dTextMesh>();
            timer.RewardMultipliersPerBracket = new List<tk2dTextMesh>();
            // Each ranking gets a bracket label and a reward label, so adding a ranking adds both
            // texts.
            for (int i = 0; i < timer.TimeRankings.Count; i++)
            {
                timer.TimeBrackets.Add(Prefabs.Child<tk2dTextMesh>(clock, "Bracket" + (i + 1)));
                timer.RewardMultipliersPerBracket.Add(Prefabs.Child<tk2dTextMesh>(clock, "BracketReward" + (i + 1)));
            }
        }

        /// <summary>
        /// The multiplier view: a label with its active and inactive looks, or, for multipliers on
        /// the wild symbols, an overlay prefab per multiplier ("x 2") placed over each wild.
        /// </summary>
        private static void AddRandomWild(SimpleMachineView view, List<RandomWildMultiplierOption> options)
        {
            RandomWildMultiplierFeatureView wild;
            // The first option decides the view's kind for the whole list.
            if (options[0].IsWildSymbols)
            {
                RandomWildSymbolMultiplierFeatureView symbols = view.gameObject.AddComponent<RandomWildSymbolMultiplierFeatureView>();
                symbols.AttachedMachine = view;
                symbols.MultiplierWildSymbols = new List<MultiplierWildSymbol>();
                foreach (RandomWildMultiplierOption option in options)
                {
                    // Each multiplier gets its own path and label. For example, multiplier 3
                    // registers MachinePrefabs/WildMultiplier3 with the label "x 3".
                    string path = Folder + "WildMultiplier" + option.Multiplier;
                    string label = "x " + option.Multiplier;
                    // path and label are fresh locals on each pass, so each builder keeps its own
                    // multiplier's label.
                    Resources.Register(path, () =>
                    {
                        GameObject overlay = new GameObject("WildMultiplier");
                        Prefabs.Child<tk2dTextMesh>(overlay.transform, "Label").text = label;
                        return overlay;
                    });
                    symbols.MultiplierWildSymbols.Add(new MultiplierWildSymbol { SymbolPrefab = Resources.Load(path) as GameObject, MultiplierType = option.Multiplier });
                }
                wild = symbols;
            }
            else
            {
                wild = view.gameObject.AddComponent<RandomWildMultiplierFeatureView>();
            }
            // Both kinds share this holder. The inactive look shows at first, while the active
            // look and the multiplier text start hidden.
            Transform holder = Prefabs.Node(view, "WildMultiplier").transform;
            wild.InactiveState = Prefabs.Node(holder, "Inactive");
            wild.ActiveState = Prefabs.Node(holder, "Active");
            wild.ActiveState.SetActive(false);
            wild.MultiplierTextField = Prefabs.Child<tk2dTextMesh>(holder, "Multiplier");
            wild.MultiplierTextField.gameObject.SetActive(false);
            wild.EndDelay = 1f;
        }

        /// <summary>
        /// The gamble button and the gamble's container with its pick buttons, labels and cards,
        /// under the machine view.
        /// </summary>
        private static void AddGamble(SimpleMachineView view)
        {
            // The gamble is its own child of the machine view, and AttachedMachine points back at
            // that view.
            RedBlackGambleFeatureView gamble = Prefabs.Child<RedBlackGambleFeatureView>(view, "RedBlackGamble");
            gamble.AttachedMachine = view;
            gamble.GambleButton = Prefabs.Child<tk2dUIItem>(gamble, "GambleButton");
            gamble.GambleContainer = Prefabs.Node(gamble, "GambleContainer");
            Transform container = gamble.GambleContainer.transform;
            gamble.PickRedButton = Prefabs.Child<tk2dUIItem>(container, "PickRed");
            gamble.PickBlackButton = Prefabs.Child<tk2dUIItem>(container, "PickBlack");
            gamble.PickHeartButton = Prefabs.Child<tk2dUIItem>(container, "PickHeart");
            gamble.PickDiamondButton = Prefabs.Child<tk2dUIItem>(container, "PickDiamond");
            gamble.PickClubButton = Prefabs.Child<tk2dUIItem>(container, "PickClub");
            gamble.PickSpadeButton = Prefabs.Child<tk2dUIItem>(container, "PickSpade");
            gamble.PickWinningsButton = Prefabs.Child<tk2dUIItem>(container, "Collect");
            gamble.AmountToRiskLabel = Prefabs.Child<tk2dTextMesh>(container, "AmountToRisk");
            gamble.ColorWinLabel = Prefabs.Child<tk2dTextMesh>(container, "ColorWin");
            gamble.SuitWinLabel = Prefabs.Child<tk2dTextMesh>(container, "SuitWin");
            gamble.CardBack = Prefabs.Node(container, "CardBack");
            gamble.CardFlipAnimation = Art("CardFlip");
            gamble.WinSprite = Art("GambleWin");
            gamble.LoseSprite = Art("GambleLose");
            gamble.lastClubSprite = Art("LastClub");
            gamble.lastSpadeSprite = Art("LastSpade");
            gamble.lastHeartSprite = Art("LastHeart");
            gamble.lastDiamondSprite = Art("LastDiamond");
            gamble.revealedClubSprite = Art("RevealedClub");
            gamble.revealedSpadeSprite = Art("RevealedSpade");
            gamble.revealedHeartSprite = Art("RevealedHeart");
            gamble.revealedDiamondSprite = Art("RevealedDiamond");
            // Three win sounds: the third win in a row collects by itself.
            gamble.WinSounds = new List<AudioClip> { Sound("GambleWin1"), Sound("GambleWin2"), Sound("GambleWin3") };
            gamble.ImmediateLoseSound = Sound("GambleLoseSting");
            gamble.LoseSound = Sound("GambleLose");
            gamble.GambleMusic = Sound("GambleMusic");
            gamble.CreditsRollup = Sound("CreditsRollup");
        }

        /// <summary>
        /// The background (100 units wide) and the far layer, scrolling from the start.
        /// </summary>
        private static void AddScrollingBackground(SimpleMachineRoot root)
        {
            ScrollingBackgroundView background = Prefabs.Child<ScrollingBackgroundView>(root, "Background");
            background.BackgroundSource = Prefabs.Node(background, "BackgroundSource");
            // The renderer's bounds give the background its 100 by 60 size, and they are set
            // before InitSeamlessBackground runs.
            background.BackgroundSource.AddComponent<Renderer>().bounds = new Bounds(Vector3.zero, new Vector3(100f, 60f, 0f));
            background.FarBackground = Prefabs.Node(background, "FarBackground");
            // The near layer moves 2 units per update and the far layer 0.5, four times slower.
            background.BackgroundMoveDistanceOnUpdate = 2f;
            background.FarBackgroundMoveDistanceOnUpdate = 0.5f;
            background.FarBackgroundRightLimitX = -40f;
            // This call comes last, once both layers, their distances and the far limit are set.
            background.InitSeamlessBackground(background.transform);
        }

        private static GameObject Art(string name)
        {
            // The as cast gives null when the asset at the path is not a GameObject.
            return Resources.Load(Folder + name) as GameObject;
        }

        private static AudioClip Sound(string name)
        {
            // Clips are loaded from Audio/, the same folder SlotsAudioManager loads its sounds
            // from.
            return Resources.Load("Audio/" + name) as AudioClip;
        }
    }
}
