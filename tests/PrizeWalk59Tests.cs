/*
 * Builds PrizeWalk59 bonus configs from workbooks with Machine, Tokens and Moves sheets and
 * exercises the game in two ways. One runs whole sessions through PrizeWalk59BonusMachine. The
 * other wires the session's parts by hand around an immediate event writer and a seeded LCG, so
 * each part's events land in a list the test reads at once. Layout renders the grid as text, top
 * row first, so token drops, removals and refills can be compared as strings. The tests cover turn
 * payouts and jackpot, refusing turns, weighted move draws, token resolution, and column collapse.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.Machine.M59.PrizeWalk;
using Xunit;
using static Tests.Workbook;

namespace Tests
{
	public class PrizeWalk59Tests
	{
		// Each column is "type multiplier, type, ..." in the order its tokens drop.
		private static Workbook Walk(int width, int height, int lives, string cursor, int turnLimit, string[] columns,
			params object[][] moves)
		{
			var tokens = new List<object[]> { Row("Column", "Type", "Multiplier") };
			for (int x = 0; x < columns.Length; x++)
			{
				// Each token is split on its space, e.g. "credit 3" gives ["credit", "3"] and
				// "life" gives ["life"].
				foreach (string[] token in columns[x].Split(',').Select(t => t.Trim().Split(' ')))
				{
					// A missing multiplier is stored as a null cell; "credit 3" in column 0
					// becomes the row (0, "credit", 3.0).
					tokens.Add(Row(x, token[0], token.Length > 1 ? double.Parse(token[1]) : (object) null));
				}
			}
			// The upgrade multiplier starts at 1 and rises by 0.5, and the jackpot is 10 times the
			// bet, which is 20 with Player's bet of 2.
			return new Workbook()
				.Sheet("Machine", Row("Name", "Walk"), Row("MachineType", "PrizeWalk59"), Row("Width", width),
					Row("Height", height), Row("InitialLivesCount", lives), Row("InitialUpgradeMultiplier", 1),
					Row("UpgradeMultiplierIncrement", 0.5), Row("InitialCursorPosition", cursor),
					Row("TurnLimit", turnLimit), Row("JackpotMultiplier", 10))
				.Sheet("Tokens", tokens.ToArray())
				.Sheet("Moves", new[] { Row("Position", "Move", "Weight") }.Concat(moves).ToArray());
		}

		// A 3 x 2 grid (plus the extra top row), the pawn starting at (1, 0).
		private static PrizeWalk59Config Board()
		{
			// Moves are defined only from (0, 0), weighted 1, 0 and 3, so any other position has
			// no move table.
			return new PrizeWalk59Config(Walk(3, 2, 1, "1, 0", 5,
				new[] { "credit 3, fire, credit 7, life", "credit 1, fire, upgrade, credit 2", "life, end, upgrade, credit 5" },
				Row("0, 0", "1, 0", 1), Row("0, 0", "0, 1", 0), Row("0, 0", "1, 1", 3)).ToStream());
		}

		// Joins the session's classes as PrizeWalk59BonusMachine.CreateSession does, with a seeded LCG.
		private static PrizeWalk59Session Start(PrizeWalk59Config config, User user, uint seed, PrizeWalk59EventList events)
		{
			// Events are written straight into the given list, so a test can inspect them right
			// after each call.
			var writer = new PrizeWalk59ImmediateEventWriter(events);
			// The jackpot amount is fixed here as multiplier times bet: 10 × 2 = 20.
			var context = new PrizeWalk59Context(writer, user, config.BetResource, config.InitialLivesCount,
				config.InitialUpgradeMultiplier, config.UpgradeMultiplierIncrement, config.InitialCursorPosition,
				config.TurnLimit, config.JackpotMultiplier * user.BetAmount);
			var resolver = new PrizeWalk59TokenResolver();
			var factory = new PrizeWalk59ElementFactory(writer, context, resolver);
			var grid = new PrizeWalk59AdvancedGrid(writer, new PrizeWalk59TokenDispenser(config.TokenColumns, factory),
				factory, config.Width, config.Height);
			// The factory and grid each need the other, so the grid is injected after both exist
			// and before Initialize fills the board.
			factory.InjectGrid(grid);
			var session = new PrizeWalk59Session(writer, context, grid,
				new PrizeWalk59Spinner(writer, config.MoveTables, new LCG(seed)),
				new PrizeWalk59TokenCollector(writer, resolver, grid));
			session.Initialize();
			return session;
		}

		private static User Player()
		{
			var user = new User();
			// A bet of 2 scales the payouts: a credit token shows its multiplier times 2 (credit 7
			// shows as C14), and an upgrade pays 2 × the current multiplier.
			user.SetBet(2, 0);
			return user;
		}

		private static PrizeWalk59BonusMachine Machine(Workbook workbook)
		{
			// The factory returns the base config type, so the result is cast to the PrizeWalk59
			// one.
			return new PrizeWalk59BonusMachine(
				(PrizeWalk59Config) MachineConfig.CreateBonusConfigBasedOnType("PrizeWalk59", workbook.ToStream()));
		}

		private static IEnumerable<PrizeWalk59Event> All(IEnumerable<PrizeWalk59Event> events)
		{
			// Flattens nested event groups depth first, each group listed before its own events.
			return events.SelectMany(e =>
				new[] { e }.Concat(All((e as PrizeWalk59EventGroup)?.Events ?? new List<PrizeWalk59Event>())));
		}

		// Rows top first; a credit or upgrade token shows its value.
		private static string Layout(IPrizeWalk59AdvancedGrid grid)
		{
			// Rows 0 to PlayHeight include the extra top row and are reversed to print top first;
			// an empty cell prints ".", others the first letter of their type plus the credits of
			// a credit or upgrade token, since a null concatenates as empty.
			return string.Join(" / ", Enumerable.Range(0, grid.PlayHeight + 1).Reverse().Select(y => string.Join(" ",
				Enumerable.Range(0, grid.Width).Select(x => grid.GetElementAt(new Point(x, y))).Select(e =>
					e == null ? "." : e.PrizeWalk59ElementType.ToString().Substring(0, 1) +
						(e as PrizeWalk59CreditToken)?.Credits + (e as PrizeWalk59UpgradeToken)?.Credits))));
		}

		[Fact]
		public void SessionPlaysItsTurnsPaysEachTurnsWinsAndLogsItsEvents()
		{
			// One move a cell: (0, 0) -> (1, 0) collects credit 4, -> (1, 1) the upgrade, -> (1, 0) the
			// life that fell past the pawn; the third turn reaches the turn limit and wins the jackpot.
			var machine = Machine(Walk(2, 2, 1, "0, 0", 3, new[] { "credit 1, credit 2, credit 3", "credit 4, upgrade, life" },
				Row("0, 0", "1, 0", 1), Row("1, 0", "0, 1", 1), Row("1, 1", "0, -1", 1)));
			User user = Player();
			double credits = user.GetResource("Credits").Count;
			var wins = new List<double>();
			var turns = new List<PrizeWalk59TookTurn>();

			machine.BeginSession(user);
			while (machine.CanTakeTurn())
			{
				machine.TakeTurn();
				// Each turn leaves exactly one PrizeWalk59TookTurn, which holds the turn's nested
				// events.
				turns.Add(Assert.IsType<PrizeWalk59TookTurn>(Assert.Single(machine.Events)));
				wins.Add(machine.LastWinAmount);
			}
			machine.EndSession();

			// Credit 4 × bet 2 = 8, the upgrade pays 2 × multiplier 1 = 2, and the life turn hits
			// the turn limit for the 20 jackpot, 30 in all.
			Assert.Equal(new[] { 8.0, 2, 20 }, wins);
			Assert.Equal(credits + 30, user.GetResource("Credits").Count);
			Assert.Equal(new[] { 1, 2, 3 }, turns.Select(t => t.TurnNumber));
			Assert.Equal(new[] { new Point(1, 0), new Point(1, 1), new Point(1, 0) },
				turns.Select(t => All(t.Events).OfType<PrizeWalk59MovedCursor>().Single().ToPosition));
			Assert.Equal(new[] { typeof(PrizeWalk59ResolvedCreditToken), typeof(PrizeWalk59ResolvedUpgradeToken),
					typeof(PrizeWalk59ResolvedLifeToken) },
				turns.Select(t => All(t.Events).OfType<PrizeWalk59CollectedTokens>().Single().Events[0].GetType()));
			Assert.Equal(2, All(turns[2].Events).OfType<PrizeWalk59WonLives>().Single().CurrentTotal);
			Assert.Equal(20, All(turns[2].Events).OfType<PrizeWalk59WonJackpot>().Single().Amount);
			Assert.Empty(machine.Events);
		}

		[Fact]
		public void TurnWithoutASessionOrAfterTheLastLifeIsLostIsRefused()
		{
			// Every token ends: the first costs the one life, leaving zero, which still plays; the second
			// leaves -1 and ends the game.
			var machine = Machine(Walk(2, 1, 1, "0, 0", 10, new[] { "end", "end" },
				Row("0, 0", "1, 0", 1), Row("1, 0", "-1, 0", 1)));
			// A turn before BeginSession is refused with this message.
			Assert.Equal("Session has not begun yet.",
				Assert.Throws<System.InvalidOperationException>(() => machine.TakeTurn()).Message);
			machine.BeginSession(Player());
			int turns = 0;
			while (machine.CanTakeTurn())
			{
				machine.TakeTurn();
				turns++;
			}

			// Lives go 1 to 0, which still plays, then to -1, which ends the game after two turns.
			Assert.Equal(2, turns);
			Assert.Equal("Can't take another turn.",
				Assert.Throws<System.InvalidOperationException>(() => machine.TakeTurn()).Message);
		}

		[Fact]
		public void SpinnerDrawsTheCursorsMovesByWeight()
		{
			var config = Board();
			var events = new PrizeWalk59EventList();
			var spinner = Start(config, Player(), 11, events).Spinner;
			var table = config.MoveTables[new Point(0, 0)];
			// The same seed replays the spinner's draws, on the assumption of one draw of Next(4)
			// per spin, 4 being the weights' total.
			var draws = new LCG(11);
			var indices = new List<int>();

			for (int i = 0; i < 12; i++)
			{
				spinner.Spin(new Point(0, 0));
				// Weights 1, 0, 3: a draw of 0 takes the first move, 1 to 3 the third.
				int expected = draws.Next(4) < 1 ? 0 : 2;
				var spun = events.OfType<PrizeWalk59SpunSpinner>().Last();
				Assert.Equal(table[expected].MoveVector, spinner.MoveVector);
				Assert.Equal(expected, spun.MoveIndex);
				Assert.Equal(table, spun.PossibleMoves);
				indices.Add(expected);
			}
			// Over twelve spins both weighted moves appear, and the zero-weight move never does.
			Assert.Equal(new[] { 0, 2 }, indices.Distinct().OrderBy(i => i));
			// (2, 2) has no move table, so spinning there fails on the lookup.
			Assert.Throws<KeyNotFoundException>(() => spinner.Spin(new Point(2, 2)));
		}

		[Fact]
		public void CollectorResolvesTheTokenAndRemovesEveryResolvedToken()
		{
			User user = Player();
			var events = new PrizeWalk59EventList();
			var session = Start(Board(), user, 1, events);
			var context = (PrizeWalk59Context) session.Context;
			double credits = user.GetResource("Credits").Count;
			// Starting grid: the top row is credit 7, upgrade and upgrade; the middle row is fire,
			// fire and end; the bottom row is credit 3, the pawn's cell and life.
			Assert.Equal("C14 U2 U2 / F F E / C6 P L", Layout(session.Grid));
			events.Clear();

			// The fire token burns its row, then the column of the fire token caught there (play rows
			// only); the end and fire tokens in the blast are spent without effect.
			session.Consumer.CollectTokenAt(new Point(1, 1));
			// Row 1 is cleared, and the fire token caught at (0, 1) clears (0, 0) below it; only
			// that credit 3 pays, 3 × 2 = 6.
			Assert.Equal("C14 U2 U2 / . . . / . P L", Layout(session.Grid));
			Assert.Equal(credits + 6, user.GetResource("Credits").Count);
			// The end token at (2, 1) was spent in the blast, so lives stay at 1.
			Assert.Equal(1, context.LivesCount);
			var collected = Assert.IsType<PrizeWalk59CollectedTokens>(Assert.Single(events));
			var fire = Assert.IsType<PrizeWalk59ResolvedFireToken>(collected.Events[0]);
			Assert.Equal(new[] { new Point(0, 1), new Point(1, 1), new Point(2, 1), new Point(0, 0) }, fire.AffectedPositions);
			// One removal for each of the four affected cells.
			Assert.Equal(4, collected.Events.OfType<PrizeWalk59RemovedElement>().Count());

			// An upgrade token pays the bet times the multiplier, then raises it for the others.
			session.Consumer.CollectTokenAt(new Point(1, 2));
			Assert.Equal("C14 . U3 / . . . / . P L", Layout(session.Grid));
			Assert.Equal(credits + 8, user.GetResource("Credits").Count);
			Assert.Equal(1.5, context.UpgradeMultiplier);
		}

		[Fact]
		public void CollapseRefillsEachColumnInItsOrderAndDropsTokensPastThePawn()
		{
			var events = new PrizeWalk59EventList();
			var grid = Start(Board(), Player(), 1, events).Grid;
			grid.RemoveTokenAt(new Point(0, 0));
			grid.RemoveTokenAt(new Point(0, 1));
			grid.RemoveTokenAt(new Point(1, 1));
			// The pawn now sits at (1, 1) with (1, 0) empty below it.
			grid.MovePawnTo(new Point(1, 1));
			events.Clear();

			grid.Collapse();

			// Column 0's credit 7 falls to the bottom and the column refills with life and then
			// credit 3, its first entry again. Column 1's upgrade falls past the pawn to (1, 0),
			// and credit 2 (C4) is added above.
			Assert.Equal("C6 C4 U2 / L P E / C14 U2 L", Layout(grid));
			var collapsed = Assert.IsType<PrizeWalk59Collapsed>(Assert.Single(events));
			// New tokens are added above the board, at rows 3 and 4, one position per token,
			// column 0 first.
			Assert.Equal(new[] { new Point(0, 3), new Point(0, 4), new Point(1, 3) },
				collapsed.Events.OfType<PrizeWalk59AddedElement>().Select(e => e.Position));
		}
	}
}
