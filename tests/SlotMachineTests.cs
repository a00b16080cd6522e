/*
 * Spins slot machines built from workbooks and checks what they pay, charge and record. Machine,
 * Player, Stops and Strip come from SlotWorkbook; NewMachine wraps a config in a plain
 * SlotMachine, and LineA adds a single reward of 10 credits for three A in a line. Stops fixes the
 * reels' stops for a spin, a bare SpinOptions lets them fall at random, and GetWinningsForStop
 * scores a set of stops without spinning. The sums below take Player to start at 1000 credits. The
 * class joins the GameConfig collection because its tests read and change GameConfig.Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.Config;
using Xunit;
using static Tests.SlotWorkbook;
using static Tests.Workbook;

namespace Tests
{
	[Collection("GameConfig")]
	public class SlotMachineTests
	{
		private static SlotMachine NewMachine(Workbook workbook)
		{
			return new SlotMachine(new SlotConfig(workbook.ToStream()));
		}

		private static Workbook LineA(params object[][] machineRows)
		{
			return Machine(machineRows).Sheet("Rewards", Row("Symbol", "Type", "Count", "RewardType", "Amount"), Row("A", "Line", 3, "Credits", 10));
		}

		[Fact]
		public void ForcedStopsPayTheirLineChargeTheBetAndGrantExp()
		{
			User user = Player();
			SlotMachine machine = NewMachine(LineA());

			// Bet 2 wins the A line: 1000 − 2 + 10 × 2 = 1018, and the exp gained is twice the
			// bet, 4.
			Spin spin = machine.Spin(2, user, Stops(0, 0, 0));

			var line = Assert.IsType<WinningLine>(Assert.Single(spin.Result.Winnings));
			Assert.Equal("A:Line:3", line.Payout.Key);
			Assert.Equal(new[] { "A", "A", "A" }, line.Symbols.Select(s => s.Symbol.Name));
			Assert.Equal(1000 - 2 + 10 * 2, user.Credits);
			Assert.Equal(2 * 2, user.Exp);

			// These stops pay nothing, so only the bet is taken: 1016.
			spin = machine.Spin(2, user, Stops(1, 2, 1));

			Assert.Empty(spin.Result.Winnings);
			Assert.Equal(1018 - 2, user.Credits);
		}

		[Fact]
		public void RandomSpinStopsInsideEachStripAndScoresWhatItShows()
		{
			User user = Player();
			SlotMachine machine = NewMachine(LineA());
			// Forty random spins, each checked against the strip it stopped on.
			for (int i = 0; i < 40; i++)
			{
				double before = user.Credits;
				Spin spin = machine.Spin(1, user, new SpinOptions());

				List<string> middle = new List<string>();
				for (int reel = 0; reel < 3; reel++)
				{
					int stop = spin.Result.FinalPositions[reel];
					Assert.InRange(stop, 0, Strip.Length - 1);
					// Each reel shows three consecutive strip entries from its stop, wrapping past
					// the end of the strip.
					Assert.Equal(Enumerable.Range(0, 3).Select(row => Strip[(stop + row) % Strip.Length]),
						spin.Result.MachineSymbols[reel].Select(s => s.Name));
					middle.Add(spin.Result.MachineSymbols[reel][1].Name);
				}
				// The line pays when every middle symbol is A or one of the symbols the test
				// treats as standing in for it, W and X.
				bool pays = middle.All(name => name == "A" || name == "W" || name == "X");
				Assert.Equal(pays, spin.Result.Winnings.OfType<WinningLine>().Any());
				// Each spin takes the bet of 1 and adds exactly what it awarded.
				Assert.Equal(before - 1 + spin.GetCreditsAwarded(), user.Credits);
			}
		}

		[Fact]
		public void CanSpinNeedsTheBetAndAnotherBetResourceIsChargedFromItself()
		{
			User user = Player();
			user.Credits = 3;
			SlotMachine machine = NewMachine(LineA());
			// With 3 credits, a bet of 5 is refused and a bet of 3 is allowed.
			Assert.False(machine.CanSpin(5, user));
			Assert.True(machine.CanSpin(3, user));
			// The spin charges the bet times the bet multiplier, and the ante on top.
			user.BetMultiplier = 2;
			Assert.False(machine.CanSpin(2, user));
			user.BetMultiplier = 1;
			user.SetBet(3, 1);
			// The ante set by SetBet pushes the charge for a bet of 3 past the 3 credits held.
			Assert.False(machine.CanSpin(3, user));
			user.SetBet(3, 0);

			// Gems machines without a scaling bet cost one gem a spin, whatever the bet.
			SlotMachine gems = NewMachine(LineA(Row("BetResource", "Gems"), Row("ScalingBet", false)));
			// No gems are held yet, so the gems machine refuses.
			Assert.False(gems.CanSpin(5, user));
			user.SetResource("Gems", 10);
			Assert.True(gems.CanSpin(5, user));

			gems.Spin(5, user, Stops(0, 0, 0));

			// One gem is taken for the bet of 5, while the win still pays in credits at that bet:
			// 3 + 10 × 5 = 53.
			Assert.Equal(9, user.GetResource("Gems").Count);
			Assert.Equal(3 + 10 * 5, user.Credits);
		}

		[Fact]
		public void ARetryPlaysAtTheSameBet()
		{
			User user = Player();
			user.BetMultiplier = 2;
			SpinOptions options = Stops(1, 2, 1);
			options.RetryCount = 1;

			Spin spin = NewMachine(LineA()).Spin(2, user, options);

			// The retried spin keeps the bet at 2 × multiplier 2 = 4, and the credits lose it
			// once.
			Assert.Equal((4.0, 1000.0 - 4), (spin.BetAmount, user.Credits));
			// The independent-reel machine's strips of B alone never pay: its spin is retried too.
			var hybrid = new HybridIndependentReelMachine(new SlotConfig(Machine(new[] { 0, 1, 0, 0, 0, 0 }, null, Row("IndividualReelHeights", "3,3,3"))
				.Sheet("Rewards", Row("Symbol", "Type", "Count", "RewardType", "Amount")).ToStream()));
			// Its bet amount is likewise 4, because the multiplier of 2 is still set.
			Assert.Equal(4, hybrid.Spin(2, user, new SpinOptions { RetryCount = 1 }).BetAmount);
		}

		[Fact]
		public void SpinsLevelTheUserUpAndCompleteAchievements()
		{
			User user = Player(Row("Spin", "Times", 2, 1));
			// Bet 5 gives 10 exp, which the test expects to reach level 2; the losing spin leaves
			// 1000 − 5 plus 500, the extra 500 arriving with the level.
			NewMachine(LineA()).Spin(5, user, Stops(1, 2, 1));

			Assert.Equal(10, user.Exp);
			Assert.Equal(2, user.Level.LevelNum);
			Assert.True(user.CheckLevelUp());
			Assert.Equal(1000 - 5 + 500, user.Credits);

			// Spin achievements are counted on high-roller machines.
			SlotMachine highRoller = NewMachine(LineA(Row("HighRoller", true)));
			// Of two spins on the high-roller machine, the first completes nothing and the second
			// completes Times 2, after which no active achievement is left.
			Assert.Empty(highRoller.Spin(1, user, Stops(1, 2, 1)).Result.CompletedAchievements);
			var done = Assert.Single(highRoller.Spin(1, user, Stops(1, 2, 1)).Result.CompletedAchievements);
			Assert.Equal("Times", done.Target);
			Assert.Empty(GameConfig.Instance.GetActiveAchievements(user));
		}

		[Fact]
		public void AchievementTiersCountEachSpinOnceAndEveryGroupCompletedPaysItsReward()
		{
			// High-roller machines of B alone: every spin loses. Group 1 is the Times tiers 2 and 3, group 2 three losses.
			Func<SlotConfig> config = () => new SlotConfig(Machine(new[] { 0, 1, 0, 0, 0, 0 }, null, Row("HighRoller", true), Row("IndividualReelHeights", "3,3,3"))
				.Sheet("Rewards", Row("Symbol", "Type", "Count", "RewardType", "Amount"), Row("A", "Line", 3, "Credits", 10)).ToStream());
			// Each machine kind gets a fresh user and group rewards, and both must give the same
			// results.
			foreach (SlotMachine machine in new[] { new SlotMachine(config()), new HybridIndependentReelMachine(config()) })
			{
				User user = Player(Row("Spin", "Times", 2, 1), Row("Spin", "Times", 3, 1), Row("Spin", "Lose", 3, 2));
				GameConfig.Instance.AchievementGroupRewards = new List<AchievementGroupReward>
				{
					new AchievementGroupReward { Group = 1, Type = "Credits", Amount = 100 }, new AchievementGroupReward { Group = 2, Type = "BonusBuff", Amount = 5 },
				};

				// Three losing spins at a bet of 1.
				List<SpinResult> spins = Enumerable.Range(0, 3).Select(i => machine.Spin(1, user, new SpinOptions()).Result).ToList();

				// Spin 2 completes the Times tier of 2; spin 3 completes the tier of 3 and the
				// three losses, so each tier completes only once.
				Assert.Equal(new[] { "", "2", "3 3" }, spins.Select(r => string.Join(" ", r.CompletedAchievements.Select(a => a.Count))));
				Assert.Equal(new[] { 1, 2 }, spins[2].CompletedGroupAchievements.Select(g => g.Group));
				// Group 1 pays 100 credits against three bets of 1; group 2's BonusBuff lands as 5
				// DailyBonusCreditBuff.
				Assert.Equal(1000 - 3 + 100, user.Credits);
				Assert.Equal(5, user.GetResource("DailyBonusCreditBuff").Count);
			}
		}

		[Fact]
		public void ManagedSpinStopsOnTheDrawnResult()
		{
			var results = new MachineResultCollection();
			// One StandardWin result at stops 5, 5, 5 with weight 1, the only entry there is to
			// draw.
			results.AddResult(ResultType.StandardWin, new List<int> { 5, 5, 5 }, 1);
			Func<SlotConfig> config = () => new SlotConfig(LineA(Row("ManagedBigWinThreshold", 1000000), Row("ManagedFreeSpinThreshold", 1000000),
					Row("ManagedAnyWinThreshold", 1000000), Row("IndividualReelHeights", "3,3,3"))
				.Sheet("Managed", Row("Type", "Down", "Neutral", "Up"), Row("StandardWin", 1, 1, 1)).ToStream());

			foreach (SlotMachine machine in new[] { new SlotMachine(config(), results), new HybridIndependentReelMachine(config(), results) })
			{
				User user = Player();
				// ManagedMode draws from the result collection instead of spinning freely.
				Spin spin = machine.Spin(1, user, new SpinOptions { ManagedMode = true });

				Assert.Equal(new[] { 5, 5, 5 }, spin.Result.FinalPositions);
				Assert.All(spin.Result.MachineSymbols, reel => Assert.Equal(new[] { "X", "A", "B" }, reel.Select(s => s.Name)));
				// The drawn stops pay the A line at bet 1: 1000 − 1 + 10.
				Assert.Equal(1000 - 1 + 10, user.Credits);
			}
		}

		[Fact]
		public void HybridIndependentReelMachinePaysWaysOnAForcedLayout()
		{
			User user = Player();
			// The reader drops unweighted strip positions: every reel is A alone and shows it on each
			// row, so the 3 A of reel 0 and the 3 of reel 1 make 9 ways.
			Func<int[], string, SlotConfig> config = (weights, symbol) => new SlotConfig(Machine(weights, null, Row("WaysPay", true), Row("IndividualReelHeights", "3,3,3"))
				.Sheet("Rewards", Row("Symbol", "Type", "Count", "RewardType", "Amount"), Row(symbol, "Line", 2, "Credits", 3)).ToStream());
			SlotConfig ofA = config(new[] { 1, 0, 0, 0, 0, 0 }, "A");
			// Set on the config's symbol; the spin is expected to carry it onto every symbol it
			// shows.
			ofA.Symbols.Find(s => s.Name == "A").StickyWildReplacement = "W";

			Spin spin = new HybridIndependentReelMachine(ofA).Spin(2, user, new SpinOptions());

			Assert.Equal(new[] { 0, 0, 0 }, spin.Result.FinalPositions);
			// The symbols shown are copies that keep what sticks in their place.
			Assert.All(spin.Result.MachineSymbols.SelectMany(reel => reel), s => Assert.Equal("W", s.StickyWildReplacement));
			var ways = Assert.IsType<WinningWays>(Assert.Single(spin.Result.Winnings));
			Assert.Equal("A:Line:2", ways.Payout.Key);
			Assert.Equal(9, ways.Multiplier);
			// Each of the 9 ways pays 3 at bet 2: 1000 − 2 + 54 = 1052.
			Assert.Equal(1000 - 2 + 3 * 2 * 9, user.Credits);

			// A wild's own way counts it once a reel too.
			spin = new HybridIndependentReelMachine(config(new[] { 0, 0, 0, 0, 1, 0 }, "W")).Spin(2, user, new SpinOptions());
			Assert.Equal(9, Assert.IsType<WinningWays>(Assert.Single(spin.Result.Winnings)).Multiplier);
		}

		[Fact]
		public void TrailMovesMultipliesAndIsClamped()
		{
			User user = Player();
			var config = new SlotConfig(Machine()
				.Sheet("Rewards", Row("Symbol", "Type", "Count", "RewardType", "Amount"),
					Row("A", "Line", 3, "Credits", 10), Row("S", "Scatter", 3, "TrailSteps", 5))
				.Sheet("Trail", Row("Step", "FreeSpins", "Multiplier"), Row(1, 0, 1), Row(2, 0, 2), Row(3, 4, 3))
				.ToStream());
			// PersistentStateMachine keeps TrailPosition between spins, so the three spins below
			// depend on their order.
			var machine = new PersistentStateMachine(config);

			// A trail scatter moves by its amount, past the end: the trail stops on its last step.
			machine.Spin(1, user, Stops(3, 3, 3));
			// The trail has three steps, so its last is index 2; only the bet of 1 is charged.
			Assert.Equal(2, machine.TrailPosition);
			Assert.Equal(999, user.Credits);

			// On the trail the spin is free and its credits take the step's multiplier.
			machine.Spin(1, user, Stops(0, 0, 0));
			Assert.Equal(2, machine.TrailPosition);
			// The A line's 10 at bet 1, times step 3's multiplier of 3, with no bet taken.
			Assert.Equal(999 + 10 * 3, user.Credits);

			// A spin without a win grants the step's free spins and goes back to the start.
			machine.Spin(1, user, Stops(1, 2, 1));
			Assert.Equal(0, machine.TrailPosition);
			// The 4 free spins come from step 3; credits stay at 1029, so this spin took no bet
			// either.
			Assert.Equal(4, user.GetResource("FreeSpin").Count);
			Assert.Equal(1029, user.Credits);
		}

		[Fact]
		public void WinningsForStopAreTheSpinsAndChargeNothing()
		{
			User user = Player();
			SlotMachine machine = NewMachine(LineA());
			Spin spin = machine.Spin(1, user, Stops(0, 0, 0));
			double credits = user.Credits;

			// Scoring the same stops afterwards gives the same payout object and cell coordinates
			// and leaves the balance unchanged.
			var line = Assert.IsType<WinningLine>(Assert.Single(machine.GetWinningsForStop(new List<int> { 0, 0, 0 })));

			var spun = (WinningLine)spin.Result.Winnings[0];
			Assert.Same(spun.Payout, line.Payout);
			Assert.Equal(spun.Symbols.Select(s => (s.x, s.y)), line.Symbols.Select(s => (s.x, s.y)));
			Assert.Equal(credits, user.Credits);
		}
	

		private static string[] Scored(SlotMachine machine, params int[] stops)
		{
			// Each winning becomes its payout key and multiplier, as in "A:Line:3 x1".
			return machine.GetWinningsForStop(stops.ToList()).Select(w => w.Payout.Key + " x" + w.Multiplier).ToArray();
		}

		[Fact]
		public void EachLineKindScoresItsOwnPatternWithWildsAndTheHighestPaysPerLine()
		{
			// SetLine pays three symbols drawn from B and C, OrderedLine pays C, B, A in that
			// order, and UnorderedLine pays A, B and C in any order.
			Func<object[], SlotMachine> machine = wildOnlyRow => NewMachine(Machine(wildOnlyRow)
				.Sheet("Rewards", Row("Symbol", "Type", "Count", "RewardType", "Amount"),
					Row("A", "Line", 3, "Credits", 10), Row("B:C", "SetLine", 3, "Credits", 20),
					Row("C:B:A", "OrderedLine", 3, "Credits", 50), Row("A:B:C", "UnorderedLine", 3, "Credits", 40),
					Row("S", "Scatter", 3, "Credits", 5)));
			SlotMachine slot = machine(Row("DisableWildOnlyPayouts", false));

			// The stops put strip A B C S W X's symbol at that position on the middle row.
			Assert.Equal(new[] { "A:Line:3 x1" }, Scored(slot, 0, 0, 0));
			Assert.Equal(new[] { "A:Line:3 x1" }, Scored(slot, 4, 0, 0));
			// Stop 5's symbol doubles the line, while stop 4's counts as a wild at x1.
			Assert.Equal(new[] { "A:Line:3 x2" }, Scored(slot, 5, 0, 0));
			Assert.Equal(new[] { "B:C:SetLine:3 x1" }, Scored(slot, 1, 2, 1));
			Assert.Equal(new[] { "C:B:A:OrderedLine:3 x1" }, Scored(slot, 2, 1, 0));
			Assert.Equal(new[] { "A:B:C:UnorderedLine:3 x1" }, Scored(slot, 1, 0, 2));
			// B, B, A matches none of the kinds.
			Assert.Empty(Scored(slot, 1, 1, 0));
			Assert.Equal(new[] { "S:Scatter:3 x1" }, Scored(slot, 3, 3, 3));
			// Three wilds (and the scatters on the top row above them).
			Assert.Equal(new[] { "C:B:A:OrderedLine:3 x1", "S:Scatter:3 x1" }, Scored(slot, 4, 4, 4));

			slot = machine(Row("DisableWildOnlyPayouts", true));
			// With DisableWildOnlyPayouts set, three wilds pay no line, while a wild among A's
			// still does.
			Assert.Equal(new[] { "S:Scatter:3 x1" }, Scored(slot, 4, 4, 4));
			Assert.Equal(new[] { "A:Line:3 x1" }, Scored(slot, 4, 0, 0));
		}

		[Fact]
		public void ACreditScatterOnAWinningLinePaysOnlyTheHigherOfTheTwo()
		{
			SlotMachine slot = NewMachine(Machine()
				.Sheet("Rewards", Row("Symbol", "Type", "Count", "RewardType", "Amount"),
					Row("A", "Line", 3, "Credits", 10), Row("A", "Scatter", 3, "Credits", 15),
					Row("B", "Line", 3, "Credits", 4)));

			// Three A on the middle row make both the 10 line and the 15 scatter; only the higher
			// one, the scatter, pays.
			Assert.Equal(new[] { "A:Scatter:3 x1" }, Scored(slot, 0, 0, 0));
			// The wild doubles the line to 20, which beats the scatter.
			Assert.Equal(new[] { "A:Line:3 x2" }, Scored(slot, 5, 0, 0));
			// Scatters on the top row cross no winning line: both pay.
			Assert.Equal(new[] { "A:Scatter:3 x1", "B:Line:3 x1" }, Scored(slot, 1, 1, 1));
		}

		[Fact]
		public void LongestPayoutsDropAShorterWinInsideALongerOne()
		{
			// Line 2 runs the middle of reels 1 and 2, then the bottom of reel 3.
			object[][] lines = { Row(1, 0, 0, 0), Row(0, 1, 1, 1), Row(0, 0, 0, 0), Row(0), Row(2, 0, 0, 0), Row(0, 1, 1, 0), Row(0, 0, 0, 1) };
			Func<string, SlotMachine> machine = payoutType => NewMachine(Machine(null, lines, Row("PayoutType", payoutType))
				.Sheet("Rewards", Row("Symbol", "Type", "Count", "RewardType", "Amount"), Row("A", "Line", 3, "Credits", 10), Row("A", "Line", 2, "Credits", 2)));

			Assert.Equal(new[] { "A:Line:3 x1", "A:Line:2 x1" }, Scored(machine("All"), 0, 0, 0));
			Assert.Equal(new[] { "A:Line:3 x1" }, Scored(machine("Longest"), 0, 0, 0));
		}

		[Fact]
		public void CappedAndFixedPayoutsIgnoreMultipliersAndBets()
		{
			User user = Player();
			SlotMachine machine = NewMachine(Machine()
				.Sheet("Rewards", Row("Symbol", "Type", "Count", "RewardType", "Amount", "Fixed", "Set", "Cap"),
					Row("A", "Line", 3, "Credits", 10, false, "default", 1), Row("B", "Line", 3, "Credits", 7, true, "default", null)));

			// A cap of 1 keeps stop 5's symbol from doubling A's line: 1000 − 5 + 10 × 5 = 1045.
			machine.Spin(5, user, Stops(5, 0, 0));
			Assert.Equal(1000 - 5 + 10 * 5, user.Credits);

			machine.Spin(5, user, Stops(1, 1, 1));
			// B is fixed, so it pays 7 whatever the bet of 5: 1045 − 5 + 7.
			Assert.Equal(1045 - 5 + 7, user.Credits);
		}
	}
}
