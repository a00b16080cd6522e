/*
 * Loads bonus machine workbooks written to temporary .xls files, or passed as streams, through
 * MachineConfig and checks the config each one yields. The MachineType row picks the config class.
 * The tests also pin which sheet values a type keeps and which it replaces: a PickRandom load
 * forces Bonus defaults and auto-spin on, while ConsumeOne keeps its sheet values and turns
 * auto-spin off.
 */
using System;
using System.IO;
using Engine;
using Xunit;
using static Tests.Workbook;

namespace Tests
{
	public class BonusConfigTests
	{
		/// <summary>
		/// A Guid file name gives each call its own file, so tests never read or delete one
		/// another's workbook.
		/// </summary>
		private static string ToTempFile(Workbook workbook)
		{
			return workbook.ToFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls"));
		}

		[Fact]
		public void PickRandomWorkbookLoadsWithBonusDefaultsAndAutoSpin()
		{
			// The TransitionAutoSpin row says false here, yet the load is expected to turn it on.
			string path = ToTempFile(new Workbook()
				.Sheet("Machine", Row("Name", "Nail"), Row("MachineType", "PickRandom"), Row("MinimumPicks", 2),
					Row("TransitionAutoSpin", false))
				.Sheet("Results", Row("Resource", "Amount", "Scale", "Weight"),
					Row("Credits", 5, true, 10), Row("EndBonus", 0, false, 1)));

			var config = Assert.IsType<PickRandomConfig>(MachineConfig.LoadBonusConfigBasedOnName(path));
			// Deleted before the assertions, so a failed assertion still leaves no file behind.
			File.Delete(path);

			Assert.Equal("Nail", config.Name);
			Assert.Equal(2, config.MinimumPicks);
			// Neither MachineCategory nor BetResource is in the sheet, and both are expected to
			// come back as "Bonus".
			Assert.Equal("Bonus", config.MachineCategory);
			Assert.Equal("Bonus", config.BetResource);
			Assert.True(config.TransitionAutoSpin);
			Assert.Equal(2, config.PossibleResults.Count);
			// Row "Credits, 5, true, 10": the Scale column maps to ScaleResult; the next row's
			// Resource name becomes its UnscaledWin.
			Assert.True(config.PossibleResults[0].ScaleResult);
			Assert.Equal("EndBonus", config.PossibleResults[1].UnscaledWin.Name);
		}

		[Fact]
		public void ConsumeOneWorkbookKeepsItsSheetValuesAndDoesNotAutoSpin()
		{
			// Its sheet sets the bet resource, category and auto-spin, which is the reverse of the
			// PickRandom case above.
			string path = ToTempFile(new Workbook()
				.Sheet("Machine", Row("Name", "Token"), Row("MachineType", "ConsumeOne"), Row("BetResource", "Ticket"),
					Row("MachineCategory", "Feature"), Row("TransitionAutoSpin", true)));

			var config = Assert.IsType<ConsumeOneConfig>(MachineConfig.LoadBonusConfigBasedOnName(path));
			File.Delete(path);

			Assert.Equal("Ticket", config.BetResource);
			Assert.Equal("Feature", config.MachineCategory);
			// The sheet's true is overridden to false for this type.
			Assert.False(config.TransitionAutoSpin);
		}

		[Fact]
		public void UnknownMachineTypeIsRefusedAndNoTypeGivesNoConfig()
		{
			string unknown = ToTempFile(new Workbook().Sheet("Machine", Row("Name", "X"), Row("MachineType", "Roulette")));
			string untyped = ToTempFile(new Workbook().Sheet("Machine", Row("Name", "X")));

			// Record.Exception catches the throw, so the deletes below still run and the message
			// can be checked.
			var error = Record.Exception(() => MachineConfig.LoadBonusConfigBasedOnName(unknown));
			var none = MachineConfig.LoadBonusConfigBasedOnName(untyped);
			File.Delete(unknown);
			File.Delete(untyped);

			Assert.Equal("Unknown BonusConfig type 'Roulette'", error.Message);
			// A workbook without a MachineType row gives null rather than an exception.
			Assert.Null(none);
		}

		[Fact]
		public void PeekNameAndCategoryReadsTheMachineSheetAndDefaultsToMain()
		{
			// The Notes sheet comes first and also has a Name row, so a "Pharaoh" result shows
			// that only the Machine sheet is read.
			var details = MachineConfig.PeekNameAndCategory(new Workbook()
				.Sheet("Notes", Row("Name", "not this one"))
				.Sheet("Machine", Row("Name", "Pharaoh"), Row("MachineType", "Main"), Row("MachineCategory", "Vip"))
				.ToStream());
			var uncategorized = MachineConfig.PeekNameAndCategory(new Workbook()
				.Sheet("Machine", Row("Name", "Lucky"), Row("MachineType", "Wheel"))
				.ToStream());

			Assert.Equal("Pharaoh", details.Name);
			Assert.Equal("Main", details.Type);
			Assert.Equal("Vip", details.Category);
			Assert.Equal("Lucky", uncategorized.Name);
			Assert.Equal("Wheel", uncategorized.Type);
			// With no MachineCategory row the category falls back to "Main".
			Assert.Equal("Main", uncategorized.Category);
		}
	}
}
