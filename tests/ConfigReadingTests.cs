/*
 * Round-trips two engine readers. A manifest workbook is read by MachineManifestConfig, and a
 * MachineResultCollection is written to a gzip temp file and read back into a fresh collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Engine;
using Xunit;
using static Tests.Workbook;

namespace Tests
{
	public class ConfigReadingTests
	{
		[Fact]
		public void ManifestSheetListsEachMachineAndSkipsOtherSheets()
		{
			// Notes has the same header as Manifest, but asserting exactly two entries shows that
			// only the sheet named Manifest is read.
			var stream = new Workbook()
				.Sheet("Notes", Row("Name", "SlotConfig"), Row("Ignored", "ignored.xls"))
				.Sheet("Manifest",
					Row("Name", "SlotConfig", "FreeSpinConfig", "BonusConfig"),
					Row("Pharaoh", "Pharaoh.xls", "PharaohFS.xls", "PharaohBonus.xls"),
					Row("Lucky", "Lucky.xls", null, "LuckyBonus.xls"))
				.ToStream();

			var config = new MachineManifestConfig(stream);

			Assert.Equal(2, config.Manifest.Count);
			Assert.Equal("Pharaoh", config.Manifest[0].MachineName);
			Assert.Equal("PharaohFS.xls", config.Manifest[0].FreeSpinConfig);
			Assert.Equal("Lucky.xls", config.Manifest[1].SlotConfig);
			// Lucky's empty FreeSpinConfig cell is read as null, not as an empty string.
			Assert.Null(config.Manifest[1].FreeSpinConfig);
			Assert.Equal("LuckyBonus.xls", config.Manifest[1].BonusConfig);
		}

		[Fact]
		public void ResultCollectionSurvivesTheGzipFile()
		{
			var collection = new MachineResultCollection();
			// The last argument is the result's extra data, from which GetExtraIntData later
			// yields 4 and 5.
			collection.AddResult(ResultType.BigWin, new List<int> { 1, 2, 3 }, 20f, "4|5/extra");
			collection.AddResult(ResultType.UtterLoss, new List<int> { 7, 8, 9 }, 0f);
			// The weight is changed after AddResult so the file has to carry a non-default value.
			collection.Results[ResultType.BigWin][0].Weight = 2.5f;
			// A GUID name gives each run its own file.
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".gz");

			collection.WriteToFile(path);
			var read = new MachineResultCollection();
			using (var stream = File.OpenRead(path))
			{
				read.ReadFromFile(stream);
			}
			// The file is deleted before the asserts, so a failing assert doesn't leave it in the
			// temp folder.
			File.Delete(path);

			var bigWin = Assert.Single(read.Results[ResultType.BigWin]);
			Assert.Equal("1,2,3", bigWin.ResultString);
			Assert.Equal(2.5f, bigWin.Weight);
			Assert.Equal(new List<int> { 4, 5 }, bigWin.GetExtraIntData());
			Assert.Equal("7,8,9", Assert.Single(read.Results[ResultType.UtterLoss]).ResultString);
			Assert.Throws<IndexOutOfRangeException>(() => read.AddWeightedResultStringFromRawData("3:1.0"));
		}
	}
}
