/*
 * Tests for the player account, all reading one shared game config. Each test starts from NewUser,
 * which builds a config workbook in memory, installs it as GameConfig.Instance and sets up a user
 * for one device. The tests cover level-ups and change events, deep copies, saving and loading
 * through UserManager, active achievements, and tournament progress, places and rewards. The user,
 * UserManager and the tournament code all read that static config, so it must be set before any of
 * them is used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Engine;
using Xunit;
using static Tests.Workbook;

namespace Tests
{
	// GameConfig.Instance is one static the user reads: tests that set it share this collection.
	[Collection("GameConfig")]
	public class UserAccountTests
	{
		private static User NewUser()
		{
			// Levels need 0, 100 and 300 exp. Two Spin achievements (10 and 100) are in group 1
			// and a BigWin achievement is in group 2. One tournament config pays set shares of the
			// pool, and the daily bonus comes every 60 minutes.
			var stream = new Workbook()
				.Sheet("Levels", Row("LevelNum", "RequiredExp"), Row(1, 0), Row(2, 100), Row(3, 300))
				.Sheet("Achievements", Row("Action", "Target", "Count", "Group"),
					Row("Spin", null, 10, 1), Row("Spin", null, 100, 1), Row("BigWin", "Pharaoh", 1, 2))
				.Sheet("TournamentConfigs",
					Row("MachineName", "PercentRewardFirstPlace", "PercentRewardSecondPlace", "PercentRewardThirdPlace",
						"PercentRewardTopTwenty", "PercentRewardTopFifty"),
					Row("Pharaoh", 0.5, 0.25, 0.1, 0.01, 0.001))
				.Sheet("ManagedGameConfig", Row("DailyBonusFrequency", 60))
				.ToStream();
			// Installing the config comes first, because EnsureSetup and every later call on the
			// user read GameConfig.Instance.
			GameConfig.Instance = new GameConfig(stream);
			var user = new User();
			user.EnsureSetup("device-1");
			return user;
		}

		[Fact]
		public void NewUserLevelsUpKeepsItsValuesAndMakesASavableCopy()
		{
			User user = NewUser();
			var levels = new List<int>();
			var credits = new List<double>();
			user.OnLevelChanged += level => levels.Add(level);
			user.OnCreditsChanged += (oldValue, newValue) => credits.Add(newValue);

			// The ID checked here is a fixed value for "device-1", so it is the same on every run.
			Assert.Equal("aced147f-732b-56b0-9dfc-0007c5feea28", user.UserID);
			Assert.Equal(60, user.DailyBonusMinuteDuration);
			Assert.Equal(2, user.NextLevel.LevelNum);
			// 150 exp passes level 2's 100 but not level 3's 300, so the handler records levels 1
			// and 2, and the next level becomes 3.
			user.UpdateResource(new Resource { Name = "Exp", Count = 150 });
			Assert.Equal(new[] { 1, 2 }, levels);
			Assert.Equal(3, user.NextLevel.LevelNum);
			// The += 50 adds nothing to the handler's record; only the later assignment to 150 is
			// recorded.
			user.Credits += 50;
			user.Credits = 150;
			Assert.Equal(new[] { 150.0 }, credits);
			user.SetResource("Gems", 7);
			user.SetFlag("Tutorial");
			user.SetDate("LastSale", new DateTime(2020, 1, 2));

			User copy = user.ToSavableDeepCopy();
			Assert.Equal(user.UserID, copy.UserID);
			Assert.Equal(150, copy.Credits);
			Assert.Equal(2, copy.Level.LevelNum);
			Assert.Equal(7, copy.GetResource("Gems").Count);
			Assert.True(copy.HasFlag("Tutorial"));
			Assert.Equal(new DateTime(2020, 1, 2), copy.GetDate("LastSale"));
			// Changing the copy's resource, flag and date leaves the original's values unchanged,
			// as the next three asserts check.
			copy.SetResource("Gems", 1);
			copy.UnsetFlag("Tutorial");
			copy.SetDate("LastSale", DateTime.MinValue);
			Assert.Equal(7, user.GetResource("Gems").Count);
			Assert.True(user.HasFlag("Tutorial"));
			Assert.Equal(new DateTime(2020, 1, 2), user.GetDate("LastSale"));

			// Exp added past the highest level is capped at its requirement.
			user.UpdateResource(new Resource { Name = "Exp", Count = 1000 });
			Assert.Equal(300, user.Exp);
			Assert.Equal(3, user.Level.LevelNum);
			Assert.Null(user.NextLevel);
		}

		[Fact]
		public void TheSavedPlayerComesBackAsItWasSaved()
		{
			NewUser();
			// Each run saves to a new temporary folder, so no save from an earlier run is found
			// and LoadUser returns null.
			UnityEngine.Application.persistentDataPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Assert.Null(UserManager.Instance.LoadUser("device-1"));
			User user = UserManager.Instance.CreateUser("device-1");
			user.Exp = 150;
			user.Credits = 114;
			// 60 minutes times the 0.5 multiplier gives the 30-minute duration checked after
			// loading.
			user.Resources["DailyBonusTimeMultiplier"] = new Resource { Name = "DailyBonusTimeMultiplier", Count = 0.5 };
			UserManager.Instance.Save(true);

			User loaded = UserManager.Instance.LoadUser("device-1");

			Assert.NotSame(user, loaded);
			Assert.Same(loaded, UserManager.Instance.User);
			Assert.Equal(2, loaded.Level.LevelNum);
			// The frequency of 60 minutes, halved once: the computed duration read back changes nothing.
			Assert.Equal(30, loaded.DailyBonusMinuteDuration);
			// The saved file must match a fresh field-including JSON serialization of the loaded
			// user's savable copy, so a load followed by a save gives back the same file.
			Assert.Equal(File.ReadAllText(Path.Combine(UnityEngine.Application.persistentDataPath, "User.json")),
				JsonSerializer.Serialize(loaded.ToSavableDeepCopy(), new JsonSerializerOptions { IncludeFields = true }));
		}

		[Fact]
		public void ActiveAchievementsAreTheUncompletedOnes()
		{
			User user = NewUser();
			// All three achievements start active, and group 1 holds two of them.
			Assert.Equal(3, GameConfig.Instance.GetActiveAchievements(user).Count);
			Assert.Equal(2, GameConfig.Instance.GetActiveAchievements(user, 1).Count);

			// Completing the Spin-10 achievement leaves the 100-spin one and the BigWin one
			// active.
			GameConfig.Instance.Achievements[0].Complete(user);

			Assert.Equal(new double[] { 100, 1 }, GameConfig.Instance.GetActiveAchievements(user).Select(a => a.Count));
			Assert.Equal(100, GameConfig.Instance.GetActiveAchievements(user, 1).Single().Count);
		}

		[Fact]
		public void TournamentStepsPlacesAndPays()
		{
			User user = NewUser();
			// The step puts each opponent past its last completed stretch (200 and 50), on the way to the
			// end of the stretch it is in (500 and 80).
			var tournament = new Tournament
			{
				StartTime = DateTime.UtcNow - TimeSpan.FromMinutes(30),
				Duration = TimeSpan.FromHours(1),
				TotalRewardPool = 1000,
				UserCurrentScore = 120,
				HasWonOneSpin = true,
				Opponents = new List<TournamentEntrant>
				{
					Entrant(Point(0, 0, 50), Point(40, 50, 80)),
					Entrant(Point(0, 0, 100), Point(20, 100, 200), Point(50, 200, 500)),
				}
			};
			// The tournament is halfway through its hour, so the current pool is about half of the
			// 1000 total.
			user.SetTournamentForMachine("Pharaoh", tournament);

			Assert.False(user.UpdateTournament("Pharaoh"));
			Assert.InRange(tournament.CurrentRewardPool, 499, 501);
			Assert.InRange(tournament.Opponents[0].CurrentScore, 200.000001, 500);
			Assert.InRange(tournament.Opponents[1].CurrentScore, 50.000001, 80);
			// The user's 120 falls between the opponents' scores, which gives zero-based place 1.
			Assert.Equal(1, user.GetPlaceInTournament("Pharaoh"));
			// Rewards come from the total pool of 1000: 0.5 gives 500 for place 0, 0.25 gives 250,
			// 0.1 gives 100, 0.01 gives 10 up to place 19, 0.001 gives 1 up to place 49, and place
			// 50 gets 0.
			Assert.Equal(new double[] { 500, 250, 100, 10, 1, 0 },
				new[] { 0, 1, 2, 19, 49, 50 }.Select(place => user.CalculateTournamentRewardForPlace("Pharaoh", place)));

			Assert.Equal(250, user.GrantTournamentReward("Pharaoh"));
			Assert.Equal(350, user.Credits);

			// A start two hours ago is past the one-hour duration, so the update now reports the
			// tournament as expired.
			tournament.StartTime = DateTime.UtcNow - TimeSpan.FromHours(2);
			Assert.True(user.UpdateTournament("Pharaoh"));

			// Not won, but the player has gone from level 1 to 3 since it started: it stays expired.
			tournament.HasWonOneSpin = false;
			tournament.UserLevelAtTournamentStart = 1;
			user.UpdateResource(new Resource { Name = "Exp", Count = 300 });
			Assert.True(user.UpdateTournament("Pharaoh"));
		}

		[Fact]
		public void DoubleOrNothingWonCompletesTheTurnAndOneLostToZeroDoesNot()
		{
			User user = NewUser();
			user.SetTournamentForMachine("Pharaoh", new Tournament { StartTime = DateTime.UtcNow, Duration = TimeSpan.FromHours(1),
				TotalRewardPool = 1000, Opponents = new List<TournamentEntrant> { new TournamentEntrant { CurrentScore = 50 } } });
			// This winning spin scores 40 against one opponent at 50.
			user.RecordSpin("Pharaoh", 1, 40, true);

			// Doubling to 80 beats the opponent, so the finished turn records place 0 and 500,
			// which is 0.5 of the 1000 pool.
			user.RecordDoubleOrNothing("Pharaoh", 40);
			user.CompleteTurn("Pharaoh");
			Assert.Equal((0, 500), (user.TournamentCollection.History.Single().Place, user.TournamentCollection.History.Single().Prize));
			Assert.Equal(500, user.GrantTournamentReward("Pharaoh"));

			// Losing 80 drops the score to 0, and completing this turn adds nothing to
			// TournamentsPlayed.
			user.RecordDoubleOrNothing("Pharaoh", -80);
			user.CompleteTurn("Pharaoh");
			Assert.Equal(1, user.TournamentCollection.TournamentsPlayed);
		}

		private static TournamentEntrant Entrant(params TournamentDataPoint[] recording)
		{
			return new TournamentEntrant { Recording = recording.ToList() };
		}

		/// <summary>
		/// Time is the offset from the tournament start at which a recorded stretch begins, going
		/// from startScore to endScore.
		/// </summary>
		private static TournamentDataPoint Point(int minutes, double startScore, double endScore)
		{
			return new TournamentDataPoint { Time = TimeSpan.FromMinutes(minutes), StartScore = startScore, EndScore = endScore };
		}
	}
}
