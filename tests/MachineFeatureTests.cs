/*
 * Builds small slot machines from SlotWorkbook's base machine plus feature sheets, forces each
 * spin's stops, and checks the wins, display mechanics, buffs and credits that the features leave.
 * NewMachine parses a workbook into a SlotMachine. LineA adds the single A-line reward, and Middle
 * reads the payline row. Each test plays several spins on one user and machine, so later asserts
 * depend on the state and credits earlier spins left, counting from 1000 credits. The shared
 * collection keeps these tests from running in parallel with others that touch GameConfig.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.Config;
using Xunit;
using static Tests.SlotWorkbook;
using static Tests.Workbook;

namespace Tests
{
	/// <summary>
	/// The features a machine workbook switches on, played through spins on the strip A B C S W X
	/// (stops name the middle row, the one payline). A line of three A pays 10 a unit bet.
	/// </summary>
	[Collection("GameConfig")]
	public class MachineFeatureTests
	{
		/// <summary>
		/// The workbook is serialised to a stream and parsed by SlotConfig. The feature params
		/// carry starting state into the machine, such as the chains layout in the chains test.
		/// </summary>
		private static SlotMachine NewMachine(Workbook workbook, params ISlotFeatureParams[] featureParams)
		{
			return new SlotMachine(new SlotConfig(workbook.ToStream()), null, featureParams.ToList());
		}

		/// <summary>
		/// The machine rows go into the base workbook's Machine sheet. Callers chain further
		/// feature sheets onto the returned workbook.
		/// </summary>
		private static Workbook LineA(params object[][] machineRows)
		{
			return Machine(machineRows).Sheet("Rewards", Row("Symbol", "Type", "Count", "RewardType", "Amount"), Row("A", "Line", 3, "Credits", 10));
		}

		private static string[] Middle(Spin spin)
		{
			// reel[1] is the middle of each reel's three visible cells, the row the one payline
			// runs along.
			return spin.Result.MachineSymbols.Select(reel => reel[1].Name).ToArray();
		}

		[Fact]
		public void WildBurstsCoverTheirShapeScoreAndGiveTheCellsBack()
		{
			User user = Player();
			// Two bursts two cells wide from (0,1) and (1,1): they overlap on (1,1).
			SlotMachine machine = NewMachine(LineA()
				.Sheet("WildBurstOptions", Row("Quantity", "Weight"), Row(2, 1))
				.Sheet("WildBurstShape", Row(1, 1))
				.Sheet("WildBurstWeightLayout", Row(0, 0, 0), Row(1, 1, 0)));

			// Stops 1 2 0 show B C A in the middle, which pays nothing by itself. The bursts cover
			// (0,1)-(1,1) and (1,1)-(2,1), so the line scores as W W W, worth 10 a unit bet, or 20
			// at bet 2.
			Spin spin = machine.Spin(2, user, Stops(1, 2, 0));

			var line = Assert.IsType<WinningLine>(Assert.Single(spin.Result.Winnings));
			Assert.Equal(new[] { "W", "W", "W" }, line.Symbols.Select(s => s.Symbol.Name));
			Assert.Equal(1000 - 2 + 10 * 2, user.Credits);
			var burst = Assert.Single(spin.Result.DisplayMechanics.OfType<WildBurstDisplayMechanic>());
			Assert.Equal(new[] { new Point(0, 1), new Point(1, 1) }, burst.Points.OrderBy(p => p.X));
			// After scoring, the symbols are back to what the stops showed, so the burst only
			// changes what is scored and displayed.
			Assert.Equal(new[] { "B", "C", "A" }, Middle(spin));
		}

		[Fact]
		public void MegaSymbolPaintsItsBlockForTheSpinOnly()
		{
			User user = Player();
			SlotMachine machine = NewMachine(LineA()
				.Sheet("MegaSymbolWeights", Row("Name", "Weight"), Row("A", 1))
				.Sheet("MegaSymbolSizeWeights", Row("Size", "Weight"), Row(3, 1)));

			// Stops 1 2 3 give B C S in the middle. The size-3 A block anchored at (0,0) covers
			// the whole 3x3 window, so the A line pays while the reels keep B C S.
			Spin spin = machine.Spin(2, user, Stops(1, 2, 3));

			Assert.Equal("A:Line:3", Assert.IsType<WinningLine>(Assert.Single(spin.Result.Winnings)).Payout.Key);
			var mega = Assert.Single(spin.Result.DisplayMechanics.OfType<MegaSymbolDisplayMechanic>());
			Assert.Equal("A", mega.Symbol.Name);
			Assert.Equal(new Point(0, 0), Assert.Single(mega.Points));
			Assert.Equal(3, mega.Shape.Width);
			Assert.Equal(new[] { "B", "C", "S" }, Middle(spin));
		}

		[Fact]
		public void RandomWildMultipliersMultiplyTheWinsWithWilds()
		{
			User user = Player();
			SlotMachine onWin = NewMachine(LineA().Sheet("RandomWildMultiplierOptions", Row("Multiplier", "Weight"), Row(3, 1)));
			SlotMachine onEachWild = NewMachine(LineA().Sheet("RandomWildSymbMultiplierOptions", Row("Multiplier", "Weight"), Row(2, 1)));

			// Stops 4 0 0 give W A A. The line's 10 times the drawn 3 is 30 a unit bet, 60 at bet
			// 2, so credits reach 1058.
			Spin spin = onWin.Spin(2, user, Stops(4, 0, 0));
			Assert.Equal(30, spin.Result.Winnings.Single().Payout.Amount);
			Assert.Equal(3, Assert.Single(spin.Result.DisplayMechanics.OfType<RandomWildMultiplierDisplayMechanic>()).Multiplier);
			Assert.Equal(1000 - 2 + 30 * 2, user.Credits);

			// Each of the two wilds on the line draws its own 2.
			spin = onEachWild.Spin(2, user, Stops(4, 4, 0));
			Assert.Equal(40, spin.Result.Winnings.Single().Payout.Amount);
			// WildSymbol.x is the reel of each wild, here reels 0 and 1.
			Assert.Equal(new[] { 0, 1 }, spin.Result.DisplayMechanics.OfType<RandomWildSymbolMultiplierDisplayMechanic>().Select(m => m.WildSymbol.x));
			Assert.Equal(1058 - 2 + 40 * 2, user.Credits);
		}

		[Fact]
		public void WinningSymbolsBreakTheChainsOnTheirCells()
		{
			User user = Player();
			var start = new BreakingChainsSlotFeatureParams { IsEnabled = true, LayoutIndex = 0 };
			// The Grid is indexed by reel, then row. Reel 1's middle cell starts with 2 chains,
			// reel 0's bottom cell with 1, 3 in all.
			SlotMachine machine = NewMachine(LineA().Sheet("Chains", Row(0, 0, 0), Row(0, 2, 0), Row(1, 0, 0)), start);
			var chains = machine.GetFeature<BreakingChainsSlotFeature>();

			// The A A A line crosses (0,1), (1,1) and (2,1), but only (1,1) holds chains, so it
			// alone loses one.
			Spin spin = machine.Spin(2, user, Stops(0, 0, 0));
			Assert.Equal(new[] { 0, 1, 0 }, chains.Layout.Grid[1]);
			Assert.Equal(1, chains.Layout.Grid[0][2]);
			var broken = Assert.Single(Assert.Single(spin.Result.DisplayMechanics.OfType<ChainsDisplayMechanic>()).ChainsToBreak);
			Assert.Equal((1f, 1f), (broken.x, broken.y));

			// B B B wins nothing, so no chain breaks and no display mechanic appears.
			spin = machine.Spin(2, user, Stops(1, 1, 1));
			Assert.Equal(2, chains.Layout.CurrentChainCount);
			Assert.Empty(spin.Result.DisplayMechanics);
			// The config's count stays 3 while the feature's layout dropped to 2, so the breaks
			// change only the feature's own layout.
			Assert.Equal(3, machine.Config.ChainConfigs[0].CurrentChainCount);
		}

		[Fact]
		public void LockedReelsHoldForTheirRespinsWhichAreFreeAndMultiplied()
		{
			User user = Player();
			SlotMachine machine = NewMachine(LineA()
				.Sheet("LockedReels",
					Row("Symbols", "Type", "Count", "IsFree", "Reels", "EndCondition", "SpinMin", "SpinMax", "Meta", "Multiplier"),
					Row("W", "Any", 1, true, "0", "Spins", 2, 2, null, true))
				.Sheet("LockedReelsMultiplier", Row("SpinNum", "Min", "Max"), Row(1, 3, 3)));

			// The wild locks reel 0 where it stopped: the next spin shows it whatever reel 0 stops on.
			Spin spin = machine.Spin(2, user, Stops(4, 0, 0));
			// W A A pays 10 at bet 2, which is 20. The wild also triggers the lock, and the spin
			// reports that respins follow.
			Assert.True(spin.Result.LockedReelResult.OnFirstRespin);
			Assert.True(spin.KeepGoing);
			Assert.Equal(1000 - 2 + 10 * 2, user.Credits);

			// The respin takes no bet because the row is IsFree. Its A line is multiplied by the 3
			// drawn for respin 1, giving 10 * 3 * 2 = 60.
			spin = machine.Spin(2, user, Stops(1, 0, 0));
			Assert.Equal(new[] { "W", "A", "A" }, Middle(spin));
			Assert.True(spin.Result.LockedReelResult.OnSpinEnd);
			Assert.False(spin.KeepGoing);
			Assert.Equal(1018 + 10 * 3 * 2, user.Credits);

			// With the locks spent, reel 0 shows its own stop again and the spin costs its bet: B
			// A A pays nothing, so credits are 1076.
			spin = machine.Spin(2, user, Stops(1, 0, 0));
			Assert.Equal(new[] { "B", "A", "A" }, Middle(spin));
			Assert.Empty(user.BuffManager.GetLockedReels("Pharaoh"));
			Assert.Equal(1078 - 2, user.Credits);
		}

		[Fact]
		public void ProgressionPaysItsTrophyAndGoalAtTheAverageBet()
		{
			User user = Player();
			user.SetBet(2, 0);
			// Goal 10: a spin without S moves it 1, each S 5; the trophy at half pays 4 bets, the goal 20.
			SlotMachine machine = NewMachine(LineA().Sheet("MachineProgression",
				Row("Symbol", "Stage", "Goal", "Spin", "Land", "GoalMultiplier", "Trophies", "At", "Multiplier"),
				Row("S", 0, 10, 1, 5, 20, 1, 0.5, 4), Row("S", 1, 10, 1, 5, 20, 0)));

			// Stops 3 1 1 give S B B. One S moves progress 5 of the goal's 10, and Progress reads
			// as the fraction 0.5. That reaches the trophy at 0.5, which pays 4 bets, 8 at bet 2.
			Spin spin = machine.Spin(2, user, Stops(3, 1, 1));
			Assert.Equal(8, spin.GetCreditsAwarded());
			Assert.Equal(0.5f, user.MachineProgressions["Pharaoh"].Progress);

			// Progress saved without its stage flags still moves on to the next stage at the goal.
			user.MachineProgressions["Pharaoh"].StageCompleted = null;
			// S S B moves progress past the goal and pays its 20 bets, 40 at bet 2. The counter
			// restarts at 0 in stage 1. No line wins on either spin, so credits are 1000 - 4 + 8 +
			// 40.
			spin = machine.Spin(2, user, Stops(3, 3, 1));
			Assert.Equal(40, spin.GetCreditsAwarded());
			Assert.Equal((0f, 1), (user.MachineProgressions["Pharaoh"].ProgressCounter, user.MachineProgressions["Pharaoh"].CurrentStage));
			Assert.Equal(1000 - 4 + 8 + 40, user.Credits);
		}

		[Fact]
		public void BigWinsMoveTheChosenContenderUntilItFinishesFirstAndANewRaceStarts()
		{
			User user = Player();
			user.SetBet(2, 0);
			// Two contenders who never move by themselves; a win of 10 is big and moves the chosen
			// one 4. The finish is at 10, first place pays 10 bets; the small and medium rewards lie
			// past it.
			object[] header = Row("Contenders", "MoveMin", "MoveMax", "MaxSeparation", "BoostMin", "BoostMax", "SmallMin", "SmallMax", "SmallFrequency",
				"MediumMin", "MediumMax", "MediumFrequency", "First", "Second", "Third", "Variance", "Finish", "Overlap", "LeastSpins");
			SlotMachine machine = NewMachine(LineA(Row("BigWinThreshold", 10)).Sheet("Racing", header,
				Row(2, 0, 1, 100, 4, 4, 0, 0, 5, 0, 0, 5, 10, 5, 2, 0, 10, true, 1)));
			var race = machine.GetFeature<RacingFeature>();

			machine.Spin(2, user, Stops(0, 0, 0));
			// Each A A A spin wins 10, which meets the big-win threshold and moves the chosen
			// contender 4. Two spins take it to 8 while the other stays at 0. The 20 awarded is
			// only the line win.
			Spin spin = machine.Spin(2, user, Stops(0, 0, 0));
			Assert.Equal(new[] { 8, 0 }, race.RacingContenders.Select(c => c.CurrentDistance));
			Assert.True(race.ChosenContender.IsLeading);
			Assert.Equal(20, spin.GetCreditsAwarded());

			spin = machine.Spin(2, user, Stops(0, 0, 0));
			// The third big win takes the chosen contender to 12, past the finish at 10. First
			// place adds 10 bets, 20, to the line's 20. Over the three spins credits gain 3 * (20
			// - 2) plus that 20.
			Assert.Equal(20 + 10 * 2, spin.GetCreditsAwarded());
			Assert.Equal(0, race.ChosenContender.Placement);
			Assert.Equal(1000 + 3 * 18 + 20, user.Credits);

			machine.Spin(2, user, Stops(0, 0, 0));
			// The next spin starts a new race, and its big win moves the chosen contender 4 from
			// 0.
			Assert.Equal(new[] { 4, 0 }, race.RacingContenders.Select(c => c.CurrentDistance));

			// Four contenders who each move 2 a spin to the finish at 4, the last chosen: the first
			// three finish ahead of it, and the race ends unpaid.
			machine = NewMachine(LineA(Row("BigWinThreshold", 10)).Sheet("Racing", header, Row(4, 2, 3, 100, 0, 0, 0, 0, 5, 0, 0, 5, 10, 5, 2, 0, 4, true, 1)));
			race = machine.GetFeature<RacingFeature>();
			race.ChooseContender(3);
			machine.Spin(2, user, Stops(1, 2, 1));
			spin = machine.Spin(2, user, Stops(1, 2, 1));
			Assert.True(race.GoalReached);
			Assert.Equal((3, 0.0), (race.ChosenContender.Placement, spin.GetCreditsAwarded()));
			machine.Spin(2, user, Stops(1, 2, 1));
			Assert.Equal(new[] { 2, 2, 2, 2 }, race.RacingContenders.Select(c => c.CurrentDistance));
		}

		[Fact]
		public void ThreeScattersWinTheMultiScatterJackpotAndAFullMiniProgressivePays()
		{
			User user = Player();
			user.SetBet(2, 0);
			// This adds to the GameConfig singleton, which other tests in the collection also
			// read. MiniWinChance 1 makes the mini certain once it is active.
			GameConfig.Instance.ProgressiveJackpotConfigs.Add(new ProgressiveJackpotConfig
			{
				Id = "Pharaoh", MinBet = 1, MiniJackpotCap = 1000, MiniWinChance = 1, MiniResetDelay = 3600
			});
			user.InitJackpotCounters();
			// The start date is two hours back, past the 3600-second reset delay.
			user.ProgressiveJackpotData["Pharaoh"]["MiniJackpot"].StartDate = System.DateTime.UtcNow.AddHours(-2);
			// 2 scatters pay 5 bets, 3 pay 20.
			SlotMachine machine = NewMachine(Machine()
				.Sheet("Rewards", Row("Symbol", "Type", "Count", "RewardType", "Amount"), Row("S", "Scatter", 2, "FreeSpin", 5))
				.Sheet("MultiScatterJackpot", Row("Machine", "MinBet", "Enabled", "Jackpots", "Count1", "Multiplier1", "Count2", "Multiplier2"),
					Row("Pharaoh", 1, true, 2, 2, 5, 3, 20)));

			// Stops 3 3 3 show S on all three reels. Three scatters match the jackpot's second
			// tier, 20 bets, 40 at bet 2.
			Spin spin = machine.Spin(2, user, new SpinOptions { FinalPositionsOverride = new List<int> { 3, 3, 3 }, ProgressiveJackpotEnabled = true });

			Assert.Equal(3, spin.Result.MultiScatterJackpotResult.ScatterCount);
			Assert.Equal(20 * 2, Assert.Single(spin.Result.Winnings.OfType<WinningJackpot>()).Payout.Amount);
			Assert.Equal("MiniJackpot", Assert.Single(spin.Result.Winnings.OfType<WinningProgressiveJackpot>()).JackPotTier);
			// The mini pays its full cap of 1000. The scatter reward goes to the FreeSpin
			// resource, not to credits.
			Assert.Equal(1000 - 2 + 40 + 1000, user.Credits);
			Assert.Equal(5, user.GetResource("FreeSpin").Count);
		}

		[Fact]
		public void LootGrantsFeedAConditionalGrantAndATrade()
		{
			User user = Player();
			// Each spin draws one Token from the loot table. One more Token on top of 2 held grants
			// a Key; holding 3 trades them for a Gem.
			SlotMachine machine = NewMachine(LineA()
				.Sheet("ChanceOfResourceGrant", Row("Grants", "Weight"), Row(1, 1))
				.Sheet("ResourceGrantLootTable", Row("Resource", "Count", "Weight"), Row("Tokens", 1, 1))
				.Sheet("ConditionalResourceGrants", Row("Source", "Count", "Result", "Count", "Scaling"), Row("Tokens", 2, "Keys", 1, false))
				.Sheet("ResourceTrades", Row("Source", "Count", "Result", "Count"), Row("Tokens", 3, "Gems", 1)));

			// Stops 1 1 1 give B B B, so only the loot grants change resources. Across four spins
			// the Token count climbs 1, 2, 3: the Key comes on the third spin, and the fourth's
			// trade of 3 Tokens for a Gem leaves 1. TokensGranted counts all 4 Tokens granted.
			var spins = Enumerable.Range(0, 4).Select(i => machine.Spin(1, user, Stops(1, 1, 1)).Result.Winnings).ToList();

			Assert.Equal("Tokens", Assert.Single(spins[0].OfType<ResourceGrant>()).Payout.RewardType);
			Assert.Equal("Keys", Assert.Single(spins[2].OfType<ConditionalGrantResult>()).Payout.RewardType);
			Assert.Equal(-3, Assert.Single(spins[3].OfType<TradeSource>()).Payout.Amount);
			Assert.Equal("Gems", Assert.Single(spins[3].OfType<TradeResult>()).Payout.RewardType);
			Assert.Equal(new[] { 1.0, 1, 1, 4 }, new[] { "Tokens", "Keys", "Gems", "TokensGranted" }.Select(r => user.GetResource(r).Count));
		}

		[Fact]
		public void TwoScattersOfThreeAnticipateAndHypeTheLastReel()
		{
			User user = Player();
			SlotMachine machine = NewMachine(LineA()
				.Sheet("Anticipation", Row("Symbols", "Type", "Count", "HitSound", "VFX", "MatchSound"), Row("S", "Scatter", 2, "tease", 2, "match"))
				.Sheet("Hype", Row("Symbols", "Type", "Count", "HypeType", "Landed", "Weight", "OnWin", "OnLoss", "Wilds", "Seconds", "HitSound"),
					Row("S", "Scatter", 3, "SlowTease", 2, 1, 1, 1, false, 2.5, "drums")));

			// Stops 3 3 1 give S S B. Two scatters on reels 0 and 1 meet the anticipation count of
			// 2, so only reel 2 is anticipated. A hit sound plays on each reel an S landed on. The
			// hype's 3 with 2 landed hypes the last reel.
			Spin spin = machine.Spin(1, user, Stops(3, 3, 1));

			AnticipationResults anticipation = spin.Result.AnticipationResults;
			Assert.Equal(new[] { 2 }, anticipation.Reels);
			Assert.Equal(new[] { (0f, 1f), (1f, 1f) }, anticipation.Symbols.Select(p => (p.x, p.y)));
			Assert.Equal(new[] { "tease", "tease", null }, anticipation.PerReelHitSounds);
			Assert.Equal("match", anticipation.MatchSound);
			HypeResults hype = spin.Result.HypeResults;
			Assert.Equal("SlowTease", hype.HypeType);
			Assert.Equal(new[] { false, false, true }, hype.ReelHypes);
			Assert.Equal(2.5f, hype.HypeSeconds);
			Assert.Equal("drums", hype.HitSound);
		}

		[Fact]
		public void StickyWildsStayAndMeltingOnesMakeTheirSpinsFreeUntilTheyMelt()
		{
			// B B B pays 10; the wild W lands mid reel 0, with the wild X under it.
			var lineB = Row("B", "Line", 3, "Credits", 10);
			User user = Player();
			SlotMachine sticky = NewMachine(Machine(Row("StickyPattern", "Wilds")).Sheet("Rewards", Row("Symbol"), lineB));
			// Stops 4 1 1 put W mid reel 0 and X below it. Both stick as buffs in rows 1 and 2,
			// and W B B pays 20 at bet 2.
			sticky.Spin(2, user, Stops(4, 1, 1));
			Assert.Equal(new[] { 1, 2 }, user.BuffManager.ActiveBuffs.OfType<StickySymbolBuff>().Select(b => b.Y));
			// Stop 2 would show C mid reel 0, but the sticky W holds there, so the line pays 20
			// again.
			Spin spin = sticky.Spin(2, user, Stops(2, 1, 1));
			Assert.Equal(new[] { "W", "B", "B" }, Middle(spin));
			Assert.Equal(1000 + 2 * 18, user.Credits);

			// A melting wild covers its reel for 2 spins: the one it lands on and a free one.
			user = Player();
			SlotMachine melting = NewMachine(Machine(Row("StickyPattern", "MeltingWilds"), Row("StickyClearPattern", "Spins:2"))
				.Sheet("Rewards", Row("Symbol"), lineB));
			// The melting wild's first spin pays 20 and the spin reports another to come.
			Assert.True(melting.Spin(2, user, Stops(4, 1, 1)).KeepGoing);
			spin = melting.Spin(2, user, Stops(2, 1, 1));
			Assert.Equal(new[] { "W", "W", "W" }, spin.Result.MachineSymbols[0].Select(s => s.Name));
			Assert.False(spin.KeepGoing);
			// The free spin fills reel 0 with W, pays 20 and takes no bet.
			Assert.Equal(1018 + 20, user.Credits);
			spin = melting.Spin(2, user, Stops(2, 1, 1));
			// Once melted, reel 0 shows C again, and C B B pays nothing for the bet of 2.
			Assert.Equal(new[] { "C", "B", "B" }, Middle(spin));
			Assert.Empty(user.BuffManager.ActiveBuffs);
			Assert.Equal(1038 - 2, user.Credits);
		}

		[Fact]
		public void ARetriedSpinTakesBackTheStickyWildsOfTheAttemptItDiscards()
		{
			User user = Player();
			SlotMachine machine = NewMachine(LineA(Row("StickyPattern", "Wilds")));

			// The seed's first attempt lands wilds on reels 1 and 2 and pays nothing; the retry
			// kept stops on 0 0 0, whose window holds no wild.
			Spin spin = machine.Spin(1, user, new SpinOptions { PRNG = new LCG(13), RetryCount = 1 });

			Assert.Equal(new[] { 0, 0, 0 }, spin.Result.FinalPositions);
			Assert.Empty(user.BuffManager.ActiveBuffs);
		}

		/// <summary>
		/// A machine on the strip A B C T H, T a super-stack cell and H a hidden cell that reveals as A.
		/// </summary>
		private static SlotMachine Cells(string pattern, params (string, object[][])[] sheets)
		{
			// The strip's order fixes the stops: 0 is A, 1 B, 2 C, 3 T and 4 H. Only A has a
			// sync-hidden weight, so H can only reveal A. Every reel weights each symbol 1.
			string[] strip = { "A", "B", "C", "T", "H" };
			var workbook = new Workbook()
				.Sheet("Machine", Row("Name", "Pharaoh"), Row("ReelCount", 3), Row("VisibleSymbolsPerReel", 3), Row("ScalingBet", true),
					Row("BetResource", "Credits"), Row("StickyPattern", pattern))
				.Sheet("Bets", Row("BetAmount", "MinLevel"), Row(1, 1))
				.Sheet("Symbols", new[] { Row("Name", "Type", "Art", "Match", "Animation", "Hit", "Sound", "Anim", "Multiplier", "SyncHiddenWeight") }
					.Concat(strip.Select(s => Row(s, s == "T" ? "SuperStack" : s == "H" ? "Hidden" : "Normal", s, null, null, null, null, null, 1, s == "A" ? 1 : 0))).ToArray())
				.Sheet("ReelLayout", new[] { Row("W1", "L1", "S1", "W2", "L2", "S2", "W3", "L3", "S3") }
					.Concat(strip.Select(s => Row(1, 0, s, 1, 0, s, 1, 0, s))).ToArray())
				.Sheet("PayLines", Row(1, 0, 0, 0), Row(0, 1, 1, 1), Row(0, 0, 0, 0))
				.Sheet("Rewards", Row("Symbol", "Type", "Count", "RewardType", "Amount"), Row("A", "Line", 3, "Credits", 10));
			// The extra sheets go into the workbook after the base sheets, so a test can add
			// feature sheets such as weights or placements.
			foreach (var (name, rows) in sheets)
			{
				workbook.Sheet(name, rows);
			}
			return NewMachine(workbook);
		}

		[Fact]
		public void SuperStacksSuperSymbolsAndSyncHiddenCellsShowTheirSymbolForOneSpin()
		{
			var machines = new[]
			{
				// The stack symbol is drawn from the first reel's mechanic weights.
				(Cells("SuperStack", ("MechanicWeights", new[] { Row("Symbol", "R1", "R2", "R3"), Row("A", 1, 1, 1) })), Stops(3, 3, 3)),
				(Cells("SyncHidden"), Stops(4, 4, 4)),
				// A 2x2 super symbol of A on reels 0-1 from row 0.
				(Cells("None", ("SuperSymbol", new[] { Row("Name"), Row("Super2") }),
					("SuperSymbolPlacements", new[] { Row("Name"), Row("Super2"), Row("Position", "R1", "R2", "R3"), Row(0, 1, 0, 0) }),
					("SuperSymbolWeights", new[] { Row("Name"), Row("Super2"), Row("Symbol", "R1", "R2", "R3"), Row("A", 1, 1, 1) })), Stops(1, 1, 0)),
			};
			foreach (var (machine, stops) in machines)
			{
				User user = Player();
				Spin spin = machine.Spin(1, user, stops);
				Assert.Equal(new[] { "A", "A", "A" }, Middle(spin));
				// Each machine pays the A line once, 10 at bet 1.
				Assert.Equal(1000 - 1 + 10, user.Credits);
				Assert.NotEmpty(user.BuffManager.ActiveBuffs);
				// Only the SuperStack machine reports a display mechanic for its cells.
				Assert.Equal(machine.Config.StickyPattern == "SuperStack" ? 1 : 0, spin.Result.DisplayMechanics.OfType<SuperStackDisplayMechanic>().Count());

				// The next spin clears them before it draws its own.
				spin = machine.Spin(1, user, Stops(1, 1, 1));
				// The super symbol machine places a new 2x2 block of A on this spin too, so reels
				// 0-1 still show A. The others show the plain B B B.
				Assert.Equal(machine.Config.SuperSymbols == null ? new[] { "B", "B", "B" } : new[] { "A", "A", "B" }, Middle(spin));
				Assert.DoesNotContain(user.BuffManager.ActiveBuffs, b => b is SyncHiddenSymbolBuff || b is SuperStackSymbolBuff);
			}
		}
	}
}
