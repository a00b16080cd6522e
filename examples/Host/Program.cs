using System;
using System.Collections.Generic;
using System.IO;
using Engine;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: does Unity's part for one screen. It loads the game data from 002_part/Resources,
    /// creates the user, builds the screen, clicks what the arguments say and prints what shows.
    /// </summary>
    public static class Program
    {
        private const string DeviceId = "host-device";
        private const string NetworkId = "host-network-id";

        private static UILogic ui;
        private static DialogView shown;
        private static bool respinCounterShown;

        public static int Main(string[] args)
        {
            int stars = 0;
            int spins = 5;
            bool machine = args.Length >= 2 && args[0] == "machine" && (args.Length < 3 || int.TryParse(args[2], out spins))
                && (args.Length < 4 || args[3] == "red" || args[3] == "black" || args[3] == "collect");
            List<int> picks = new List<int>();
            bool pick2 = args.Length >= 3 && args[0] == "pick2";
            for (int i = 2; pick2 && i < args.Length; i++)
            {
                int pick;
                pick2 = int.TryParse(args[i], out pick) && pick >= 1;
                picks.Add(pick);
            }
            bool rateApp = args.Length == 2 && (args[0] == "rateapp" || args[0] == "rateapp2") && int.TryParse(args[1], out stars) && stars >= 1 && stars <= 5;
            if (!machine && !pick2 && !rateApp)
            {
                Console.WriteLine("usage: Host rateapp <stars 1-5> | rateapp2 <stars 1-5> | machine <workbook> [spins] [red|black|collect] | pick2 <workbook> <pick 1..n>...");
                return 2;
            }

            string resources = FindResources();
            Start(resources);
            ui = Prefabs.BuildUI();
            ui.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits);

            if (machine)
            {
                Machine(Path.Combine(resources, args[1]), spins, args.Length > 3 ? args[3] : null);
            }
            else if (pick2)
            {
                if (!Pick2(resources, Path.Combine(resources, args[1]), picks))
                {
                    return 2;
                }
            }
            else if (args[0] == "rateapp")
            {
                RateApp(stars);
            }
            else
            {
                RateApp2(stars);
            }

            User user = UserManager.Instance.User;
            Console.WriteLine("Credits: " + ui.CurrentSlotMachineUI.CreditsDisplay.text + " (user " + user.Credits + ")");
            DateTime? rated = user.GetDate("LastRatingDate" + PlatformConstants.GAME_VERSION);
            Console.WriteLine("Rating date: " + (rated.HasValue ? rated.Value.ToString("u") : "none"));
            Console.WriteLine("Snowplow queue: " + SnowplowQueue());
            return FrameRunner.Exceptions.Count == 0 ? 0 : 1;
        }

        /// <summary>
        /// Loads the game data and the saved player, or creates one, as the game's loading scene does.
        /// </summary>
        public static void Start(string resources)
        {
            using (Stream stream = File.OpenRead(Path.Combine(resources, "GameConfig.xls")))
            {
                GameConfig.Instance = new GameConfig(stream);
            }
            using (Stream stream = File.OpenRead(Path.Combine(resources, "Bundle.xls")))
            {
                UserManager.Instance.Experiments = new BundleConfig(stream).Experiments;
            }
            using (Stream stream = File.OpenRead(Path.Combine(resources, "Strings.xls")))
            {
                GameStringsUtil.Load(stream);
            }
            using (Stream stream = File.OpenRead(Path.Combine(resources, "PlatformConfig.xls")))
            {
                PlatformConstants.LoadConfigs(stream);
            }

            // The player saved by an earlier run comes back; there is a new one only when none was saved.
            User user = UserManager.Instance.LoadUser(DeviceId) ?? UserManager.Instance.CreateUser(DeviceId);
            RocketAmplitude.Instance.DeviceId = DeviceId;
            // The game server would answer with the player's network id; then the menu scene sets up
            // the analytics tracker for the user.
            Astro.RocketNetwork.Id = NetworkId;
            PivStatManager.Instance.Init(user.UserID);
            Prefabs.Register();
        }

        /// <summary>
        /// The analytics events queued by the Snowplow emitter: its file and how many wait there
        /// (from earlier runs too, as nothing is sent).
        /// </summary>
        private static string SnowplowQueue()
        {
            string path = Path.Combine(Application.persistentDataPath, "snowplow_events.db");
            return path + " (" + (File.Exists(path) ? File.ReadAllLines(path).Length : 0) + " events waiting)";
        }

        /// <summary>
        /// The first version: the star dialog, then the store request for four or five stars and
        /// the feedback email for fewer, as the game's rate-app flow wires them.
        /// </summary>
        private static void RateApp(int stars)
        {
            RateAppDialog dialog = ui.DialogManager.CreateAndQueueDialog<RateAppDialog>("RateAppDialog", false, Prefabs.Folder);
            dialog.Init("host");
            dialog.OnStar += rating =>
            {
                if (rating >= 4)
                {
                    RateAppRequest request = ui.DialogManager.CreateAndQueueDialog<RateAppRequest>("RateAppRequest", false, Prefabs.Folder);
                    request.OnOKButton += () => Util.OpenURL(PlatformConstants.GetConfig<RateAppConfig>().Url);
                }
                else
                {
                    RateAppFeedback feedback = ui.DialogManager.CreateAndQueueDialog<RateAppFeedback>("RateAppFeedback", false, Prefabs.Folder);
                    feedback.OnOKButton += () => UserManager.Instance.InvokeSupportEmail("RateApp", null);
                }
            };
            Run();

            Click("star " + stars, dialog.StarButton[stars - 1]);
            if (stars >= 4)
            {
                Click("OK", ((RateAppRequest)shown).OKButton);
            }
            else
            {
                Click("OK", ((RateAppFeedback)shown).OKButton);
            }
        }

        /// <summary>
        /// The second version, offered after a big win to a player installed long enough and at the
        /// configured level.
        /// </summary>
        private static void RateApp2(int stars)
        {
            RateAppConfig config = PlatformConstants.GetConfig<RateAppConfig>();
            User user = UserManager.Instance.User;
            user.Stats.InstallDate = DateTime.UtcNow.AddDays(-config.Days);
            user.Exp = GameConfig.Instance.Levels.Find(l => l.LevelNum == config.UserLevel).RequiredExp;
            Console.WriteLine("Player: level " + user.Level.LevelNum + ", installed " + config.Days + " days ago");

            bool shouldShow = RateAppDialogV2.ShouldShow(config.BigWinMultiplier);
            Console.WriteLine("ShouldShow after a " + config.BigWinMultiplier + "x win: " + shouldShow);
            if (!shouldShow)
            {
                return;
            }

            RateAppDialogV2 dialog = ui.DialogManager.CreateAndQueueDialog<RateAppDialogV2>("RateAppDialog_Step1", false, Prefabs.Folder);
            dialog.Init("bigWin");
            Run();

            Click("submit", dialog.SubmitButton);
            Click("star " + stars, dialog.StarButtons[stars - 1]);
            Click("submit", dialog.SubmitButton);
            if (stars >= 4)
            {
                Click("accept", ((RateAppDialogV2FiveStar)shown).AcceptButton);
                Click("OK", ((GenericDialog)shown).OKButton);
            }
            else
            {
                Click("send email", ((RateAppDialogV2LowStar)shown).SendEmailButton);
            }
        }

        /// <summary>
        /// The machine screen for a slot workbook: the racing contender chosen first when the machine
        /// races, then the spins clicked one by one, each printed as it stops (the reels, the win, the
        /// random wild multiplier) and once it has played out (the views' texts and the credits). The
        /// first win the gamble button shows for is gambled on the colour given, or collected.
        /// </summary>
        private static void Machine(string workbook, int spins, string gamble)
        {
            SlotConfig config;
            using (Stream stream = File.OpenRead(workbook))
            {
                config = new SlotConfig(stream);
            }
            SimpleMachineRoot root = MachineScreen.Build(new SlotMachine(config), ui);
            SimpleMachineView view = root.MachineView;
            SlotMachineUI bar = ui.CurrentSlotMachineUI;
            Console.WriteLine("Machine " + config.Name + ": bet " + bar.BetDisplay.text + ", credits " + bar.CreditsDisplay.text);
            view.OnSpinStoppedReceiver += PrintStop;
            Run();

            RacingFeatureDialogView racing = view.GetComponent<RacingFeatureDialogView>();
            RedBlackGambleFeatureView gambleView = view.GetComponentInChildren<RedBlackGambleFeatureView>();
            for (int i = 1; i <= spins; i++)
            {
                // Each race starts with the player's pick of a contender.
                if (racing != null && racing.ChooseContenderDialog.activeSelf)
                {
                    Console.WriteLine("  contenders: " + string.Join(", ", racing.ContenderNamesTxt.ConvertAll(t => t.text)));
                    Click("contender 1", racing.ContenderSelections[0]);
                    Click("place bet", racing.BetSelectedBtn);
                }
                Click("spin " + i, bar.BottomUIOverride.SpinButton);
                PrintViews(root);
                if (racing != null && racing.EndGoalReachedDialog.activeSelf)
                {
                    Click("collect", racing.CollectBtn);
                }
                if (gamble != null && gambleView != null && gambleView.GambleButton.gameObject.activeSelf)
                {
                    Click("gamble", gambleView.GambleButton);
                    Console.WriteLine("  at risk " + gambleView.AmountToRiskLabel.text + ", colour pays " + gambleView.ColorWinLabel.text + ", suit pays " + gambleView.SuitWinLabel.text
                        + "; credits " + bar.CreditsDisplay.text);
                    if (gamble != "collect")
                    {
                        Click(gamble, gamble == "red" ? gambleView.PickRedButton : gambleView.PickBlackButton);
                        Console.WriteLine("  " + (gambleView.GambleContainer.activeSelf ? "won: at risk " + gambleView.AmountToRiskLabel.text : "lost"));
                    }
                    if (gambleView.GambleContainer.activeSelf)
                    {
                        Click("collect", gambleView.PickWinningsButton);
                    }
                    Console.WriteLine("  credits " + bar.CreditsDisplay.text);
                    gamble = null;
                }
            }
        }

        /// <summary>
        /// The pick-random-2 bonus of the Derby machine (DerbyMachine.xls), from a bonus workbook:
        /// the bonus screen shows, the bonus is spun, and the horseshoes are picked in the order
        /// given, each printed with what it reveals and the journey total; once the round ends, what
        /// it paid and the screen it went back to.
        /// </summary>
        private static bool Pick2(string resources, string workbook, List<int> picks)
        {
            PickRandom2Config config = MachineConfig.LoadBonusConfigBasedOnName(workbook) as PickRandom2Config;
            if (config == null)
            {
                Console.WriteLine(workbook + " is not a PickRandom2 bonus workbook");
                return false;
            }
            SlotConfig derby;
            using (Stream stream = File.OpenRead(Path.Combine(resources, "DerbyMachine.xls")))
            {
                derby = new SlotConfig(stream);
            }
            SimpleMachineRoot root = MachineScreen.Build(new SlotMachine(derby), ui);
            SimplePickRandom2Machine bonus = MachineScreen.BuildPick2(new PickRandom2BonusMachine(config), root);
            User user = UserManager.Instance.User;
            double credits = user.Credits;
            Console.WriteLine("Bonus " + config.Name + " of " + derby.Name + ": bet " + user.BetAmount + ", credits " + credits + ", " + bonus.PickableItems.Length + " horseshoes");
            Run();

            root.MachineView.gameObject.SetActive(false);
            bonus.gameObject.SetActive(true);
            Run();
            bonus.DoSpin(new FeatureActionResult { CurrentView = root.MachineView });
            Run();

            List<tk2dTextMesh> seen = new List<tk2dTextMesh>();
            foreach (int pick in picks)
            {
                tk2dUIItem horseshoe = pick <= bonus.PickableItems.Length ? bonus.PickableItems[pick - 1] : null;
                Console.WriteLine("> pick horseshoe " + pick);
                // The reveal shows at the click; the end of the round clears it away.
                if (!bonus.gameObject.activeInHierarchy || horseshoe == null || !horseshoe.SimulateClick())
                {
                    Console.WriteLine("  (the pick did not land)");
                    continue;
                }
                foreach (tk2dTextMesh label in root.GetComponentsInChildren<tk2dTextMesh>())
                {
                    if (label.name == "Label" && !seen.Contains(label))
                    {
                        seen.Add(label);
                        Console.WriteLine("  reveals " + label.transform.parent.name + " " + label.text);
                    }
                }
                // The journey total counts up after the reveal, as the frames run.
                Run();
                Console.WriteLine("  journey total " + bonus.MultiplierTotalDisplay.TextField.text + "x the bet");
            }

            if (bonus.gameObject.activeInHierarchy)
            {
                Console.WriteLine("The round waits for more picks");
                return true;
            }
            Console.WriteLine("Round over: win " + ui.CurrentSlotMachineUI.WinDisplay.text + ", credits paid " + (user.Credits - credits)
                + ", journey total left " + user.GetResource("JourneyTotalWin").Count + "; back on " + (root.MachineView.gameObject.activeSelf ? "the machine view" : "?"));
            return true;
        }

        /// <summary>
        /// A spin as its reels stop: the stops, the rows, what it won and the multiplier shown.
        /// </summary>
        private static void PrintStop(Spin spin)
        {
            SimpleMachineView view = UnityEngine.Object.FindObjectOfType<SimpleMachineView>();
            Console.WriteLine("  stops " + string.Join(",", spin.Result.FinalPositions));
            for (int row = 0; row < view.Reels[0].VisibleSymbolHeight; row++)
            {
                Console.WriteLine("  | " + string.Join(" ", view.Reels.ConvertAll(r => r.GetSymbolAtIndex(row).CurrentSpriteName)));
            }
            Console.WriteLine("  won: " + (spin.Result.Winnings.Count == 0 ? "nothing"
                : string.Join(", ", spin.AllWinnings().ConvertAll(r => r.Count + " " + r.Name))) + (spin.KeepGoing ? " (respin follows)" : ""));
            // The respins play on by themselves: the counter is seen as each stops. The stop that ends
            // them closes it: it slides off, so it counts as closed.
            RespinCounterDialog counter = spin.KeepGoing ? ui.DialogManager.Current as RespinCounterDialog : null;
            if ((object)counter != null || respinCounterShown)
            {
                Console.WriteLine("  respin counter " + ((object)counter != null ? counter.RewardTextMiddle.text : "closed"));
                respinCounterShown = (object)counter != null;
            }
            RandomWildMultiplierFeatureView wild = view.GetComponent<RandomWildMultiplierFeatureView>();
            if (wild is RandomWildSymbolMultiplierFeatureView)
            {
                foreach (SimpleReelView reel in view.Reels)
                {
                    foreach (tk2dTextMesh overlay in reel.SymbolHolder.GetComponentsInChildren<tk2dTextMesh>())
                    {
                        Console.WriteLine("  wild multiplier " + overlay.text + " on " + reel.name + " row " + (1 - (int)overlay.transform.parent.localPosition.y));
                    }
                }
            }
            else if (wild != null && wild.ActiveState.activeSelf)
            {
                Console.WriteLine("  wild multiplier " + wild.MultiplierTextField.text);
            }
        }

        /// <summary>
        /// The screen once the spin has played out: the bar, the race, the gamble button, the
        /// background and the progressive meters.
        /// </summary>
        private static void PrintViews(SimpleMachineRoot root)
        {
            SlotMachineUI bar = ui.CurrentSlotMachineUI;
            Console.WriteLine("  win " + bar.WinDisplay.text + ", credits " + bar.CreditsDisplay.text + " (user " + UserManager.Instance.User.Credits + ")");
            RacingFeatureView track = root.MachineView.GetComponent<RacingFeatureView>();
            if (track != null)
            {
                RacingFeatureDialogView racing = root.MachineView.GetComponent<RacingFeatureDialogView>();
                RacingTimerFeatureView timer = root.MachineView.GetComponent<RacingTimerFeatureView>();
                Console.WriteLine("  race: " + string.Join(" ", track.ContenderDistanceTexts.ConvertAll(t => t.text)) + ", timer " + timer.TimerText.text);
                if (racing.EndGoalReachedDialog.activeSelf)
                {
                    Console.WriteLine("  finished " + racing.GoalWinPlacementTxt.text + ", prize " + racing.EndGoalReachedDialog.GetComponent<CreditAmountTarget>().TextField.text
                        + ", time " + timer.FinalRaceTimer.text + (timer.NewRecord.activeSelf ? " (new record)" : "") + ", best " + timer.BestTimeText.text);
                }
            }
            RedBlackGambleFeatureView gamble = root.MachineView.GetComponentInChildren<RedBlackGambleFeatureView>();
            if (gamble != null && gamble.GambleButton.gameObject.activeSelf)
            {
                Console.WriteLine("  [gamble]");
            }
            ScrollingBackgroundView background = root.GetComponentInChildren<ScrollingBackgroundView>();
            if (background != null)
            {
                Console.WriteLine("  background at " + background.BackgroundSource.transform.localPosition.x + ", far " + background.FarBackground.transform.localPosition.x);
            }
            foreach (SingleProgMeterUpdater meter in root.GetComponentsInChildren<SingleProgMeterUpdater>())
            {
                Console.WriteLine("  progressive " + meter.ID + ": " + meter.TextAsset.text);
            }
        }

        private static void Click(string what, tk2dUIItem button)
        {
            Console.WriteLine("> click " + what);
            if (!button.SimulateClick())
            {
                Console.WriteLine("  (the click did not land)");
            }
            Run();
        }

        /// <summary>
        /// Runs frames until the screen settles, then prints the dialog on show when it changed.
        /// </summary>
        private static void Run()
        {
            FrameRunner.RunUntilIdle();
            DialogView current = ui.DialogManager.Current;
            // Compared as references: a closed dialog is destroyed, and Unity's == takes that for null.
            if (ReferenceEquals(current, shown))
            {
                if ((object)current != null)
                {
                    PrintStars(current);
                }
                return;
            }

            if ((object)shown != null)
            {
                Console.WriteLine("Closed dialog " + shown.name);
            }
            shown = current;
            if ((object)current == null)
            {
                return;
            }

            Console.WriteLine("Opened dialog " + current.name);
            foreach (tk2dTextMesh text in current.GetComponentsInChildren<tk2dTextMesh>())
            {
                Console.WriteLine("  " + text.name + ": " + text.text);
            }
            foreach (tk2dUIItem button in current.GetComponentsInChildren<tk2dUIItem>())
            {
                Console.WriteLine("  [" + button.name + "]");
            }
            PrintStars(current);
        }

        private static void PrintStars(DialogView dialog)
        {
            RateAppDialogV2 v2 = dialog as RateAppDialogV2;
            if (v2 != null)
            {
                Console.WriteLine("  stars: " + string.Join(" ", v2.StarImages.ConvertAll(s => s.CurrentSpriteName))
                    + "; submit: " + v2.SubmitButtonImage.CurrentSpriteName);
            }
        }

        /// <summary>
        /// 002_part/Resources of the repository the host runs in.
        /// </summary>
        private static string FindResources()
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "002_part", "Resources");
                if (Directory.Exists(path))
                {
                    return path;
                }
            }
            throw new DirectoryNotFoundException("002_part/Resources not found above " + AppContext.BaseDirectory);
        }
    }
}
