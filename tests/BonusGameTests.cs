/*
 * Builds each bonus machine type from an in-memory workbook through CreateBonusConfigBasedOnType,
 * then checks it against a fresh User. The checks cover what a spin spends, what results and flags
 * come out, and that CanSpin needs the bet resource. Most sheets give weight 0 to all rows but
 * one, so a draw is fixed without a seed. Where draws vary, a seeded LCG is passed twice to show
 * equal seeds give equal results. NewUser replaces the shared GameConfig.Instance each time it is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using GDK;
using Xunit;
using static Tests.Workbook;

namespace Tests
{
	// GameConfig.Instance is one static the user and the wheels read: tests that set it share this collection.
	[Collection("GameConfig")]
	public class BonusGameTests
	{
		/// <summary>
		/// The single level sets ExpSpinMultiplier to 1.5, which the Pachinko test relies on. The
		/// jackpot rows give Mega a MinBet of 50 and a grand cap of 20000, and Pyramid a MinBet of
		/// 1. The user starts with `bonus` units of the Bonus resource.
		/// </summary>
		private static User NewUser(double bonus = 1)
		{
			GameConfig.Instance = new GameConfig(new Workbook()
				.Sheet("Levels", Row("LevelNum", "RequiredExp", "ExpSpinMultiplier"), Row(1, 0, 1.5))
				.Sheet("ProgressiveJackpotConfigs", Row("Id", "MinBet", "MiniJackpotCap", "MajorJackpotCap", "GrandJackpotCap"),
					Row("Mega", 50, 1000, 5000, 20000), Row("Pyramid", 1, 1000, 5000, 20000))
				.ToStream());
			var user = new User();
			user.EnsureSetup("device-1");
			user.InitJackpotCounters();
			user.SetResource("Bonus", bonus);
			return user;
		}

		// Loads a bonus workbook as the game does: its MachineType picks the config class.
		static T Load<T>(string type, Workbook sheets) where T : MachineConfig
			=> Assert.IsType<T>(MachineConfig.CreateBonusConfigBasedOnType(type, sheets.ToStream()));

		/// <summary>
		/// Header row shared by the Results sheets of several machines below.
		/// </summary>
		static readonly object[] Results = Row("Resource", "Amount", "Scale", "Weight");

		static Workbook Machine(params object[][] rows) => new Workbook().Sheet("Machine", rows);

		/// <summary>
		/// Only the 500 reward has weight (3), so every draw must give 500.
		/// </summary>
		static WheelPickerBonusMachine WheelPicker() => new(Load<WheelPickerConfig>("WheelPicker",
			new Workbook().Sheet("Results", Row("Reward", "Weight"), Row(100, 0), Row(500, 3), Row(900, 0))));

		/// <summary>
		/// The header row is put ahead of the given slice rows, so each test passes only its
		/// slices.
		/// </summary>
		static MegaWheelBonusMachine MegaWheel(params object[][] slices) => new(Load<MegaWheelConfig>("MegaWheel",
			Machine(Row("Name", "Mega")).Sheet("WheelLayout",
				new[] { Row("Multiplier", "Weight", "TextColor", "WedgeColor", "JackpotType") }.Concat(slices).ToArray())));

		/// <summary>
		/// Each wheel sheet has one weighted row (Jackpot has weight 0), so a result is always
		/// CreditsBase ×5, then Respin ×2, then CreditsMultiplier ×3.
		/// </summary>
		static AstroWheel70BonusMachine AstroWheel() => new(Load<AstroWheel70Config>("AstroWheel70",
			new Workbook().Sheet("Wheel1", Row("WinType", "Multiplier", "Weight"), Row("CreditsBase", 5, 1))
				.Sheet("Wheel2", Row("WinType", "Multiplier", "Weight"), Row("Respin", 2, 1))
				.Sheet("Wheel3", Row("WinType", "Multiplier", "Weight"), Row("CreditsMultiplier", 3, 1), Row("Jackpot", 100, 0))));

		/// <summary>
		/// EndBonus weighs 50 against 1 for each prize, so it would nearly always be drawn first if
		/// it were not held back.
		/// </summary>
		static PickRandomBonusMachine PickRandom() => new(Load<PickRandomConfig>("PickRandom",
			Machine(Row("MinimumPicks", 2), Row("NumberFailPicksEndBonus", 1))
				.Sheet("Results", Results,
					Row("EndBonus", 0, false, 50), Row("Credits", 5, true, 1), Row("Gems", 2, false, 1))));

		/// <summary>
		/// The results spell the end resource "poison" while EndResource is "Poison"; the test
		/// expects them to match regardless of case.
		/// </summary>
		static PickRandom2BonusMachine PickRandom2() => new(Load<PickRandom2Config>("PickRandom2",
			Machine(Row("SubmachineName", "NailFreeSpins"), Row("MinimumPicks", 2), Row("NumberFailPicksEndBonus", 1),
					Row("EndResource", "Poison"), Row("ContinueResource", "Go"), Row("FinishGoal", 2), Row("FinishReward", 3))
				.Sheet("Results", Results,
					Row("poison", 0, false, 50), Row("Go", 0, false, 50), Row("Credits", 10, true, 1), Row("Credits", 20, true, 1))));

		/// <summary>
		/// The pick count of 2 has weight 0, so every spin draws 4 picks.
		/// </summary>
		static PickIndependentBonusMachine PickIndependent() => new(Load<PickIndependentConfig>("PickIndependent",
			new Workbook().Sheet("Counts", Row("Picks", "Weight"), Row(2, 0), Row(4, 1))
				.Sheet("Results", Results, Row("Credits", 5, true, 1), Row("Gems", 2, false, 1))));

		/// <summary>
		/// Only the Spins row has weight, so the triple is always x3, paying 3 Spins with
		/// Multiplier 2.
		/// </summary>
		static PickMatchThreeBonusMachine PickMatchThree() => new(Load<PickMatchThreeBonusConfig>("PickMatchThree",
			new Workbook().Sheet("Results", Row("Resource", "Amount", "Scale", "Weight", "Asset", "Multiplier"),
					Row("Spins", 3, false, 1, "x3", 2), Row("Credits", 5, true, 0, "coin", 1), Row("Gems", 4, false, 0, "gem", 1))));

		/// <summary>
		/// The "never" row has weight 0, leaving five graphics, a to e.
		/// </summary>
		static FindPairBonusMachine FindPair() => new(Load<FindPairConfig>("FindPair",
			Machine(Row("MinimumPicks", 3))
				.Sheet("Results", Row("Resource", "Amount", "Graphic", "Weight"),
					Row("Credits", 1, "a", 1), Row("Credits", 2, "b", 1), Row("Credits", 3, "c", 1), Row("Credits", 4, "d", 1),
					Row("Credits", 5, "e", 1), Row("Credits", 9, "never", 0))));

		/// <summary>
		/// Results are grouped by Row; the bumpers are the jackpot thresholds the forcing test
		/// reaches.
		/// </summary>
		static PyramidProgressiveMachine Pyramid() => new(Load<PyramidProgressiveConfig>("Pyramid",
			Machine(Row("Name", "Pyramid"), Row("MinimumPicks", 2), Row("GrandJackpotBumper", 10), Row("MajorJackpotBumper", 10),
					Row("MiniJackpotBumper", 1))
				.Sheet("Results", Row("Row", "Resource", "Amount", "Scale", "Weight"),
					Row(1, "Credits", 2, true, 1), Row(1, "Credits", 4, true, 1), Row(1, "MoveUp", 0, false, 1), Row(1, "EndBonus", 0, false, 1),
					Row(2, "Credits", 10, true, 1), Row(2, "MiniJackpot", 0, false, 1), Row(2, "MoveUp", 0, false, 1),
					Row(2, "EndBonus", 0, false, 1), Row(3, "GrandJackpot", 0, false, 1), Row(3, "EndBonus", 0, false, 1))));

		/// <summary>
		/// The 100 prize has weight 0.
		/// </summary>
		static MoneyBagsBonusMachine MoneyBags() => new(Load<MoneyBagsConfig>("MoneyBags",
			new Workbook().Sheet("Results", Row("Prize", "Weight"), Row(100, 0), Row(250, 1), Row(400, 1))));

		static ConsumeOneResourceMachine ConsumeOne() => new(Load<ConsumeOneConfig>("ConsumeOne",
			Machine(Row("BetResource", "Ticket"))));

		/// <summary>
		/// Bottom3 pays the least credits (3).
		/// </summary>
		static PachinkoBonusMachine Pachinko() => new(Load<PachinkoConfig>("Pachinko",
			Machine(Row("BallCount", 5))
				.Sheet("Buckets", Row("Bucket", "Resource", "Count"), Row("Bottom1", "Credits", 5), Row("BigWin", "Credits", 50),
					Row("Bottom2", "Exp", 2), Row("Bottom3", "Credits", 3))));

		// Every reel shows A; the hidden reels, swapped in reel 1, 2, 3 in turn, hold the cat, POISON and B.
		static HybridIndependentReelBonusMachine HiddenReels() => new(new SlotConfig(new Workbook()
			.Sheet("Machine", Row("Name", "Hidden"), Row("ReelCount", 3), Row("VisibleSymbolsPerReel", 3),
				Row("IndividualReelHeights", "3,3,3"), Row("BetResource", "Credits"))
			.Sheet("Bets", Row("BetAmount", "MinLevel"), Row(1, 1))
			.Sheet("Symbols", Row("Name", "Type", "Art"), Row("A", "Normal", "a"), Row("B", "Normal", "b"),
				Row("FGCatPlus1", "Normal", "cat"), Row("POISON", "Normal", "poison"))
			.Sheet("ReelLayout", Row("weight, lucky weight, symbol; a reel each"), Row(1, 1, "A", 1, 1, "A", 1, 1, "A"))
			.Sheet("PayLines", Row(1, 0, 0, 0), Row(0, 1, 1, 1), Row(0, 0, 0, 0))
			.Sheet("Rewards", Row("Symbol", "Type", "Count", "RewardType", "Amount"))
			.Sheet("HiddenReelsData", Row("Reels", "Spins", "Out", "In"), Row(3, 3, 1, 1), Row(null, null, 2, 2), Row(null, null, 3, 3))
			.Sheet("HiddenReels", Row("weight, lucky weight, symbol; a reel each"),
				Row(1, 1, "FGCatPlus1", 1, 1, "POISON", 1, 1, "B"))
			.ToStream()));

		[Fact]
		public void WheelPickerSpinSpendsOneAndRewardsComeByWeight()
		{
			User user = NewUser(2);
			var wheel = WheelPicker();

			// The spin returns no Spin object but spends one Bonus: 2 becomes 1.
			Assert.Null(wheel.Spin(100, user, new SpinOptions()));
			Assert.Equal(1, user.GetResource("Bonus").Count);
			// Only the one slice with weight is ever drawn.
			Assert.All(Enumerable.Range(0, 50).Select(i => wheel.GetReward()), reward => Assert.Equal(500, reward));
		}

		[Fact]
		public void MegaWheelPaysSliceTimesBetAndFlagAndJackpotCapFromMinBet()
		{
			User user = NewUser();
			var wheel = MegaWheel(Row(2, 0, "w", "r", null), Row(5, 1, "w", "g", null));
			var jackpot = MegaWheel(Row(2, 1, "w", "r", "GrandJackpot"));
			// With neither flag resource set, both the multiplier and the total spins read 1.
			Assert.Equal((1, 1), (wheel.GetWheelMultiplierByResourceFlag(user), wheel.GetTotalWheelSpinsByResourceFlag(user)));
			user.SetResource(MegaWheelConfig.WHEEL_MULTIPLIER_RESOURCE_NAME, 3);
			user.SetResource(MegaWheelConfig.WHEEL_TOTAL_SPIN_RESOURCE_NAME, 4);

			Assert.Null(wheel.Spin(100, user, new SpinOptions()));
			// Only slice 1 (×5) has weight: 5 × bet 100 = 500, times the multiplier flag 3, gives
			// 1500; with no JackpotType the type is null.
			Resource win = wheel.GetResult(100, out int index, out string type, user, prng: new LCG(7));

			Assert.Equal(0, user.GetResource("Bonus").Count);
			// One payout per slice: its multiplier × bet, here 2×100 and 5×100.
			Assert.Equal(new[] { 200.0, 500.0 }, wheel.GetPayouts(100));
			Assert.Equal((1, null, "Credits", 1500.0), (index, type, win.Name, win.Count));
			// Drawing a result leaves the total-spins flag at 4.
			Assert.Equal(4, wheel.GetTotalWheelSpinsByResourceFlag(user));
			// A jackpot slice below the jackpot's MinBet (50) pays as a plain slice; from it, the cap (sim) unscaled.
			Assert.Equal(60, jackpot.GetResult(10, out _, out type, user, sim: true).Count);
			// The 60 above is 2 × bet 10 × the multiplier flag 3. A bet of 50 meets MinBet, so the
			// 20000 cap comes back with the jackpot's name as type.
			Assert.Equal((20000.0, "GrandJackpot"), (jackpot.GetResult(50, out _, out type, user, sim: true).Count, type));
		}

		[Fact]
		public void AstroWheelPlaysUntilALastSpinABaseFeedingTheNextWheel()
		{
			User user = NewUser();
			var wheel = AstroWheel();

			Assert.Null(wheel.Spin(10, user, new SpinOptions()));
			AstroWheel70Result result = wheel.GetResult(10, user, new SpinOptions());

			Assert.Equal(0, user.GetResource("Bonus").Count);
			// Each wheel holds one live row, so the three win types come in this fixed order.
			Assert.Equal(new[] { "CreditsBase", "Respin", "CreditsMultiplier" }, result.WheelResults.Select(r => r.WinType));
			// The first wheel's 5 × bet 10 = 50 is kept as a base and pays nothing itself. The
			// total of 130 below is the respin's 2 × 50 = 100 plus the third wheel's 3 × 10 = 30.
			Assert.Equal((50.0, 0), (result.WheelResults[0].BaseWinAmount, result.WheelResults[0].Resources.Count));
			// The respin pays on the base of 50; the wheel after it is back on the bet of 10.
			Assert.Equal(130, result.WheelResults.SelectMany(r => r.Resources).Sum(r => r.Count));
		}

		[Fact]
		public void PickRandomHoldsBackTheEndPickAndScalesByBet()
		{
			User user = NewUser();
			var pick = PickRandom();

			Assert.Null(pick.Spin(10, user, new SpinOptions()));
			// BuildWinnings returns the picks in the order they are made; results left unpicked go
			// to `rest`.
			Queue<Resource> wins = pick.BuildWinnings(10, out Queue<Resource> rest);

			Assert.Equal(0, user.GetResource("Bonus").Count);
			Assert.Equal("EndBonus", wins.Last().Name);
			// Credits are scaled by the bet (5 × 10 = 50); Gems are not (2).
			Assert.Equal(new[] { "Credits:50", "Gems:2" }, wins.Take(2).Select(r => r.Name + ":" + r.Count).OrderBy(s => s));
			// All three results end up among the picks, so none are left over.
			Assert.Empty(rest);
			// No SubmachineName row, so the name falls back to "Bonus".
			Assert.Equal("Bonus", pick.GetSubmachineName());
		}

		[Fact]
		public void PickRandom2PaysItsFinishRewardAtTheGoal()
		{
			User user = NewUser();
			var pick = PickRandom2();

			Assert.Null(pick.Spin(10, user, new SpinOptions()));
			Queue<Resource> wins = pick.BuildWinnings(10, out Queue<Resource> rest, new LCG(3));

			Assert.Equal(0, user.GetResource("Bonus").Count);
			Assert.Equal("NailFreeSpins", pick.GetSubmachineName());
			// End and continue picks (names matched without case) wait for two credit picks, which reach the goal.
			Assert.Equal(new[] { 100.0, 200.0 }, wins.Take(2).Select(r => r.Count).OrderBy(c => c));
			// The goal of two credit picks adds a finish win named after its resource.
			Assert.Equal(("Credits - Finish", 600.0), (wins.Last().Name, wins.Last().Count));
			// The end and continue picks are never taken and stay in rest, in sheet order.
			Assert.Equal(new[] { "poison", "Go" }, rest.Select(r => r.Name));
		}

		[Fact]
		public void PickIndependentDrawsAndPaysItsPicks()
		{
			User user = NewUser(2);
			// Credits start at 0 so that the winnings can be compared with what the user ends up
			// holding.
			user.Credits = 0;

			Spin spin = PickIndependent().Spin(10, user, new SpinOptions());

			// Bonus goes from 2 to 1, and the pick count is 4 because the count of 2 has weight 0.
			Assert.Equal((1, 4), (user.GetResource("Bonus").Count, spin.Result.TotalPicks.Count));
			Assert.All(spin.Result.WinningResources, r => Assert.Equal(r.Name == "Credits" ? 50 : 2, r.Count));
			// The winnings are paid to the user: Credits plus Gems must equal their sum.
			Assert.Equal(spin.Result.WinningResources.Sum(r => r.Count), user.Credits + user.GetResource("Gems").Count);
		}

		[Fact]
		public void PickMatchThreePaysTheTripleAndSetsTheWheelFlags()
		{
			User user = NewUser();

			Spin spin = PickMatchThree().Spin(10, user, new SpinOptions());

			Assert.Equal(0, user.GetResource("Bonus").Count);
			var picks = spin.Result.TotalPicks.Cast<PickRandomResult>().ToList();
			// The last pick is the one that completes the triple, and only x3 can reach three.
			Assert.Equal(("x3", "x3", 3), (spin.Result.WinningAssetName, picks.Last().Asset, picks.Count(p => p.Asset == "x3")));
			Assert.True(picks.GroupBy(p => p.Asset).All(g => g.Key == "x3" || g.Count() <= 2));
			// The Spins win is paid unscaled by the bet.
			Assert.Equal(3, user.GetResource("Spins").Count);
			// Non-winning results are still listed, with Credits scaled (5 × 10) and Gems
			// unscaled.
			Assert.Equal(new[] { "Credits:50", "Gems:4" }, spin.Result.NonWinningResources.Select(r => r.Name + ":" + r.Count));
			var wheel = MegaWheel(Row(5, 1, "w", "g", null));
			// The win sets the wheel flags that MegaWheel reads: total spins 3 (the Spins amount)
			// and multiplier 2 (the Multiplier column).
			Assert.Equal((3, 2), (wheel.GetTotalWheelSpinsByResourceFlag(user), wheel.GetWheelMultiplierByResourceFlag(user)));

			// Built from dictionaries, results without an UnscaledWin win nothing.
			Func<string, int, object> result = (asset, weight) => new Dictionary<string, object> { ["Multiplier"] = 1, ["Weight"] = weight, ["Asset"] = asset };
			spin = new PickMatchThreeBonusMachine(new PickMatchThreeBonusConfig(3, new List<object> { result("x1", 1), result("a", 0), result("b", 0) })
				{ BetResource = "Bonus" }).Spin(10, user, new SpinOptions());
			Assert.Equal("x1 Credits:0", spin.Result.WinningAssetName + " " + string.Join(" ", spin.Result.WinningResources.Select(r => r.Name + ":" + r.Count)));
		}

		[Fact]
		public void FindPairSameSeedSamePickCountAndPair()
		{
			// Two fresh machines with the same seed 11 must give the same number of picks, the
			// same pair and the same leftovers.
			var first = FindPair().BuildWinnings(10, out Queue<GraphicAndResource> firstRest, new LCG(11));
			var second = FindPair().BuildWinnings(10, out Queue<GraphicAndResource> secondRest, new LCG(11));

			Assert.Equal((first.Count, first.Last().Graphic, firstRest.Count), (second.Count, second.Last().Graphic, secondRest.Count));
			// The winner shows twice among the picks; with the rest, every piece is there as a pair, paid times the bet.
			Assert.Equal(2, first.Count(g => g.Graphic == first.Last().Graphic));
			var all = first.Concat(firstRest).ToList();
			// Every weighted graphic appears exactly twice; "never" never appears.
			Assert.Equal("aabbccddee", string.Concat(all.Select(g => g.Graphic).OrderBy(g => g)));
			// Each piece pays its amount × bet 10: a gives 10, up to e giving 50.
			Assert.All(all, g => Assert.Equal(10 * ("abcde".IndexOf(g.Graphic) + 1), g.Count));
		}

		[Fact]
		public void PyramidSameSeedSameWinnings()
		{
			// Each run gets a fresh user so that jackpot counters from one run cannot change the
			// other.
			var first = Pyramid().BuildWinnings(NewUser(), 10, out Queue<Resource> firstRest, new LCG(5));
			var second = Pyramid().BuildWinnings(NewUser(), 10, out Queue<Resource> secondRest, new LCG(5));

			Assert.Equal(first.Select(r => r.Name + r.Count), second.Select(r => r.Name + r.Count));
			// The rest counts match, and picks plus rest make up all 10 result rows.
			Assert.Equal((firstRest.Count, 10), (secondRest.Count, first.Count + firstRest.Count));
			// Row 1's credit pick of 4 bets, always taken, at a bet of a billion.
			Assert.Contains(4e9, Pyramid().BuildWinnings(NewUser(), 1e9, out _).Select(r => r.Count));
		}

		[Fact]
		public void PyramidForcesTheJackpotAtItsBumper()
		{
			User user = NewUser();
			// One counted session reaches the MiniJackpotBumper of 1.
			user.IncrementJackpotSessions("Pyramid");

			var wins = Pyramid().BuildWinnings(user, 10, out _);

			// Row 1 climbs past its end pick; row 2 ends on the forced jackpot, never on MoveUp or EndBonus.
			Assert.Equal("MiniJackpot", wins.Last().Name);
			Assert.DoesNotContain(wins, r => r.Name == "EndBonus");
			Assert.Equal(1, wins.Count(r => r.Name == "MoveUp"));
			// Claiming the forced jackpot sets this flag on the user.
			Assert.True(user.HasFlag("firstJackpotClaimed"));
		}

		[Fact]
		public void MoneyBagsOffersOnlyPrizesWithWeight()
		{
			var bags = MoneyBags();
			// Sixty offers are enough to see both weighted prizes; the 100 prize, with weight 0,
			// must never appear.
			var offers = Enumerable.Range(0, 60).Select(i => bags.GetNextOffer()).Distinct().OrderBy(o => o);

			Assert.Equal(new[] { 250.0, 400.0 }, offers);
		}

		[Fact]
		public void ConsumeOneSpendsOneOfItsResourceAndNothingElse()
		{
			User user = NewUser();
			user.SetResource("Ticket", 2);
			double credits = user.Credits;

			// Ticket goes from 2 to 1, while Bonus (1) and Credits are left as they were.
			Spin spin = ConsumeOne().Spin(100, user, new SpinOptions());

			Assert.Equal((1, 1, credits), (user.GetResource("Ticket").Count, user.GetResource("Bonus").Count, user.Credits));
			Assert.Empty(spin.AllWinnings());
		}

		[Fact]
		public void PachinkoBucketsPayAndAnExpiredBallPaysTheLeast()
		{
			User user = NewUser();
			var pachinko = Pachinko();
			Func<PachinkoReward, string> paid = r => r.Reward.Name + ":" + r.Reward.Count + "x" + r.RewardMultiplied;

			Assert.Equal("BigWin", pachinko.GetMovingBucket().BucketName);
			Assert.Equal(5, pachinko.GetBallCount());
			// 5 credits × bet 10 × multiplier 3 = 150.
			Assert.Equal("Credits:150x3", paid(pachinko.LandInBucket(10, 3, "Bottom1", user)));
			// Exp buckets also scale by the level's exp multiplier (1.5); an expired ball's pay is not multiplied.
			Assert.Equal("Exp:90x3", paid(pachinko.LandInBucket(10, 3, "Bottom2", user)));
			// The Exp line above is 2 × 10 × 3 × 1.5 = 90. An expired ball pays Bottom3's 3 × 10 =
			// 30, and the 3 is only reported.
			Assert.Equal("Credits:30x3", paid(pachinko.BallExpire(10, 3)));
		}

		[Fact]
		public void HiddenReelBonusRevealsHoldsAndEndsOnPoison()
		{
			User user = NewUser();
			// Credits cover the bet of 1 for each of the three spins.
			user.SetResource("Credits", 100);
			var machine = HiddenReels();
			// The reels' top symbols, and whether the spin grants the free spin that goes on with the round.
			Func<Spin, string> shown = s => string.Join(" ", s.Result.MachineSymbols.Select(r => r[0].Name))
				+ (s.Result.Winnings.Any(w => w.Payout.RewardType == "FreeSpin") ? " +1" : "");

			Spin first = machine.Spin(1, user, new SpinOptions());
			Spin second = machine.Spin(1, user, new SpinOptions());
			Spin next = machine.Spin(1, user, new SpinOptions());

			// Reel 1 becomes the hidden cat, which grants the free spin.
			Assert.Equal("FGCatPlus1 A A +1", shown(first));
			// Reel 2 becomes POISON, which ends the round while reel 0 is held.
			Assert.Equal("FGCatPlus1 POISON A", shown(second));
			Assert.Equal(new[] { 0 }, second.Result.DisplayMechanics.OfType<HoldReelsDisplayMechanic>().Single().ReelsToHold);
			Assert.Equal("POISON", second.Result.DisplayMechanics.OfType<SpawnSymbolVFXDisplayMechanic>().Single().Symbol.Name);
			// The round ended, so the next spin starts over on the original reels.
			Assert.Equal("FGCatPlus1 A A +1", shown(next));
		}

		[Fact]
		public void NoneCanSpinWithoutItsBetResource()
		{
			// The user starts with no Bonus and no Credits.
			User user = NewUser(0);
			user.SetResource("Credits", 0);
			var machines = new ISlotMachine[]
			{
				WheelPicker(), MegaWheel(Row(5, 1, "w", "g", null)), AstroWheel(), PickRandom(), PickRandom2(), PickIndependent(),
				PickMatchThree(), FindPair(), Pyramid(), MoneyBags(), ConsumeOne(), Pachinko(), HiddenReels()
			};

			// Without its bet resource, no machine can spin at a bet of 100.
			Assert.All(machines, m => Assert.False(m.CanSpin(100, user)));
			user.SetResource("Bonus", 1);
			user.SetResource("Ticket", 1);
			user.SetResource("Credits", 1);
			// One unit of each resource, though below the bet of 100, is expected to be enough for
			// every machine.
			Assert.All(machines, m => Assert.True(m.CanSpin(100, user)));
		}
	}
}
