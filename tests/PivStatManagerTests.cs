/*
 * Checks the game's analytics singleton end to end: each test starts from a fresh temporary data
 * folder, small config workbooks, a new user with the PivDataPipeline experiment on, and a reset
 * tracker, then logs events through the singleton. The tests read back what the emitter wrote to
 * its events file, one JSON object per line. They unwrap the nested "ue_pr" string to reach each
 * event's schema and fields. The cases are experiment gating, queueing until the tracker and both
 * ids exist, rejecting unknown tables, session and install events, Adjust attribution, and the
 * server-time sync flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using com.adjust.sdk;
using Engine;
using UnityEngine;
using Xunit;
using static Tests.Workbook;

namespace Tests
{
	/// <summary>
	/// The game's analytics: PivStatManager's events, built by the Snowplow replacement and queued in the
	/// emitter's file.
	/// </summary>
	[Collection("GameConfig")]
	public class PivStatManagerTests
	{
		/// <summary>
		/// Created anew for each test by the constructor; the assertions compare payload ids and
		/// user strings against it.
		/// </summary>
		private readonly User user;
		/// <summary>
		/// One shared instance for every test in the process, which is why the constructor resets
		/// its statics and flags before calling Init.
		/// </summary>
		private readonly PivStatManager piv = PivStatManager.Instance;

		public PivStatManagerTests()
		{
			// A fresh folder per test, so the events file that Payloads reads starts missing and
			// holds only this test's events.
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			// Level 1 needs 0 experience, so a new user is at level 1, and the dialog test expects
			// its event to carry level "1".
			GameConfig.Instance = new GameConfig(new Workbook()
				.Sheet("Levels", Row("LevelNum", "RequiredExp"), Row(1, 0), Row(2, 100)).ToStream());
			// VIP tiers Bronze at 0 and Silver at 1000; the session test sets 1500 points and
			// expects the session event's value1 to be "1".
			PlatformConstants.LoadConfigs(new Workbook()
				.Sheet("VIPConfig", Row("Tier", "VIPPoints"), Row("Bronze", 0), Row("Silver", 1000)).ToStream());
			// With this experiment at value 1 events are written; the dialog test clears the list
			// and expects its second event to be dropped.
			UserManager.Instance.Experiments = new List<Experiment> { new Experiment { Name = "PivDataPipeline", Value = 1 } };
			user = UserManager.Instance.CreateUser("test-device");
			// Sent as "tnuid"; the queueing test sets it to null to hold an event back.
			Astro.RocketNetwork.Id = "net-1";
			Adjust.SetAdid(null);
			// The server-time test sets this to false to see the not-in-sync flag raised even for
			// a plausible time.
			Util.Online = true;
			// The tracker, its queue and the instance's set-up flags are statics of the game's one
			// process: cleared through their public members so Init sets the tracker up anew here.
			PivStatManager.tracker = null;
			PivStatManager.EventQueue = null;
			piv.Initialized = false;
			piv.InitializedByLoad = false;
			piv.Init(user.UserID);
		}

		// The lines the emitter queued: the tracker's fields, with the game's event in "ue_pr".
		private static List<JsonElement> Payloads()
		{
			string file = Path.Combine(Application.persistentDataPath, "snowplow_events.db");
			// A missing file yields an empty list, so tests can assert that nothing was written
			// yet.
			return File.Exists(file) ? File.ReadAllLines(file).Select(line => JsonDocument.Parse(line).RootElement).ToList() : new List<JsonElement>();
		}

		private static JsonElement Event(JsonElement payload)
		{
			// "ue_pr" holds JSON encoded as a string, so it is parsed a second time; its "data"
			// object carries the schema name and the event's own "data".
			return JsonDocument.Parse(payload.GetProperty("ue_pr").GetString()).RootElement.GetProperty("data");
		}

		private static string Field(JsonElement payload, string name)
		{
			// ToString turns numbers into text, so numeric fields are compared as strings such as
			// "1" and "0".
			return Event(payload).GetProperty("data").GetProperty(name).ToString();
		}

		private static string Schema(JsonElement payload)
		{
			return Event(payload).GetProperty("schema").GetString();
		}

		[Fact]
		public void DialogEventIsQueuedWithTheGameplaySchemaOnlyWithTheExperimentOn()
		{
			piv.LogEvent("gameplay", "dialog", new Dictionary<string, object> { ["domain"] = "bigWin", ["phylum"] = "open" });
			// Turning the experiment off after the first event: Assert.Single below proves the
			// "close" dialog never reached the file.
			UserManager.Instance.Experiments.Clear();
			piv.LogEvent("gameplay", "dialog", new Dictionary<string, object> { ["domain"] = "bigWin", ["phylum"] = "close" });

			JsonElement payload = Assert.Single(Payloads());
			Assert.Equal("iglu:com.piv/gameplay/jsonschema/1-0-0", Schema(payload));
			Assert.Equal("open", Field(payload, "phylum"));
			Assert.Equal("1", Field(payload, "level"));
			Assert.Equal("0", Field(payload, "value1"));
			Assert.Equal(user.UserID, payload.GetProperty("uid").GetString());
			Assert.Equal("net-1", payload.GetProperty("tnuid").GetString());
			Assert.Equal(user.Strings["AttributionTag"], payload.GetProperty("duid").GetString());
			Assert.Equal("Slots", payload.GetProperty("aid").GetString());
		}

		[Fact]
		public void EventsWaitForTheTrackerAndBothIdsThenGoOutInOrderWithTheirTimestamps()
		{
			string userId = user.UserID;
			// Logged before Init: no tracker yet, the event goes back on the queue.
			PivStatManager.tracker = null;
			piv.Initialized = false;
			piv.LogEvent("gameplay", "first");
			piv.Init(userId);
			// No network id: "second" is queued even though the tracker is set up again.
			Astro.RocketNetwork.Id = null;
			piv.LogEvent("gameplay", "second");
			Astro.RocketNetwork.Id = "net-1";
			// An empty user id holds "third" back in the same way.
			user.UserID = "";
			piv.LogEvent("gameplay", "third");
			// The head's timestamp is taken at queue time; the check on "device_ts" later shows
			// the queued event keeps it.
			string queuedAt = PivStatManager.EventQueue.Peek().Ts;
			Assert.Equal(3, PivStatManager.EventQueue.Count);
			Assert.Empty(Payloads());

			// A pause of over a second, so the timestamp stamped for "fourth" cannot match the
			// queued ones.
			Thread.Sleep(1100);
			user.UserID = userId;
			// With both ids back, this call flushes the three queued events in order before
			// writing "fourth".
			piv.LogEvent("gameplay", "fourth");

			List<JsonElement> payloads = Payloads();
			Assert.Equal(new[] { "first", "second", "third", "fourth" }, payloads.Select(p => Field(p, "event_name")));
			Assert.Equal(queuedAt, Field(payloads[0], "device_ts"));
			Assert.NotEqual(queuedAt, Field(payloads[3], "device_ts"));
			Assert.Empty(PivStatManager.EventQueue);
		}

		[Fact]
		public void UnknownTableIsDroppedAndSessionAndInstallAreLogged()
		{
			// Console.Error is swapped for a StringWriter to capture the table error, and restored
			// in finally even if LogEvent throws.
			TextWriter console = Console.Error;
			StringWriter errors = new StringWriter();
			Console.SetError(errors);
			try
			{
				piv.LogEvent("nosuchtable", "x");
			}
			finally
			{
				Console.SetError(console);
			}
			Assert.Contains("Table does not exist!", errors.ToString());
			// The event for an unknown table is neither written nor left on the queue.
			Assert.Empty(PivStatManager.EventQueue);

			user.GetResource("VIPPoints").Count = 1500;
			piv.SessionStart(true);
			piv.NewInstall();

			List<JsonElement> payloads = Payloads();
			// The schema's second '/' segment names the table, e.g.
			// "iglu:com.piv/session/jsonschema/1-0-0" gives "session".
			Assert.Equal(new[] { "session", "install", "gameplay" }, payloads.Select(p => Schema(p).Split('/')[1]));
			Assert.Equal("1", Field(payloads[0], "value1"));
			Assert.Equal(user.Credits.ToString(), Field(payloads[0], "value2"));
			// NewInstall gives the credits for the install event.
			Assert.Equal(user.Credits.ToString(), Field(payloads[1], "value2"));
			// NewInstall writes a third event, a gameplay "ftue" with domain "install", after the
			// install event.
			Assert.Equal("ftue", Field(payloads[2], "event_name"));
			Assert.Equal("install", Field(payloads[2], "domain"));
		}

		[Fact]
		public void AttributionKeepsTheFirstAdjustIdAndRenewsTheTagFromTheSecondCall()
		{
			string tag = user.Strings["AttributionTag"];
			// The session callback's adid is the one kept: the later "adid-2" and "adid-3" never
			// replace "adjust_id".
			piv.SessionSuccessCallback(new AdjustSessionSuccess { Adid = "adid-1" });
			piv.AttributionChangedDelegate(new AdjustAttribution { trackerName = "Organic", adid = "adid-2", campaign = "launch" });
			// The first attribution change leaves the tag as it was; only the second one renews
			// it.
			Assert.Equal(tag, user.Strings["AttributionTag"]);
			piv.AttributionChangedDelegate(new AdjustAttribution { trackerName = "Ads", adid = "adid-3" });

			Assert.Equal("Ads", user.Strings["acquisition_source"]);
			Assert.Equal("adid-1", user.Strings["adjust_id"]);
			Assert.NotEqual(tag, user.Strings["AttributionTag"]);
			List<JsonElement> payloads = Payloads();
			Assert.Equal(new[] { "Organic", "Ads" }, payloads.Select(p => Field(p, "value1")));
			// The second attribution has no campaign, and its value2 comes out as an empty string.
			Assert.Equal(new[] { "launch", "" }, payloads.Select(p => Field(p, "value2")));
			Assert.All(payloads, p => Assert.Equal("iglu:com.piv/attribution/jsonschema/1-0-0", Schema(p)));
			Assert.Equal("adid-1", Field(payloads[1], "idfv"));
		}

		[Fact]
		public void ServerTimeIsKeptOrFlaggedAsNotInSync()
		{
			DateTime valid = DateTime.UtcNow.AddMinutes(-1);
			// A time one hour ahead raises the flag and is not stored.
			piv.SetServerTime(DateTime.UtcNow.AddHours(1));
			Assert.True(user.HasFlag("Server_Not_Sync"));
			// A time a minute in the past clears the flag and is stored as the server time.
			piv.SetServerTime(valid);
			Assert.False(user.HasFlag("Server_Not_Sync"));
			Assert.Equal(valid, user.Stats.ServerTime);
			// No time from the server: the stored one stays.
			piv.SetServerTime(null);
			Assert.False(user.HasFlag("Server_Not_Sync"));
			Assert.Equal(valid, user.Stats.ServerTime);

			// Offline, even a time a minute in the past raises the flag and keeps the stored time.
			Util.Online = false;
			piv.SetServerTime(DateTime.UtcNow.AddMinutes(-1));
			Assert.True(user.HasFlag("Server_Not_Sync"));
			Assert.Equal(valid, user.Stats.ServerTime);
		}
	}
}
