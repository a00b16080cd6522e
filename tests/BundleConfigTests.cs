/*
 * Builds an in-memory workbook with carousel, iOS ad placement, ad throttle and experiment sheets,
 * loads it through BundleConfig, and checks what each of its lists holds. A log handler is
 * attached only around the constructor. It captures the messages about the unknown carousel type.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;
using Xunit;
using static Tests.Workbook;

namespace Tests
{
	public class BundleConfigTests
	{
		[Fact]
		public void BundlesWorkbookFillsCarouselAdsAndExperiments()
		{
			// The carousel sheet has three rows: one full row, one whose type is no CarouselType,
			// and one with only a type. The asserts expect the second to be dropped and the third
			// kept with defaults.
			var stream = new Workbook()
				.Sheet("LobbyCarousel",
					Row("Type", "Experiment", "Variant", "Prefab", "Image", "Item", "Friendly"),
					Row("Sales", "SaleTest", 1, "SalePrefab", "sale.png", "Sale", "Big Sale"),
					Row("NoSuchType", null, 2, null, null, null, null),
					Row("RateApp", null, null, null, null, null, null))
				.Sheet("AdPlacementsIOS",
					Row("Name", "ShowToPayers", "UseNetworkThrottle", "IsActive", "IsSale", "Group", "SaleCheck", "Network1", "Network2"),
					Row("Interstitial", true, false, true, false, "Lobby", "NoSale", "NetA", "NetB"))
				.Sheet("AdThrottles", Row("Name", "ThrottleTime"), Row("Interstitial", 30))
				.Sheet("ExperimentSettings", Row("Name", "Type", "Value", "Salt"),
					Row("NewLobby", "Split", 50, "pepper"), Row("CardColor", "Substitution", 2, "unread"))
				.ToStream();
			var logged = new List<string>();
			// Filtering on the bad type's name keeps other log output from loading out of the
			// count.
			Logger.LogDelegate log = (msg, level) => { if (msg.Contains("NoSuchType")) logged.Add(msg); };
			Logger.LogHandlers += log;

			BundleConfig config;
			try
			{
				config = new BundleConfig(stream);
			}
			finally
			{
				// Removing the handler in finally unhooks it even if the constructor throws, so
				// later tests' logging isn't captured here.
				Logger.LogHandlers -= log;
			}

			Assert.Single(logged);
			Assert.Equal(new[] { CarouselType.Sales, CarouselType.RateApp }, config.LobbyCarouselItems.Select(i => i.CarouselType));
			Assert.Equal("Big Sale", config.LobbyCarouselItems[0].FriendlyName);
			// The RateApp row left Variant and Experiment blank, and they come back as -1 and the
			// empty string.
			Assert.Equal(-1, config.LobbyCarouselItems[1].Variant);
			Assert.Equal("", config.LobbyCarouselItems[1].Experiment);
			AdPlacement placement = Assert.Single(config.GetAdPlacements(Platform.IOS));
			Assert.True(placement.ShowToPayers && placement.IsActive && !placement.IsSale);
			Assert.Equal(new[] { "NetA", "NetB" }, placement.Networks);
			// Only an iOS placements sheet was given, so Android has none.
			Assert.Empty(config.GetAdPlacements(Platform.Android));
			Assert.Equal(30, Assert.Single(config.AdThrottles).ThrottleTime);
			Assert.Equal(new[] { "pepper", "" }, config.Experiments.Select(e => e.Salt));
			Assert.Equal(50, config.Experiments[0].Value);
		}
	}
}
