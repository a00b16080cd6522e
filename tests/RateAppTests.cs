/*
 * Runs the first rate-app dialogs (star rating, request, feedback) and the RateAppDialogV2 flow
 * through the dialog manager, checking their listeners, logged events, support email, opened store
 * URL, saved user file and review reward. The constructor gives each test its own persistent data
 * folder, levels where level 2 needs 100 exp and level 12 needs 1100, the dialog strings, a
 * RateAppConfig and the EnableRateAppFlow experiment. It then creates the user, clears logged
 * events and opened URLs and builds the UI. Open queues a dialog and Click presses a button, and
 * each then runs frames until idle, so the next assertion sees the settled state. ShouldShow is
 * static and reads the user, the config and the experiments directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Engine;
using Host;
using UnityEngine;
using Xunit;
using static Tests.Workbook;

namespace Tests
{
	/// <summary>
	/// The rate-app dialogs, first and second version, through their scripts on the Unity stand-ins.
	/// </summary>
	// GameConfig.Instance, the client's managers and the frame runner are statics: tests that set them share this collection.
	[Collection("GameConfig")]
	public class RateAppTests
	{
		private readonly UILogic ui;
		private readonly User user;

		public RateAppTests()
		{
			FrameRunner.Reset();
			// A fresh temp folder for each test, so the User.json checked after a five-star accept
			// can only come from that test.
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			GameConfig.Instance = new GameConfig(new Workbook()
				.Sheet("Levels", Row("LevelNum", "RequiredExp"), Row(1, 0), Row(2, 100), Row(12, 1100)).ToStream());
			GameStringsUtil.Load(new Workbook().Sheet("Strings", Row("Key", "Value"),
				Row("RateAppDialogText", "Rate us!"), Row("RateAppFeedbackText", "Tell us more"),
				Row("RateAppRequestText1", "Thanks!"), Row("RateAppRequestText2", "Rate in the store?")).ToStream());
			// ShouldShow reads Days, UserLevel, SessionDaysDelayToShowAgain and BigWinMultiplier
			// from here; the five-star flow opens Url and pays CreditReviewReward.
			PlatformConstants.LoadConfigs(new Workbook().Sheet("RateAppConfig",
				Row("Days", 7), Row("UserLevel", 2), Row("SessionDaysDelayToShowAgain", 3), Row("BigWinMultiplier", 10),
				Row("CreditReviewReward", 500), Row("Url", "store://slots"),
				Row("ThankYouMsgTitle", "Thanks"), Row("ThankYouMsgBody", "Enjoy")).ToStream());
			// Without this experiment ShouldShow returns false, as the clearing further down
			// shows.
			UserManager.Instance.Experiments = new List<Experiment> { new Experiment { Name = "EnableRateAppFlow", Value = 1 } };
			user = UserManager.Instance.CreateUser("test-device");
			StatsManager.Instance.Events.Clear();
			Util.OpenedUrls.Clear();
			Prefabs.Register();
			ui = Prefabs.BuildUI();
		}

		private T Open<T>(string prefab) where T : DialogView
		{
			// Runs frames after queueing, so the dialog is shown and its texts are set before the
			// test reads them.
			T dialog = ui.DialogManager.CreateAndQueueDialog<T>(prefab, false, Prefabs.Folder);
			FrameRunner.RunUntilIdle();
			return dialog;
		}

		private static void Click(tk2dUIItem button)
		{
			button.SimulateClick();
			FrameRunner.RunUntilIdle();
		}

		private List<string> Events()
		{
			// Only the event names, in the order they were logged.
			return StatsManager.Instance.Events.ConvertAll(e => e.Key);
		}

		// Installed long enough and at the configured level.
		private void MakeEligible()
		{
			// Exactly 7 days and 100 exp (level 2) sit on the configured limits, so the cases that
			// fall one step short below fail.
			user.Stats.InstallDate = DateTime.UtcNow.AddDays(-7);
			user.Exp = 100;
		}

		[Fact]
		public void StarClickClosesTheDialogAndReportsTheRating()
		{
			var dialog = Open<RateAppDialog>("RateAppDialog");
			// OnStar receives the star count: button index 2 means three stars.
			int rating = 0;
			dialog.OnStar += stars => rating = stars;

			Assert.Equal("Rate us!", dialog.TextContent.text);
			Click(dialog.StarButton[2]);

			Assert.Equal(3, rating);
			Assert.False(dialog.gameObject.activeInHierarchy);
			Assert.Empty(FrameRunner.Exceptions);
		}

		[Fact]
		public void StarClickWithoutListenerLeavesTheDialogOpen()
		{
			// With no OnStar listener, the click neither closes the dialog nor logs anything.
			var dialog = Open<RateAppDialog>("RateAppDialog");

			Click(dialog.StarButton[4]);

			Assert.True(dialog.gameObject.activeInHierarchy);
			Assert.Same(dialog, ui.DialogManager.Current);
			Assert.Empty(Events());
		}

		[Fact]
		public void RequestAndFeedbackRunTheirListenersAndLogOnlyTheCancel()
		{
			var calls = new List<string>();
			var request = Open<RateAppRequest>("RateAppRequest");
			request.OnOKButton += () => calls.Add("request ok");
			Assert.Equal("Rate in the store?", request.TextContent2.text);
			Click(request.OKButton);
			var feedback = Open<RateAppFeedback>("RateAppFeedback");
			feedback.OnClose += () => calls.Add("feedback close");
			Assert.Equal("Tell us more", feedback.TextContent.text);
			Click(feedback.CloseButton);
			var request2 = Open<RateAppRequest>("RateAppRequest");
			// This second request has no listener, but its close still logs a cancel and hides it.
			Click(request2.CloseButton);

			Assert.Equal(new[] { "request ok", "feedback close" }, calls);
			// The OK on the request logs nothing; the feedback close and the second request's
			// close each log a cancel, in that order.
			Assert.Equal(new[] { "emailFeedbackRequestDialogCancel", "reviewRequestDialogCancel" }, Events());
			Assert.False(request.gameObject.activeInHierarchy || feedback.gameObject.activeInHierarchy || request2.gameObject.activeInHierarchy);
			Assert.Empty(FrameRunner.Exceptions);
		}

		[Fact]
		public void ShouldShowAfterABigWinForAnInstalledPlayerAtTheLevel()
		{
			MakeEligible();
			// The multiplier must reach BigWinMultiplier 10: 10 passes, 9.5 does not.
			Assert.True(RateAppDialogV2.ShouldShow(10));
			Assert.False(RateAppDialogV2.ShouldShow(9.5));

			// Six days installed falls short of Days 7; below, 99 exp stays at level 1, short of
			// UserLevel 2.
			user.Stats.InstallDate = DateTime.UtcNow.AddDays(-6);
			Assert.False(RateAppDialogV2.ShouldShow(10));
			MakeEligible();
			user.Exp = 99;
			Assert.False(RateAppDialogV2.ShouldShow(10));
			MakeEligible();
			// Without a RateAppConfig the defaults hold: installed 7 days and level 12.
			PlatformConstants.LoadConfigs(new Workbook().Sheet("Other", Row("Key", "Value")).ToStream());
			Assert.False(RateAppDialogV2.ShouldShow(10));
			// 1100 exp reaches level 12, the default level.
			user.Exp = 1100;
			Assert.True(RateAppDialogV2.ShouldShow(10));

			UserManager.Instance.Experiments.Clear();
			Assert.False(RateAppDialogV2.ShouldShow(10));
			UserManager.Instance.Experiments.Add(new Experiment { Name = "EnableRateAppFlow", Value = 1 });
			// A LastRatingDate for this game version keeps the dialog from coming back.
			user.SetDate("LastRatingDate" + PlatformConstants.GAME_VERSION, DateTime.UtcNow);
			Assert.False(RateAppDialogV2.ShouldShow(10));
		}

		[Fact]
		public void AfterTheFirstShowingItWaitsMoreSessionDaysThanTheDelay()
		{
			MakeEligible();
			// Opening the V2 dialog resets RatingSessionDays to 0; after that the count must
			// exceed the delay of 3, so 3 fails and 4 passes.
			user.GetResource("RatingSessionDays").Count = 9;
			Open<RateAppDialogV2>("RateAppDialog_Step1");

			Assert.Equal(0, user.GetResource("RatingSessionDays").Count);
			user.GetResource("RatingSessionDays").Count = 3;
			Assert.False(RateAppDialogV2.ShouldShow(10));
			user.GetResource("RatingSessionDays").Count = 4;
			Assert.True(RateAppDialogV2.ShouldShow(10));
		}

		[Fact]
		public void FiveStarsLeadToTheStoreAndTheReviewReward()
		{
			MakeEligible();
			var dialog = Open<RateAppDialogV2>("RateAppDialog_Step1");
			// Submit with no star chosen keeps the dialog open.
			Click(dialog.SubmitButton);
			Assert.Same(dialog, ui.DialogManager.Current);

			// StarButtons[4] means five stars, which leads to the five-star dialog.
			Click(dialog.StarButtons[4]);
			Click(dialog.SubmitButton);
			var fiveStar = Assert.IsType<RateAppDialogV2FiveStar>(ui.DialogManager.Current);
			Click(fiveStar.AcceptButton);

			// Accepting saves the user, opens the configured store URL and shows the thank-you
			// dialog titled from ThankYouMsgTitle, all before any reward is paid.
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "User.json")));
			Assert.Equal(new[] { "store://slots" }, Util.OpenedUrls);
			var thanks = Assert.IsType<GenericDialog>(ui.DialogManager.Current);
			Assert.Equal("Thanks", thanks.Title.text);
			Assert.Equal(100, user.Credits);
			Click(thanks.OKButton);

			// OK on the thank-you dialog adds CreditReviewReward (100 + 500 = 600) and refreshes
			// the display.
			Assert.Equal(600, user.Credits);
			Assert.Equal("600", ui.CurrentSlotMachineUI.CreditsDisplay.text);
			// The rating date for this version is now set, so ShouldShow stays false from here on.
			Assert.NotNull(user.GetDate("LastRatingDate" + PlatformConstants.GAME_VERSION));
			Assert.Equal(new[] { "rateDialogView", "rateDialogStarClicked", "reviewRequestDialogView", "reviewRequestDialogAccept" }, Events());
			Assert.Empty(FrameRunner.Exceptions);
		}

		[Fact]
		public void FiveStarCollectBonusEventCarriesTheReviewReward()
		{
			MakeEligible();
			// With PivDataPipeline on, the reward is also queued as a collect_bonus analytics
			// event.
			UserManager.Instance.Experiments.Add(new Experiment { Name = "PivDataPipeline", Value = 1 });
			// Without a network id the analytics events wait in the queue, where the test reads them.
			Astro.RocketNetwork.Id = null;
			// Drops any queue left by an earlier test, so the event read below must come from a
			// queue made during this test.
			PivStatManager.EventQueue = null;
			var dialog = Open<RateAppDialogV2>("RateAppDialog_Step1");
			Click(dialog.StarButtons[4]);
			Click(dialog.SubmitButton);
			Click(Assert.IsType<RateAppDialogV2FiveStar>(ui.DialogManager.Current).AcceptButton);

			var bonus = Assert.Single(PivStatManager.EventQueue, e => e.EventName == "collect_bonus");
			// value1 carries the 500 review reward.
			Assert.Equal(500.0, bonus.EventDict["value1"]);
		}

		[Fact]
		public void TwoStarsLeadToTheSupportEmail()
		{
			MakeEligible();
			var dialog = Open<RateAppDialogV2>("RateAppDialog_Step1");
			// StarButtons[1] means two stars, which leads to the low-star dialog.
			Click(dialog.StarButtons[1]);
			Click(dialog.SubmitButton);
			var lowStar = Assert.IsType<RateAppDialogV2LowStar>(ui.DialogManager.Current);
			Click(lowStar.SendEmailButton);

			var email = Assert.Single(UserManager.Instance.SupportEmails);
			Assert.Equal("RateApp", email.Key);
			// Sending the email closes the flow and, unlike the five-star path, sets no rating
			// date, so the dialog can still come back.
			Assert.Null(ui.DialogManager.Current);
			Assert.Null(user.GetDate("LastRatingDate" + PlatformConstants.GAME_VERSION));
			Assert.Empty(FrameRunner.Exceptions);
		}
	}
}
