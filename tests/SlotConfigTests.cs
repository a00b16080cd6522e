/*
 * Checks that SlotConfig and HiLoConfig read a workbook built in memory: machine settings, bets,
 * symbols, reel strips, paylines, rewards and win sounds, with blank rows skipped and bad rewards
 * refused. Machine adds fixed Bets and Symbols sheets to the given Machine rows, and each test
 * adds the sheets it checks before streaming the workbook into the config.
 */
using System;
using System.Linq;
using Engine;
using Xunit;
using static Tests.Workbook;

namespace Tests
{
	public class SlotConfigTests
	{
		/// <summary>
		/// Bets of 100 from level 1 and 500 from level 4; symbols A and B are Normal, and S is a
		/// Scatter with a match sound.
		/// </summary>
		private static Workbook Machine(params object[][] machineRows)
		{
			return new Workbook()
				.Sheet("Machine", machineRows)
				.Sheet("Bets", Row("BetAmount", "MinLevel"), Row(100, 1), Row(500, 4))
				.Sheet("Symbols",
					Row("Name", "Type", "Art", "MatchSound", "MatchAnimation", "HitSound", "AnticipationSound", "AnticipationAnimation"),
					Row("A", "Normal", "a.png", null, null, null, null, null),
					Row("B", "Normal", "b.png", null, null, null, null, null),
					Row("S", "Scatter", "s.png", "ding", null, null, null, null));
		}

		[Fact]
		public void SlotWorkbookLoadsBetsSymbolsReelsPaylinesAndPayouts()
		{
			// Each reel takes three columns: weight, lucky weight and symbol. On reel 2 the S has
			// both weights at 0 and is dropped, so that reel holds only A and B.
			var stream = Machine(Row("Name", "Pharaoh"), Row("ReelCount", 3), Row("VisibleSymbolsPerReel", 3))
				.Sheet("ReelLayout",
					Row("W1", "L1", "S1", "W2", "L2", "S2", "W3", "L3", "S3"),
					Row(10, 20, "A", 10, 20, "A", 10, 20, "A"),
					Row(5, 5, "B", 5, 5, "B", 5, 5, "B"),
					Row(1, 2, "S", 0, 0, "S", 1, 2, "S"))
				// A line's number sits on its first mask row; a spacer row follows each line.
				.Sheet("PayLines",
					Row(1, 0, 0, 0), Row(0, 1, 1, 1), Row(0, 0, 0, 0), Row(0),
					Row(2, 1, 0, 0), Row(0, 0, 1, 0), Row(0, 0, 0, 1))
				.Sheet("Rewards",
					Row("Symbol", "Type", "Count", "RewardType", "Amount"),
					Row("A", "Line", 3, "Credits", 10),
					Row("S", "Scatter", 2, "FreeSpin", 5))
				.ToStream();

			var config = new SlotConfig(stream);

			Assert.Equal("Pharaoh", config.Name);
			Assert.Equal(new[] { 100.0, 500.0 }, config.Bets.Select(b => b.BetAmount));
			Assert.Equal(4, config.Bets[1].MinLevel);
			Assert.Equal(new[] { "A", "B", "S" }, config.Symbols.Select(s => s.Name));
			Assert.Equal("ding", config.Symbols[2].MatchSound);

			Assert.Equal(3, config.Layout.Count);
			Assert.Equal(new[] { "A", "B", "S" }, config.Layout[0].Select(w => w.Symbol.Name));
			Assert.Equal(new[] { "A", "B" }, config.Layout[1].Select(w => w.Symbol.Name));
			Assert.Equal(20, config.Layout[2][0].LuckyWeight);
			// Strip entries share the symbol objects held in config.Symbols.
			Assert.Same(config.Symbols[0], config.Layout[2][0].Symbol);

			Assert.Equal(2, config.Paylines.Count);
			Assert.True(config.Paylines[0].Mask.All(reel => reel.SequenceEqual(new[] { false, true, false })));
			Assert.Equal(new[] { 0, 1, 2 }, config.Paylines[1].Mask.Select(reel => reel.IndexOf(true)));

			var line = Assert.IsType<LinePayout>(config.Payouts[0]);
			Assert.Same(config.Symbols[0], line.Symbol);
			Assert.Equal(3, line.Count);
			Assert.Equal(10, line.Amount);
			Assert.Equal("Credits", line.RewardType);
			// With no Set column the payout falls in the default payline set; its key joins
			// symbol, type and count.
			Assert.Equal("default", line.PaylineSet);
			Assert.Equal("A:Line:3", line.Key);
			var scatter = Assert.IsType<ScatterPayout>(config.Payouts[1]);
			Assert.Equal("S", Assert.Single(scatter.Symbols).Name);
			Assert.Equal("FreeSpin", scatter.RewardType);
			// S is listed as a special symbol.
			Assert.Equal(new[] { "S" }, config.SpecialSymbols);
		}

		[Fact]
		public void BlankRowsInBetsSoundsAndHiLoResultsAreSkipped()
		{
			// No Symbols, ReelLayout or Rewards sheet is given here, and the load still succeeds.
			var config = new SlotConfig(new Workbook()
				.Sheet("Machine", Row("Name", "Pharaoh"), Row("ReelCount", 3), Row("VisibleSymbolsPerReel", 3))
				.Sheet("Bets", Row("BetAmount", "MinLevel"), Row(5, 1), Row(), Row(25, 3))
				.Sheet("Sounds", Row("MinWin", "MaxWin", "Sounds"), Row(), Row(10, 100, "coins:bells"))
				.ToStream());
			var hiLo = new HiLoConfig(new Workbook()
				.Sheet("Results", Row("Step", "Reward", "Weight"), Row(1, 2, 5), Row(), Row(2, 0, 1))
				.ToStream());

			Assert.Equal(new[] { 5.0, 25.0 }, config.Bets.Select(b => b.BetAmount));
			// The Sounds cell is split on colons into two sound names.
			Assert.Equal(new[] { "coins", "bells" }, Assert.Single(config.WinSounds).SoundNames);
			Assert.Equal(new[] { 1, 2 }, hiLo.PossibleResults.Select(r => r.Step));
		}

		[Fact]
		public void AllPaylinesCoverEveryPathThroughTheRows()
		{
			var config = new SlotConfig(Machine(
				Row("Name", "Ways"), Row("ReelCount", 3), Row("VisibleSymbolsPerReel", 2), Row("PaylineLayout", "All")).ToStream());

			// 2 rows on 3 reels: 8 lines, each a different row per reel.
			Assert.Equal(8, config.Paylines.Count);
			var paths = config.Paylines.Select(p => string.Concat(p.Mask.Select(reel => reel.IndexOf(true)))).ToList();
			Assert.Equal(8, paths.Distinct().Count());
			Assert.True(config.Paylines.All(p => p.Mask.All(reel => reel.Count(cell => cell) == 1)));
			// BucketIndex is expected to cycle from 0 to 3 across the eight lines.
			Assert.Equal(new[] { 0, 1, 2, 3, 0, 1, 2, 3 }, config.Paylines.Select(p => p.BucketIndex));
		}

		[Fact]
		public void RewardsWithAnUnknownTypeOrSymbolAreRefused()
		{
			// Record.Exception returns what the constructor throws, so each call yields the
			// refusal for one reward row.
			Func<object[], Exception> load = reward => Record.Exception(() => new SlotConfig(
				Machine(Row("Name", "Pharaoh"), Row("ReelCount", 3), Row("VisibleSymbolsPerReel", 3))
					.Sheet("Rewards", Row("Symbol", "Type", "Count", "RewardType", "Amount"), reward)
					.ToStream()));

			Assert.Equal("Unknown reward payout Type \"Diagonal\"", load(Row("A", "Diagonal", 3, "Credits", 10)).Message);
			// A colon-separated symbol list is checked name by name: Z is not among A, B and S,
			// and the message names the machine.
			Assert.Equal("Couldnt find symbol Z defined on the Reward tab for machine Pharaoh",
				load(Row("A:Z", "SetLine", 3, "Credits", 10)).Message);
		}
	}
}
