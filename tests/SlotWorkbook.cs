using System.Collections.Generic;
using System.Linq;
using Engine;
using static Tests.Workbook;

namespace Tests
{
	/// <summary>
	/// A small slot machine's workbook and a game config with a user to play it: 3 reels of 3
	/// rows, every reel the strip A B C S W X (W wild, X a wild paying double, S scatter), one
	/// payline on the middle row, bets scaling from 1.
	/// </summary>
	public static class SlotWorkbook
	{
		public static readonly string[] Strip = { "A", "B", "C", "S", "W", "X" };

		/// <summary>
		/// The Machine sheet's rows (extra key/value rows come after the defaults, so they win) with
		/// Bets, Symbols, ReelLayout and PayLines; the caller adds Rewards and any other sheet.
		/// </summary>
		public static Workbook Machine(params object[][] machineRows)
		{
			return Machine(null, null, machineRows);
		}

		/// <summary>
		/// As Machine, with each strip position weighted as given (the same on every reel; the reader
		/// leaves out positions of weight 0) and the PayLines sheet's rows, when given.
		/// </summary>
		public static Workbook Machine(int[] stripWeights, object[][] payLines, params object[][] machineRows)
		{
			stripWeights = stripWeights ?? new[] { 1, 1, 1, 1, 1, 1 };
			payLines = payLines ?? new[] { Row(1, 0, 0, 0), Row(0, 1, 1, 1), Row(0, 0, 0, 0) };
			var rows = new List<object[]>
			{
				Row("Name", "Pharaoh"), Row("ReelCount", 3), Row("VisibleSymbolsPerReel", 3),
				Row("BetResource", "Credits"), Row("ScalingBet", true),
			};
			rows.AddRange(machineRows);
			var layout = new List<object[]> { Row("W1", "L1", "S1", "W2", "L2", "S2", "W3", "L3", "S3") };
			layout.AddRange(Strip.Select((s, i) => Row(stripWeights[i], 0, s, stripWeights[i], 0, s, stripWeights[i], 0, s)));
			return new Workbook()
				.Sheet("Machine", rows.ToArray())
				.Sheet("Bets", Row("BetAmount", "MinLevel"), Row(1, 1))
				.Sheet("Symbols",
					Row("Name", "Type", "Art", "MatchSound", "MatchAnimation", "HitSound", "AnticipationSound", "AnticipationAnimation", "Multiplier"),
					Row("A", "Normal", "a", null, null, null, null, null, 1),
					Row("B", "Normal", "b", null, null, null, null, null, 1),
					Row("C", "Normal", "c", null, null, null, null, null, 1),
					Row("S", "Scatter", "s", null, null, null, null, null, 1),
					Row("W", "Wild", "w", null, null, null, null, null, 1),
					Row("X", "Wild", "x", null, null, null, null, null, 2))
				.Sheet("ReelLayout", layout.ToArray())
				.Sheet("PayLines", payLines);
		}

		/// <summary>
		/// Sets the game config (levels of 10 and 50 exp, 2 exp per credit bet, 500 credits for
		/// level 2; the achievements given as Action, Target, Count rows) and returns a set-up user
		/// holding 1000 credits.
		/// </summary>
		public static User Player(params object[][] achievements)
		{
			var stream = new Workbook()
				.Sheet("Levels", Row("LevelNum", "RequiredExp", "ExpSpinMultiplier", "CreditGrant"),
					Row(1, 0, 2, 0), Row(2, 10, 2, 500), Row(3, 50, 2, 0))
				.Sheet("Achievements", new[] { Row("Action", "Target", "Count", "Group") }.Concat(achievements).ToArray())
				.ToStream();
			GameConfig.Instance = new GameConfig(stream);
			var user = new User();
			user.EnsureSetup("device-1");
			user.Credits = 1000;
			return user;
		}

		/// <summary>
		/// Options that stop the reels on these strip positions (the middle row's symbol).
		/// </summary>
		public static SpinOptions Stops(params int[] positions)
		{
			return new SpinOptions { FinalPositionsOverride = positions.ToList() };
		}
	}
}
