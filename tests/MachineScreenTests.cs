using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Engine;
using Host;
using UnityEngine;
using Xunit;
using ZallaTix;
using static Tests.Workbook;

namespace Tests
{
	/// <summary>
	/// The machine screen's views on the Unity stand-ins, around the engine's spins: the host's
	/// machine screen built for SlotWorkbook's machine (A B C S W X strips, A pays 10 a line, bet 1).
	/// </summary>
	[Collection("GameConfig")]
	public class MachineScreenTests
	{
		private readonly UILogic ui;
		private readonly User user;
		private SimpleMachineRoot root;

		public MachineScreenTests()
		{
			FrameRunner.Reset();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			SlotWorkbook.Player();
			UserManager.Instance.Experiments = new List<Experiment>();
			user = UserManager.Instance.CreateUser("test-device");
			user.Credits = 1000;
			RedBlackGambleFeatureConfigValues.MachineSpecificMaxGamble = null;
			StatsManager.Instance.HeartbeatStats.Clear();
			Prefabs.Register();
			ui = Prefabs.BuildUI();
		}

		private SimpleMachineView Screen(Workbook workbook)
		{
			var config = new SlotConfig(workbook.Sheet("Rewards", Row("Symbol", "Type", "Count", "RewardType", "Amount"), Row("A", "Line", 3, "Credits", 10)).ToStream());
			root = MachineScreen.Build(new SlotMachine(config), ui);
			FrameRunner.RunUntilIdle();
			return root.MachineView;
		}

		/// <summary>
		/// One spin stopping at these centre-row positions (0 shows A, 1 B, 4 W), played out.
		/// </summary>
		private void Spin(params int[] stops)
		{
			root.ForceAutospin(stops.ToList());
			FrameRunner.RunUntilIdle();
		}

		private static void Click(tk2dUIItem button)
		{
			Assert.True(button.SimulateClick());
			FrameRunner.RunUntilIdle();
		}

		/// <summary>
		/// The racing timer's stopwatch runs on the wall clock: this moves it on by seconds, as
		/// waiting would, unless it is paused.
		/// </summary>
		private static void MoveClock(RacingTimerFeatureView timer, double seconds)
		{
			Stopwatch watch = Watch(timer);
			if (watch.IsRunning)
			{
				Elapsed.SetValue(watch, (long)Elapsed.GetValue(watch) + (long)(seconds * Stopwatch.Frequency));
			}
		}

		/// <summary>
		/// Stops the racing timer's stopwatch at exactly these seconds, as its pause would: the
		/// time it shows then holds, with no wall-clock time added.
		/// </summary>
		private static void StopClockAt(RacingTimerFeatureView timer, double seconds)
		{
			Stopwatch watch = Watch(timer);
			watch.Stop();
			Elapsed.SetValue(watch, (long)Math.Round(seconds * Stopwatch.Frequency));
		}

		private static readonly FieldInfo Elapsed = typeof(Stopwatch).GetField("_elapsed", BindingFlags.Instance | BindingFlags.NonPublic);

		private static Stopwatch Watch(RacingTimerFeatureView timer)
		{
			return (Stopwatch)typeof(RacingTimerFeatureView).GetField("timer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(timer);
		}

		// A pick-random-2 bonus of credits 2 and 5 and an end (or continue) pick, finishing on its second credit pick.
		private static PickRandom2BonusMachine Shoes(string third = "EndBonus")
		{
			return new PickRandom2BonusMachine(new PickRandom2Config(new Workbook()
				.Sheet("Machine", Row("Name", "Shoes"), Row("MachineType", "PickRandom2"), Row("MinimumPicks", 1), Row("NumberFailPicksEndBonus", 1),
					Row("EndResource", "EndBonus"), Row("ContinueResource", "Continue"), Row("FinishGoal", 2), Row("FinishReward", 2))
				.Sheet("Results", Row("Resource", "Amount", "Scale", "Weight"), Row("Credits", 2, true, 1), Row("Credits", 5, true, 1), Row(third, 0, false, 1))
				.ToStream()));
		}

		[Fact]
		public void PickRandom2ScreenRevealsTheWinningsInOrderAndPaysTheJourneyTotal()
		{
			// The main machine's FTUE seeds drive the bonus's draws: seed 2 finishes on its second
			// credit pick, seed 1 loses on its second pick.
			Screen(SlotWorkbook.Machine().Sheet("Seeds", Row(2), Row(1)));
			var pick = Shoes();
			SimplePickRandom2Machine bonus = MachineScreen.BuildPick2(pick, root);
			Assert.Throws<InvalidOperationException>(() => bonus.Init(root.MachineView.Machine, root));

			foreach (uint seed in new uint[] { 2, 1 })
			{
				Queue<Resource> unpicked;
				List<Resource> draws = pick.BuildWinnings(1, out unpicked, new LCG(seed)).ToList();
				double credits = user.Credits;
				root.MachineView.gameObject.SetActive(false);
				bonus.gameObject.SetActive(true);
				FrameRunner.RunUntilIdle();
				bonus.DoSpin(new FeatureActionResult { CurrentView = root.MachineView });

				var reveals = new List<string>();
				var totals = new List<string>();
				foreach (tk2dUIItem horseshoe in bonus.PickableItems.Take(draws.Count(d => !d.Name.Contains("Finish"))))
				{
					Assert.True(horseshoe.SimulateClick());
					reveals.Add(string.Join(",", root.GetComponentsInChildren<tk2dTextMesh>().Where(t => t.name == "Label").Select(t => t.transform.parent.name + " " + t.text)));
					// The total counts up after the reveal, as the frames run.
					FrameRunner.RunUntilIdle();
					totals.Add(bonus.MultiplierTotalDisplay.TextField.text);
				}
				FrameRunner.RunUntilIdle();

				if (seed == 2)
				{
					// 5 and 2, then the finish pays the 7 again: the last pick's count-up shows the whole 14.
					Assert.Equal(new[] { "Win 5x", "Win 5x,Win 2x" }, reveals);
					Assert.Equal(new[] { "5", "14" }, totals);
				}
				else
				{
					Assert.Equal(new[] { "Win 2x", "Win 2x,Lose 0x" }, reveals);
					Assert.Equal(new[] { "2", "2" }, totals);
				}
				double total = draws.Sum(d => d.Count);
				Assert.Equal(credits + total, user.Credits);
				Assert.Equal(total.ToString(), ui.CurrentSlotMachineUI.WinDisplay.text);
				Assert.Equal(0, user.GetResource("JourneyTotalWin").Count);
				Assert.False(bonus.gameObject.activeSelf);
				Assert.True(root.MachineView.gameObject.activeSelf);
			}
		}

		[Fact]
		public void PickRandom2ChainedStageEndsShowingTheJourneyTotal()
		{
			// Seed 2 wins 5 and 2 and finishes with 7 (14 in all) on top of the stage before's 5;
			// seed 1 wins 2 and draws the continue.
			Screen(SlotWorkbook.Machine().Sheet("Seeds", Row(2), Row(1)));
			SimplePickRandom2Machine bonus = MachineScreen.BuildPick2(Shoes("Continue"), root);
			bonus.OnIdle = () => { };
			user.SetResource("JourneyTotalWin", 5.0);
			foreach (int round in new[] { 1, 2 })
			{
				root.MachineView.gameObject.SetActive(false);
				bonus.gameObject.SetActive(true);
				FrameRunner.RunUntilIdle();
				bonus.DoSpin(new FeatureActionResult { CurrentView = root.MachineView });
				foreach (tk2dUIItem horseshoe in bonus.PickableItems.Take(2))
				{
					Assert.True(horseshoe.SimulateClick());
					FrameRunner.RunUntilIdle();
				}
				if (round == 1)
				{
					Assert.Equal("19", bonus.MultiplierTotalDisplay.TextField.text);
				}
			}

			// No next transition is set: the continue exits the bonus as an end does, with no autospin.
			Assert.False(root.IsAutospinning);
			Assert.Same(root.MachineView.Machine, root.LastMachine);
			Assert.Empty(FrameRunner.Exceptions);
		}

		[Fact]
		public void RandomWildMultiplierViewsShowASpinsMultiplierAndHideOtherwise()
		{
			var shown = new List<string>();
			SimpleMachineView view = Screen(SlotWorkbook.Machine().Sheet("RandomWildMultiplierOptions", Row("Multiplier", "Weight"), Row(3, 1)));
			var wild = view.GetComponent<RandomWildMultiplierFeatureView>();
			view.OnSpinStoppedReceiver += s => shown.Add(wild.ActiveState.activeSelf && wild.MultiplierTextField.gameObject.activeSelf ? wild.MultiplierTextField.text : "-");

			Spin(4, 0, 0);
			Assert.False(wild.ActiveState.activeSelf);
			Spin(1, 1, 1);

			// W A A pays the A line times 3; the label shows for its EndDelay, then hides.
			Assert.Equal(new[] { "x 3", "-" }, shown);
			Assert.Equal(1000 - 2 + 30, user.Credits);

			FrameRunner.Reset();
			view = Screen(SlotWorkbook.Machine().Sheet("RandomWildSymbMultiplierOptions", Row("Multiplier", "Weight"), Row(2, 1)));
			var overlays = new List<string>();
			view.OnSpinStoppedReceiver += s => overlays.Add(string.Join(",", view.Reels.SelectMany(r => r.SymbolHolder.GetComponentsInChildren<tk2dTextMesh>()).Select(t => t.text + "@" + t.transform.parent.localPosition.y)));

			Spin(4, 0, 0);
			Assert.Empty(view.Reels[0].SymbolHolder.GetComponentsInChildren<tk2dTextMesh>());
			Spin(1, 1, 1);

			// Only the wild in the winning line (reel 1, middle row) carries a multiplier.
			Assert.Equal(new[] { "x 2@-1", "" }, overlays);
			Assert.Equal(1028 - 2 + 20, user.Credits);
		}

		[Fact]
		public void RacingDialogChoosesAContenderRunsTheRaceOnSpinsAndShowsThePlacement()
		{
			user.SetResource("Pharaoh_BestTime", 20.25);
			Func<Workbook> racing = () => SlotWorkbook.Machine().Sheet("Racing",
				Row("Contenders", "MoveMin", "MoveMax", "MaxSep", "BoostMin", "BoostMax", "SmallMin", "SmallMax", "SmallFreq", "MediumMin", "MediumMax",
					"MediumFreq", "First", "Second", "Third", "Variance", "Finish", "Overlap", "LeastSpins"),
				Row(3, 10, 12, 100, 0, 0, 1, 2, 100, 1, 2, 100, 5, 3, 2, 1, 10, false, 1));
			SimpleMachineView view = Screen(racing());
			var dialog = view.GetComponent<RacingFeatureDialogView>();
			var timer = view.GetComponent<RacingTimerFeatureView>();
			RacingFeature race = view.Machine.GetFeature<RacingFeature>();
			tk2dUIItem spinButton = ui.CurrentSlotMachineUI.BottomUIOverride.SpinButton;
			Assert.Equal("00:20:25", timer.BestTimeText.text);

			Assert.True(dialog.ChooseContenderDialog.activeSelf);
			Assert.Equal(3, dialog.ContenderNamesTxt.Select(t => t.text).Distinct().Count());
			Assert.False(spinButton.SimulateClick());

			Click(dialog.ContenderSelections[1]);
			Assert.Same(race.RacingContenders[1], race.ChosenContender);
			Assert.True(dialog.PlaceBetDialog.activeSelf);
			Click(dialog.BetSelectedBtn);
			Assert.False(dialog.ChooseContenderDialog.activeSelf);
			// Each race's timer stops at raceTime at the spin's start; the timer keeps it as a float a
			// hair below it.
			double raceTime = 12.33;
			view.OnSpinStartReceiver += s => StopClockAt(timer, raceTime);

			// Contenders move 10 or 11 a spin: the first spin crosses the finish line.
			Click(spinButton);
			int placement = race.ChosenContender.Placement;
			Assert.True(dialog.EndGoalReachedDialog.activeSelf);
			Assert.Equal(new[] { "1st", "2nd", "3rd" }[placement], dialog.GoalWinPlacementTxt.text);
			Assert.Equal(Enumerable.Range(0, 3).Select(i => i == placement), new[] { dialog.GoalPlace1st, dialog.GoalPlace2nd, dialog.GoalPlace3rd }.Select(g => g.activeSelf));
			Assert.Equal(race.ChosenContender.PlacementRewardAmount.ToString("n0"), dialog.EndGoalReachedDialog.GetComponent<CreditAmountTarget>().TextField.text);
			Assert.Equal(race.RacingContenders.Select((c, i) => c.CurrentDistance + (i == 1 ? " *" : "")), view.GetComponent<RacingFeatureView>().ContenderDistanceTexts.Select(t => t.text));

			// The timer ended with the race: its final time, a record shown in the same hundredths,
			// the 0-30 s bracket's 2x bet paid and on the credits meter.
			Assert.Equal("00:12:33", timer.FinalRaceTimer.text);
			Assert.True(timer.NewRecord.activeSelf);
			Assert.Equal("00:12:33", timer.BestTimeText.text);
			Assert.Equal(2, StatsManager.Instance.HeartbeatStats["Inflow/Pharaoh- HorseRacingTimer"]);
			Assert.Equal(user.Credits.ToString("n0"), ui.CurrentSlotMachineUI.CreditsDisplay.text);

			Click(dialog.CollectBtn);
			Assert.True(dialog.ChooseContenderDialog.activeSelf);
			Assert.False(dialog.EndGoalReachedDialog.activeSelf);

			// A second race at a bet of 5: the dialog shows its own prize, the brackets what bet 5 pays.
			ui.CurrentSlotMachineUI.Bets.Add(new Bet { BetAmount = 5, MinLevel = 1 });
			Click(dialog.ContenderSelections[1]);
			Click(dialog.BetIncreaseBtn);
			Assert.Equal("5", dialog.BetAmountTxt.text);
			Click(dialog.BetSelectedBtn);
			raceTime = 12.29;
			Click(spinButton);
			Assert.True(dialog.EndGoalReachedDialog.activeSelf);
			Assert.Equal(race.ChosenContender.PlacementRewardAmount.ToString("n0"), dialog.EndGoalReachedDialog.GetComponent<CreditAmountTarget>().TextField.text);
			Assert.Equal(new[] { "10", "5" }, timer.RewardMultipliersPerBracket.Select(t => t.text));
			Assert.Equal(2 + 10, StatsManager.Instance.HeartbeatStats["Inflow/Pharaoh- HorseRacingTimer"]);
			Assert.Equal(user.Credits.ToString("n0"), ui.CurrentSlotMachineUI.CreditsDisplay.text);
			Assert.Equal(new[] { "00:12:29", "00:12:29" }, new[] { timer.FinalRaceTimer.text, timer.BestTimeText.text });

			// The saved best reads the same at the next start.
			FrameRunner.Reset();
			Assert.Equal("00:12:29", Screen(racing()).GetComponent<RacingTimerFeatureView>().BestTimeText.text);
		}

		[Fact]
		public void RacingTimerPausesAfterTheIdleSecondsLateInAMinuteAndInTheRaceAfterOneThatEndedThere()
		{
			// The first race ends on its first spin, the second runs on.
			SimpleMachineView view = Screen(SlotWorkbook.Machine().Sheet("Racing",
				Row("Contenders", "MoveMin", "MoveMax", "MaxSep", "BoostMin", "BoostMax", "SmallMin", "SmallMax", "SmallFreq", "MediumMin", "MediumMax",
					"MediumFreq", "First", "Second", "Third", "Variance", "Finish", "Overlap", "LeastSpins"),
				Row(3, 10, 12, 100, 0, 0, 1, 2, 100, 1, 2, 100, 5, 3, 2, 1, 10, false, 1),
				Row(3, 10, 12, 100, 0, 0, 1, 2, 100, 1, 2, 100, 5, 3, 2, 1, 1000, false, 1)));
			var dialog = view.GetComponent<RacingFeatureDialogView>();
			var timer = view.GetComponent<RacingTimerFeatureView>();
			tk2dUIItem spinButton = ui.CurrentSlotMachineUI.BottomUIOverride.SpinButton;
			Action<double> wait = seconds =>
			{
				MoveClock(timer, seconds);
				FrameRunner.Step();
			};
			// Idle for 10 s the timer runs on; past 11 s it has paused, and 5 s later it still shows that time.
			Action<string> pausesAt = time =>
			{
				wait(10);
				Assert.False(timer.TimerText.text.StartsWith(time + ":"));
				wait(1);
				Assert.StartsWith(time + ":", timer.TimerText.text);
				wait(5);
				Assert.StartsWith(time + ":", timer.TimerText.text);
			};

			Click(dialog.ContenderSelections[1]);
			Click(dialog.BetSelectedBtn);
			SimpleMachineView.OnSpinStartBroadcast slow = s => MoveClock(timer, 51);
			view.OnSpinStartReceiver += slow;
			Click(spinButton);
			view.OnSpinStartReceiver -= slow;
			Assert.StartsWith("00:51:", timer.FinalRaceTimer.text);
			Click(dialog.CollectBtn);

			Click(dialog.ContenderSelections[1]);
			Click(dialog.BetSelectedBtn);
			Click(spinButton);
			pausesAt("00:11");

			// Spins 9 s apart keep it running up to a spin at 0:56; idle from there it pauses at 1:07.
			Click(spinButton);
			for (int i = 0; i < 5; i++)
			{
				wait(9);
				Click(spinButton);
			}
			Assert.StartsWith("00:56:", timer.TimerText.text);
			pausesAt("01:07");
		}

		[Fact]
		public void RedBlackGambleDoublesOnTheRightColourLosesOnTheWrongKeepsOnCollectWithinTheLimit()
		{
			RedBlackGambleFeatureConfigValues.MachineSpecificMaxGamble = new Dictionary<string, int> { { "Pharaoh", 4 } };
			SimpleMachineView view = Screen(SlotWorkbook.Machine());
			var gamble = view.GetComponentInChildren<RedBlackGambleFeatureView>();
			Assert.False(gamble.GambleButton.gameObject.activeSelf);

			// Each pick's card is the stand-in Random's next draw: suits 1-2 are black, 3-4 red.
			Func<bool, tk2dUIItem> pick = right =>
			{
				UnityEngine.Random.InitState(7);
				bool black = new System.Random(7).Next(1, 5) <= 2;
				return black == right ? gamble.PickBlackButton : gamble.PickRedButton;
			};
			var credits = new List<double>();
			foreach (string play in new[] { "right", "wrong", "collect", "cap", "none" })
			{
				Spin(0, 0, 0);
				if (play == "none")
				{
					Assert.False(gamble.GambleButton.gameObject.activeSelf);
					break;
				}
				Click(gamble.GambleButton);
				Assert.Equal(new[] { "10", "20", "40" }, new[] { gamble.AmountToRiskLabel, gamble.ColorWinLabel, gamble.SuitWinLabel }.Select(l => l.text));
				if (play == "cap")
				{
					// Three wins in a row collect by themselves; the win shows for less time than the container takes to close.
					gamble.WinStayTime = 0.5f;
					Click(pick(true));
					Click(pick(true));
					Assert.True(pick(true).SimulateClick());
					FrameRunner.RunFor(gamble.CardFlipSpeed + gamble.CardRevealSpeed + 0.75f);
					Assert.False(pick(true).SimulateClick());
					FrameRunner.RunUntilIdle();
				}
				else if (play != "collect")
				{
					Click(pick(play == "right"));
				}
				if (gamble.GambleContainer.activeSelf)
				{
					Click(gamble.PickWinningsButton);
				}
				Assert.False(gamble.GambleContainer.activeSelf);
				credits.Add(user.Credits);
			}

			// A win of 10 on a bet of 1: doubled to 20, lost, kept, doubled three times to 80 and paid once; the fifth win can't be gambled.
			Assert.Equal(new double[] { 1019, 1018, 1027, 1106 }, credits);
			Assert.Equal(1115, user.Credits);
			Assert.Equal("1,115", ui.CurrentSlotMachineUI.CreditsDisplay.text);
		}

		[Fact]
		public void RespinCounterShowsTheCountUpdatesItAndCompletesOnClose()
		{
			// An S on the window locks the middle reel for three turns: the trigger and two free respins, the last ending them.
			SimpleMachineView view = Screen(SlotWorkbook.Machine(Row("ShowRespinCounter", true)).Sheet("LockedReels",
				Row("Symbols", "Type", "Count", "IsFree", "ReelsToLock", "EndCondition", "SpinMin", "SpinMax"), Row("S", "Scatter", 1, true, "1", "spins", 3, 3)));
			var counts = new List<string>();
			bool completed = false;
			view.OnSpinStoppedReceiver += s =>
			{
				var counter = ui.DialogManager.Current as RespinCounterDialog;
				if ((object)counter != null && counts.Count == 0)
				{
					counter.OnComplete += (sender, e) => completed = true;
				}
				// A completed counter is on its way out: it slides off before it closes.
				counts.Add((object)counter != null && !completed ? counter.RewardTextMiddle.text : "-");
			};

			// The respins take the forced stops after the first, which show no S.
			root.ForceAutospin(new List<int> { 3, 0, 0 }, new List<int> { 0, 0, 0 }, new List<int> { 0, 0, 0 });
			FrameRunner.RunUntilIdle();

			Assert.Equal(new[] { "1", "2", "-" }, counts);
			Assert.Equal(1000 - 1 + 10 + 10, user.Credits);
			Assert.False(ui.ModalBG.activeSelf);
			Assert.True(completed);
			Assert.Null(ui.DialogManager.Current);
		}

		[Fact]
		public void ScrollingBackgroundWrapsAtItsLimitAndProgressiveMeterShowsTheRoundedValue()
		{
			Screen(SlotWorkbook.Machine(Row("BackgroundScene", "Desert")).Sheet("Progressives",
				Row("Level", "Scalable", "Reset", "Cap", "MinTime", "MaxTime", "MinBet"),
				Row(1, false, 1234567, 0, 1, 1, 0), Row(2, true, 1000, 9000, 10, 10, 5)));
			var background = root.GetComponentInChildren<ScrollingBackgroundView>();
			Transform[] copies = background.GetComponentsInChildren<Transform>().Where(t => t.name == "BackgroundSource").ToArray();
			Func<float[]> xs = () => copies.Select(c => c.localPosition.x).ToArray();

			// 100 wide, 2 a frame: copies 94 apart, and one at -188 or below jumps behind the last.
			Assert.Equal(new[] { 0f, 94f, 188f }, xs().Select(x => x + 2f * FrameRunner.FrameCount));
			FrameRunner.RunFrames(94 - FrameRunner.FrameCount);
			Assert.Equal(new[] { -188f, -94f, 0f }, xs());
			FrameRunner.Step();
			Assert.Equal(new[] { 94f, -96f, -2f }, xs());
			Assert.Equal(-40.5f, background.FarBackground.transform.localPosition.x);

			var meters = root.GetComponentsInChildren<SingleProgMeterUpdater>();
			Assert.Equal(new[] { "1,235K", "1K" }, meters.Select(m => m.TextAsset.text));
			meters[0].RoundToThousand = false;
			meters[0].RoundToMillion = true;
			user.SetBet(5, 0);
			FrameRunner.RunFor(1f);
			// At the scalable one's MinBet it grows its 9,000 cap over 10 seconds.
			Assert.Equal(new[] { "1M", "2K" }, meters.Select(m => m.TextAsset.text));
		}
	}
}
