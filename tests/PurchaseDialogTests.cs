/*
 * Drives the purchase message, celebration and protection dialogs against a purchase that the
 * tests place in PlatformConstants.PurchaseManager, then reads the dialogs' text meshes, button
 * states, the user's credits and the logged stats events and support emails. The constructor
 * resets the frame runner, loads a one-level game config and a resource config naming Gems,
 * creates the user and clears logged events, so each test starts from that state. Each test wires
 * the dialog's children by hand and runs frames with FrameRunner.RunUntilIdle where the dialog's
 * setup has to happen before the test calls the dialog's methods.
 */
using System.Collections.Generic;
using Engine;
using Host;
using UnityEngine;
using Xunit;
using static Tests.Workbook;

namespace Tests
{
	/// <summary>
	/// The purchase dialogs after a purchase the test sets (the app store is not here).
	/// </summary>
	// GameConfig.Instance, the client's managers and the frame runner are statics: tests that set them share this collection.
	[Collection("GameConfig")]
	public class PurchaseDialogTests
	{
		/// <summary>
		/// The user created in the constructor; the protection dialog adds its credits to this
		/// user.
		/// </summary>
		private readonly User user;

		public PurchaseDialogTests()
		{
			FrameRunner.Reset();
			GameConfig.Instance = new GameConfig(new Workbook().Sheet("Levels", Row("LevelNum", "RequiredExp"), Row(1, 0)).ToStream());
			PlatformConstants.LoadConfigs(new Workbook().Sheet("ResourceConfig", Row("ResourceName", "Gems")).ToStream());
			user = UserManager.Instance.CreateUser("test-device");
			// Cleared so that Assert.Single on the events sees only what the test itself logs.
			StatsManager.Instance.Events.Clear();
		}

		// The purchase as the store would report it, with a +50% coupon and 10% protection.
		private static PurchasePackage Purchase(double credits, params Resource[] grants)
		{
			// Each call replaces the global purchase manager, so a later call overrides an earlier
			// one; the dialogs read the package, the credits, CouponBonus and the protection rate
			// from it.
			var package = new PurchasePackage { Price = 5, Grants = new List<Resource>(grants) };
			PlatformConstants.PurchaseManager = new PurchaseManager
			{
				LastPurchasedPackage = package,
				LastPurchasedPackageCredits = credits,
				CouponBonus = 0.5,
				PurchaseProtection = new PurchaseProtection { PurchaseProtectionAmount = 0.1 }
			};
			return package;
		}

		[Fact]
		public void MessageDialogShowsTheLongerErrorAndSupportFromTheThirdShowing()
		{
			var dialog = new GameObject("PurchaseMessageDialog").AddComponent<PurchaseMessageDialog>();
			dialog.Text = Prefabs.Child<tk2dTextMesh>(dialog, "Text");
			dialog.CloseButton = Prefabs.Child<tk2dUIItem>(dialog, "CloseButton");
			dialog.CustomerSupportButton = Prefabs.Child<tk2dUIItem>(dialog, "SupportButton");
			FrameRunner.RunUntilIdle();

			dialog.ShowWaiting();
			Assert.Equal(PurchaseMessageDialog.DefaultWaitingText, dialog.Text.text);
			Assert.False(dialog.CloseButton.gameObject.activeSelf);
			dialog.ShowSuccess();
			Assert.Equal(PurchaseMessageDialog.DefaultSuccessText, dialog.Text.text);
			// Waiting, success and this error make three showings, which is what switches the text
			// to DefaultError2Text and reveals the support button.
			dialog.ShowError("gold_1");
			Assert.Equal(PurchaseMessageDialog.DefaultError2Text, dialog.Text.text);
			Assert.True(dialog.CustomerSupportButton.gameObject.activeSelf);

			dialog.CustomerSupportButton.SimulateClick();
			// The support click sends one email keyed PaymentFailure, and its payload carries the
			// package name that was passed to ShowError.
			var email = Assert.Single(UserManager.Instance.SupportEmails);
			Assert.Equal("PaymentFailure", email.Key);
			Assert.Equal("gold_1", Assert.IsType<PurchaseFailedPayload>(email.Value).PackageName);
		}

		[Fact]
		public void MessageDialogShowsTheShortErrorBeforeTheThirdShowing()
		{
			var dialog = new GameObject("PurchaseMessageDialog").AddComponent<PurchaseMessageDialog>();
			dialog.Text = Prefabs.Child<tk2dTextMesh>(dialog, "Text");
			dialog.CustomerSupportButton = Prefabs.Child<tk2dUIItem>(dialog, "SupportButton");

			// Only two showings; no frame runs and no close button is wired, so ShowError alone is
			// expected to set the short text and keep support hidden.
			dialog.ShowError("gold_1");
			dialog.ShowError("gold_1");

			Assert.Equal(PurchaseMessageDialog.DefaultErrorText, dialog.Text.text);
			Assert.False(dialog.CustomerSupportButton.gameObject.activeSelf);
		}

		/// <summary>
		/// With credits of 10000 the shown amount is 10000 × (1 + 0.5) = 15,000 beside the credits
		/// icon; with no credits the 20 Gems grant is shown instead as 20 × 1.5 = 30, with the
		/// resource icon and its name.
		/// </summary>
		[Theory]
		[InlineData(10000, "+15,000", true)]
		[InlineData(0, "+30", false)]
		public void CelebrationCountsUpTheGrantAfterTheCoupon(double credits, string shown, bool creditsIcon)
		{
			var dialog = new GameObject("PurchaseCelebrationDialog").AddComponent<PurchaseCelebrationDialog>();
			dialog.CreditsText = Prefabs.Child<tk2dTextMesh>(dialog, "CreditsText");
			dialog.VIPText = Prefabs.Child<tk2dTextMesh>(dialog, "VIPText");
			dialog.ResourceNameText = Prefabs.Child<tk2dTextMesh>(dialog, "ResourceNameText");
			dialog.CreditsIcon = Prefabs.Child<tk2dSprite>(dialog, "CreditsIcon");
			dialog.ResourceIcon = Prefabs.Child<tk2dSprite>(dialog, "ResourceIcon");
			FrameRunner.RunUntilIdle();

			dialog.SetData(Purchase(credits, new Resource { Name = "Gems", Count = 20 }, new Resource { Name = "VIPPoints", Count = 50 }));
			FrameRunner.RunUntilIdle();

			Assert.Equal(shown, dialog.CreditsText.text);
			// The VIPPoints grant is shown as its plain count, without the coupon.
			Assert.Equal("+50 VIP", dialog.VIPText.text);
			Assert.Equal(creditsIcon, dialog.CreditsIcon.gameObject.activeSelf);
			Assert.Equal(!creditsIcon, dialog.ResourceIcon.gameObject.activeSelf);
			Assert.Equal(creditsIcon ? "" : "GEMS ADDED:", dialog.ResourceNameText.text);
		}

		[Fact]
		public void CelebrationGivenItsDataInTheFrameItIsMadeShowsTheGrantOnceItStarts()
		{
			var dialog = new GameObject("PurchaseCelebrationDialog").AddComponent<PurchaseCelebrationDialog>();
			dialog.CreditsText = Prefabs.Child<tk2dTextMesh>(dialog, "CreditsText");
			dialog.VIPText = Prefabs.Child<tk2dTextMesh>(dialog, "VIPText");
			// SetData runs before any frame, so the texts must be filled once the dialog starts:
			// 20000 × 1.5 = 30,000.
			dialog.SetData(Purchase(20000, new Resource { Name = "VIPPoints", Count = 50 }));

			FrameRunner.RunUntilIdle();

			Assert.Equal("+30,000", dialog.CreditsText.text);
			Assert.Equal("+50 VIP", dialog.VIPText.text);
		}

		[Fact]
		public void ProtectionAddsRateTimesCreditsAndLogsIt()
		{
			// Built so that the OK click has a slot machine credits display to refresh.
			UILogic ui = Prefabs.BuildUI();
			var dialog = new GameObject("PurchaseProtectionDialog").AddComponent<PurchaseProtectionDialog>();
			dialog.Amount = Prefabs.Child<tk2dTextMesh>(dialog, "Amount");
			dialog.OKButton = Prefabs.Child<tk2dUIItem>(dialog, "OKButton");
			Purchase(10000, new Resource { Name = "Credits", Count = 10000 });

			// Init is expected to credit the user: 10000 credits × 1.5 coupon × 0.1 protection =
			// 1,500, and 1600 is that amount added to the user's 100.
			dialog.Init();
			FrameRunner.RunUntilIdle();
			Assert.Equal("1,500", dialog.Amount.text);
			Assert.Equal(1600, user.Credits);
			// Exactly one stats event, carrying the added amount as a double under Amount.
			var logged = Assert.Single(StatsManager.Instance.Events);
			Assert.Equal("PurchaseProtectionDialogView", logged.Key);
			Assert.Equal(1500.0, logged.Value["Amount"]);

			dialog.OKButton.SimulateClick();
			// After OK the credits display shows the new balance and the dialog is hidden.
			Assert.Equal("1,600", ui.CurrentSlotMachineUI.CreditsDisplay.text);
			Assert.False(dialog.gameObject.activeInHierarchy);
			// No frame run by this test recorded an exception.
			Assert.Empty(FrameRunner.Exceptions);
		}
	}
}
