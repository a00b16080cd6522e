/*
 * Applies a user mod workbook to a user once and deletes that user's mod files from a local folder
 * that stands in for S3. A mod's Version is added to the user's history, so a second run of the
 * same mod is refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Amazon.S3;
using Engine;
using Xunit;
using static Tests.Workbook;

namespace Tests
{
	public class UserModTests
	{
		[Fact]
		public void ModAppliesOnceAndRemovesTheUsersModFiles()
		{
			var mod = new UserMod(new Workbook()
				.Sheet("Data", Row("Version", "mod-7"), Row("Message", "Welcome back"))
				.Sheet("Changes", Row("Name", "Count", "Type"),
					Row("Credits", 20, "delta"), Row("Credits", 100, "absolute"), Row("Gems", 5, "delta"), Row("Coins", 9, "Absolute"))
				.ToStream());
			// The client's root is a new temporary folder, so the user's Slots folder holds only
			// the three files written here.
			AmazonS3Client.RootDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			string folder = Path.Combine(AmazonS3Client.RootDirectory, "example-staging", "Slots", "Users", "user-1");
			Directory.CreateDirectory(folder);
			foreach (string name in new[] { "UserMod.bytes", "UserMod.json", "Save.json" })
			{
				File.WriteAllText(Path.Combine(folder, name), "x");
			}
			var user = new User { UserID = "user-1", UserModHistory = new List<string>() };

			// The first run applies the mod. The second returns false because "mod-7" is already
			// in the history.
			Assert.True(mod.TryExecuteMod(user, "Slots", false));
			Assert.False(mod.TryExecuteMod(user, "Slots", false));

			Assert.Equal("Welcome back", mod.Message);
			// Credits end at 120 after a delta of 20 and an absolute of 100. The Coins row typed
			// "Absolute" leaves Coins at 0.
			Assert.Equal(120, user.Credits);
			Assert.Equal(5, user.GetResource("Gems").Count);
			Assert.Equal(0, user.GetResource("Coins").Count);
			Assert.Equal(new[] { "mod-7" }, user.UserModHistory);
			// A mod without a Changes sheet is still applied and recorded.
			Assert.True(new UserMod(new Workbook().Sheet("Data", Row("Version", "mod-8")).ToStream()).TryExecuteMod(user));
			Assert.Equal(new[] { "mod-7", "mod-8" }, user.UserModHistory);
			// Only Save.json is left, so both UserMod files were removed.
			Assert.Equal(new[] { Path.Combine(folder, "Save.json") }, Directory.GetFiles(folder));
			Directory.Delete(AmazonS3Client.RootDirectory, true);
		}
	}
}
