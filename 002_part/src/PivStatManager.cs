/*
 * Collects game analytics and sends them as self-describing JSON events through a static Snowplow
 * tracker, writing per-user values into UserManager.Instance.User.Strings. LogEvent queues each
 * event with a local and a UTC timestamp. Once the user ID and network id are known,
 * ClearEventQueue drains the queue through InternalLogEvent, which picks an Iglu schema and one of
 * three context builders by table name. The builders add app, device and user fields. Events that
 * cannot be sent go back on the queue. Init must run before SessionStart, QuickEvent or
 * SessionEnd, since those use the tracker that Init builds, while the Adjust callbacks feed the
 * acquisition source, Adjust id and attribution tag that later contexts read.
 */
using System.Collections.Generic;
using System;
using SnowplowTracker;
using SnowplowTracker.Enums;
using SnowplowTracker.Events;
using SnowplowTracker.Emitters;
using SnowplowTracker.Payloads;
using System.Net.Sockets;
using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// Lazily created singleton whose per-user data lives in UserManager.Instance.User.Strings; apart
/// from the two init flags and the subject field, its state is static and shared.
/// </summary>
public class PivStatManager{
	/// <summary>
	/// Null until Instance is first read, then reused for every later call.
	/// </summary>
	private static PivStatManager instance;
	public static string TRACKER_URI = "trackerUri";
	public static string TRACKER_PROTO = "trackerProto";
	public static string TRACKER_TYPE = "trackerType";

	/// <summary>
	/// Built once by SetupTracker; while it is null, InternalLogEvent puts events back on the queue
	/// instead of sending them.
	/// </summary>
	public static Tracker tracker;
	/// <summary>
	/// Created in SetupTracker and handed to the tracker when the tracker is first built.
	/// </summary>
	private static IEmitter emitter;
	private static string settingsPath = Path.Combine(Application.persistentDataPath, "snowplow_settings.dict");
	public static double SESSION_TIMEOUT = 30.0;
	/// <summary>
	/// Set together with InitializedByLoad by Init; once either is true, later Init calls do
	/// nothing, so InitializedByLoad keeps the byLoad value of the first successful call.
	/// </summary>
	public bool Initialized;
	public bool InitializedByLoad;
	public Subject UserSubject;
	/// <summary>
	/// Created on the first LogEvent call; ClearEventQueue and SessionEnd read its Count directly,
	/// so LogEvent has to have run before them.
	/// </summary>
	public static Queue<SnowplowEvent> EventQueue;
	/// <summary>
	/// Collector endpoint given to the emitter in SetupTracker, used with HTTPS and POST.
	/// </summary>
	public static string trackerProdUri = "datapipeline.example";
	private PivStatManager()
	{
	}

	public static PivStatManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new PivStatManager();
			}
			return instance;
		}
	}

	/// <summary>
	/// Handles an Adjust attribution update. The tracker name becomes the acquisition source and
	/// the adid becomes the Adjust id, and an attribution event is logged with value1 = tracker
	/// name and value2 = campaign, each an empty string when null.
	/// </summary>
	public void AttributionChangedDelegate(com.adjust.sdk.AdjustAttribution attribution)
	{
		string source = String.Empty;
		string campaign = String.Empty;

		if (attribution.trackerName != null)
		{
			SetAcquisitionSource(attribution.trackerName);
			source = attribution.trackerName;
			UnityEngine.Debug.Log("Attribution Changed to " + attribution.trackerName, null);
		}

		if (attribution.adid != null)
		{
			SetAdjustId(attribution.adid);
		}

		if (attribution.campaign != null)
		{
			campaign = attribution.campaign;
		}

		// The Attribution_Tag flag marks that a first attribution was seen: the first call keeps
		// or creates the tag, and every later call forces a fresh GUID tag.
		bool ForceNewAttribution = false;
		if (UserManager.Instance.User.HasFlag("Attribution_Tag"))
		{
			ForceNewAttribution = true;
		}
		else
		{
			UserManager.Instance.User.SetFlag("Attribution_Tag");
		}

		GetAttributionTag(ForceNewAttribution);

		LogEvent("attribution", "attribution", new Dictionary<string, object> { ["value1"] = source, ["value2"] = campaign });
	}

	/// <summary>
	/// SetAdjustId keeps the first id it stored, so a different adid arriving later is logged but
	/// not stored.
	/// </summary>
	public void SessionSuccessCallback(com.adjust.sdk.AdjustSessionSuccess sessionSuccessData)
	{
		if(sessionSuccessData.Adid != null){
			SetAdjustId(sessionSuccessData.Adid);
			UnityEngine.Debug.Log("Adid: " + sessionSuccessData.Adid, null);
		}
		UnityEngine.Debug.Log("AdJust Session success", null);
	}

	/// <summary>
	/// Same handling as the success callback: a non-null adid is offered to SetAdjustId, which
	/// ignores it if an id is already stored.
	/// </summary>
	public void SessionFailureCallback(com.adjust.sdk.AdjustSessionFailure sessionFailureData)
	{
		if(sessionFailureData.Adid != null){
			SetAdjustId(sessionFailureData.Adid);
			UnityEngine.Debug.Log("AdJust Session failed: " + sessionFailureData.Adid, null);
		}
		UnityEngine.Debug.Log("AdJust Session failed", null);
	}

	//Initialize the tracker object. Called only in the MenuScene
	public void Init(string userId, bool byLoad = false)
	{
		// Both flags guard setup, so SetupTracker runs at most once per instance; a null or empty
		// userId is passed on as an empty string.
		if (!Initialized && !InitializedByLoad)
		{
			Debug.Log("Emitter: Init PIVStatsManager setuptracker", null);
			// Set the local variable's userId to emptry string in-case
			// the passed in UserID is null or empty
			string localUserId = string.Empty;

			//Assign the passed in UserID into the local variable
			if (!string.IsNullOrEmpty(userId))
			{
				localUserId = userId;
			}

			// Call SetupTracker using the newly formatted UserID
			SetupTracker(localUserId);
			Initialized = true;
			InitializedByLoad = byLoad;
		}
	}

	//Private function called in Init
	void SetupTracker(string userId)
	{
		/*	Create a path for the database and push it to the source	*/
		string databaseName = "snowplow_events.db";
		string fullDbPath = string.Empty;

		fullDbPath = Path.Combine(Application.persistentDataPath, databaseName);
		// The emitter receives a file connection string of the form URI=file:<persistent
		// path>/snowplow_events.db rather than a bare path.
		fullDbPath = "URI=file:" + fullDbPath;

		//Build emitter with db path so it creates and runs the database, and start event tracking
		Debug.Log("Emitter: creating a NEW emitter from SetupTracker in PivStatManager", null);
		emitter = new AsyncEmitter(trackerProdUri, HttpProtocol.HTTPS, HttpMethod.POST, 15, 40000L, 40000L, fullDbPath);
        // The tracker is static, so the subject is built only the first time; it carries the
        // network user id when known, the IP address, the attribution tag and the user id.
        if (tracker == null)
        {
            Subject sub = new Subject();
			if (!string.IsNullOrEmpty(Astro.RocketNetwork.Id))
            	sub.SetNetworkUserId(Astro.RocketNetwork.Id);
            sub.SetIpAddress(Util.GetIpAddress());
            // GetAttributionTag(false) creates and stores a GUID tag if none exists, so the domain
            // user id matches the value5 field that tier-one contexts send.
            sub.SetDomainUserId(GetAttributionTag(false));
            sub.SetUserId(userId);
            tracker = new Tracker(emitter, AdPlatformConstants.APP_NAME + "-Namespace", AdPlatformConstants.APP_NAME, sub, null, DevicePlatforms.Mobile, false);

            //These are being called in SessionStart
            Debug.Log("Emitter: starting event tracking PivStatManager.SetupTracker", null);
            // Tracking is started here once, and SessionStart starts it again on each session.
            tracker.StartEventTracking();
        }

		//Indicate that the tracker was initalized
		Debug.Log("Triggering LogEvent: SetupTracker, TS: " + DateTime.UtcNow);
		Log.SetLogLevel(3);
	}

	//These are being called in the Login screens (level inits) and MenuScene (for new installs)
	public void SessionStart(bool IsNewSession, bool isFromResume = false)
	{

		//Starting a new tracking event here, taking it out of the install function since it will not pick up the UserID there
		tracker.StartEventTracking();
		Debug.Log("Emitter: starting event tracking PivStatManager.SessionStart", null);

		// The StartEventTracking call above needs the tracker that Init builds. Only a new session
		// logs a session event, with value1 = VIP tier index and value2 = credits, both as
		// strings; value1 is then already set, so the tier-one builder does not add its own.
		if (IsNewSession)
		{
			VIPConfig config = PlatformConstants.GetConfig<VIPConfig>();
			int VIPTierIndex = UserManager.Instance.User.GetVIPTierIndex(config.Tiers);
			LogEvent("session", "session", new Dictionary<string, object> { ["value1"] = VIPTierIndex.ToString(), ["value2"] = UserManager.Instance.User.Credits.ToString() });
		}
	}

	//Only called from OnAuthenticateComplete::MenuScene
	//On launch when a user logins this function is called
	public void NewInstall()
	{
		// Logs an install row with value2 = credits and a gameplay ftue row with domain = install;
		// both go through the queue, so they are sent only once the user ID and network id are
		// set.
		Debug.Log("New Install triggered", null);
		LogEvent("install", "install", new Dictionary<string, object> { ["value2"] = UserManager.Instance.User.Credits.ToString() });
		LogEvent("gameplay", "ftue", new Dictionary<string, object> { ["domain"] = "install" });
	}

	/// <summary>
	/// Overwrites any earlier source, unlike SetAdjustId; the stored value appears as
	/// acquisition_source in tier-one contexts.
	/// </summary>
	public void SetAcquisitionSource(string acquisitionSource)
	{
		Debug.Log("Setting Acquisition Source: " + acquisitionSource, null);
		if (!UserManager.Instance.User.Strings.ContainsKey(ACQUISITION_SOURCE))
		{
			UserManager.Instance.User.Strings.Add(ACQUISITION_SOURCE, acquisitionSource);
		}
		else
		{
			UserManager.Instance.User.Strings[ACQUISITION_SOURCE] = acquisitionSource;
		}
	}

	/// <summary>
	/// Stores only the first id; the context builders prefer this stored id over Adjust.getAdid()
	/// when they fill idfv.
	/// </summary>
	public void SetAdjustId(string adjustId)
	{
		Debug.Log("Setting Adjust Id: " + adjustId, null);
		if (!UserManager.Instance.User.Strings.ContainsKey(ADJUST_ID))
		{
			UserManager.Instance.User.Strings.Add(ADJUST_ID, adjustId);
		}
	}

	/// <summary>
	/// Insert-or-overwrite under the gameLocation key; GetGameLocation reads it back.
	/// </summary>
	public void SetGameLocation(string gameLocation)
	{
		Debug.Log("Setting GameLocation: " + gameLocation);
		if (!UserManager.Instance.User.Strings.ContainsKey(GAMELOCATION))
		{
			UserManager.Instance.User.Strings.Add(GAMELOCATION, gameLocation);
		}
		else
		{
			UserManager.Instance.User.Strings[GAMELOCATION] = gameLocation;
		}
	}

	/// <summary>
	/// Flags the user as Server_Not_Sync and keeps the old value when offline, when the
	/// AstroShutoff experiment is 1, or when the given time is later than the device's UTC now. A
	/// null time keeps the stored one, and flags the user only when none is stored. A successful
	/// store clears the flag.
	/// </summary>
	public void SetServerTime(DateTime? serverTime)
	{
		bool isNetworkNotAvailable = !Util.NetworkAvailable();
		bool astroShutoff = UserManager.Instance.GetExperiment("AstroShutoff") == 1;
		if (isNetworkNotAvailable||astroShutoff)
		{
			UserManager.Instance.User.SetFlag("Server_Not_Sync");
			return;
		}

		if (serverTime == null)
		{
			if (UserManager.Instance.User.Stats?.ServerTime == null)
			{
				UserManager.Instance.User.SetFlag("Server_Not_Sync");
			}
			return;
		}

		// Example: a server time one minute ahead of the device's UTC clock is rejected and flags
		// the user, and the older stored time stays.
		if(DateTime.Compare(((DateTime)serverTime).ToUniversalTime(), DateTime.UtcNow) > 0){
			UserManager.Instance.User.SetFlag("Server_Not_Sync");
			return;
		}

		// Stats is created on demand so that the first accepted time has a place to go.
		if (UserManager.Instance.User.Stats == null)
		{
			UserManager.Instance.User.Stats = new Engine.Stats();
		}

		UserManager.Instance.User.Stats.ServerTime = (DateTime)serverTime;

		if (UserManager.Instance.User.HasFlag("Server_Not_Sync"))
		{
			UserManager.Instance.User.UnsetFlag("Server_Not_Sync");
		}
	}

	/// <summary>
	/// Returns the stored server time, or null when offline or when AstroShutoff is 1; those two
	/// cases also flag Server_Not_Sync. It reads User.Stats directly, so Stats must exist.
	/// ClearEventQueue calls it once per event, so each event carries the time current at sending.
	/// </summary>
	public DateTime? GetServerTime()
	{
		bool isNetworkNotAvailable = !Util.NetworkAvailable();
		bool astroShutoff = UserManager.Instance.GetExperiment("AstroShutoff") == 1;
		if (isNetworkNotAvailable||astroShutoff)
		{
			UserManager.Instance.User.SetFlag("Server_Not_Sync");
			return null;
		}

		DateTime? serverTime = UserManager.Instance.User.Stats.ServerTime;

		if (serverTime != null)
		{
			return UserManager.Instance.User.Stats.ServerTime;
		}

		return null;
	}

	/// <summary>
	/// Returns an empty string when no location was stored.
	/// </summary>
	public string GetGameLocation()
	{
		if (UserManager.Instance.User.Strings.ContainsKey(GAMELOCATION))
		{
			Debug.Log("PivStatManager GameLocation: " + UserManager.Instance.User.Strings[GAMELOCATION]);
			return UserManager.Instance.User.Strings[GAMELOCATION];
		}

		return string.Empty;
	}

	/// <summary>
	/// The key is AdUnit_ plus the ad unit, e.g. adUnit banner gives AdUnit_banner, and a new
	/// source overwrites the old one.
	/// </summary>
	public void AddSource(string adUnit, string source)
	{
		if (!UserManager.Instance.User.Strings.ContainsKey("AdUnit_" + adUnit))
		{
			string pivStatKey = "AdUnit_" + adUnit;
			UserManager.Instance.User.Strings.Add(pivStatKey, source);
		}
		else
		{
			string pivStatKey = "AdUnit_" + adUnit;
			UserManager.Instance.User.Strings[pivStatKey] = source;
		}
	}

	/// <summary>
	/// Returns an empty string when no source was stored for that unit.
	/// </summary>
	public string GetAdSource(string adUnit)
	{
		if (UserManager.Instance.User.Strings.ContainsKey("AdUnit_" + adUnit))
		{
			string pivStatKey = "AdUnit_" + adUnit;
			return UserManager.Instance.User.Strings[pivStatKey];
		}
		return string.Empty;
	}

	/// <summary>
	/// Flushes whatever can be sent before tracking stops; events still missing a user ID or
	/// network id stay queued.
	/// </summary>
	public void SessionEnd()
	{
		ClearEventQueue();
		tracker.StopEventTracking();
	}

	/// <summary>
	/// Makes a new GUID when no tag is stored or when forced, stores it, then returns the stored
	/// value; with force false and a tag present it only returns the existing tag.
	/// </summary>
	public string GetAttributionTag(bool ForceNewAttribution)
	{
		string attributionStr = string.Empty;

		if (!UserManager.Instance.User.Strings.ContainsKey("AttributionTag") || ForceNewAttribution)
		{
			attributionStr = Guid.NewGuid().ToString();

			if (UserManager.Instance.User.Strings.ContainsKey("AttributionTag"))
			{
				UserManager.Instance.User.Strings["AttributionTag"] = attributionStr;
			}
			else
			{
				UserManager.Instance.User.Strings.Add("AttributionTag", attributionStr);
			}
		}

		return UserManager.Instance.User.Strings["AttributionTag"];
	}

	/// <summary>
	/// Builds the tier-one context into a new, empty dictionary. Because the dictionary starts
	/// empty, value5 and value1 are always added here.
	/// </summary>
	private Dictionary<string, object> GetTierOneContextList(string client_ts, string ts, DateTime? serverTime, string eventName = "")
	{
		Dictionary<string, object> tierOneContextField = new Dictionary<string, object>();
		tierOneContextField.Add("event_name", eventName);
		tierOneContextField.Add("app_name", AdPlatformConstants.APP_NAME);
		tierOneContextField.Add("app_id", AdPlatformConstants.APP_ID);
		tierOneContextField.Add("app_version", PlatformConstants.STATS_GAME_VERSION);
		// Reads User.Stats.PayerStatus, so Stats must be set before any tier-one or tier-three
		// event is built.
		tierOneContextField.Add("payer_flag", UserManager.Instance.User.Stats.PayerStatus);
		tierOneContextField.Add("platform", "android");
		tierOneContextField.Add("device", SystemInfo.deviceModel);
		tierOneContextField.Add("device_os_version", SystemInfo.operatingSystem);

		if (UserManager.Instance.User.Strings.ContainsKey(ACQUISITION_SOURCE))
		{
			tierOneContextField.Add("acquisition_source", UserManager.Instance.User.Strings[ACQUISITION_SOURCE]);
		}

		tierOneContextField.Add("ip_address", Util.GetIpAddress());

		//A null checker for Server time, nulls are not allowed in Iglu events
		if (serverTime != null)
			tierOneContextField.Add("server_ts", ((DateTime)serverTime).ToString("yyyy-MM-ddTHH:mm:ssZ"));
		else
			tierOneContextField.Add("server_ts", null);
		tierOneContextField.Add("local_ts", client_ts);
		tierOneContextField.Add("device_ts", ts);
		tierOneContextField.Add("upload_ts", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"));
		tierOneContextField.Add("device_id", RocketAmplitude.Instance.getDeviceId());

		// idfv comes from the stored Adjust id first and from the live Adjust SDK adid second;
		// when neither is available the key is left out. The other builders follow the same rule.
		if (UserManager.Instance.User.Strings.ContainsKey(ADJUST_ID))
		{
			tierOneContextField.Add("idfv", UserManager.Instance.User.Strings[ADJUST_ID]);
		}
		else if (!string.IsNullOrEmpty(com.adjust.sdk.Adjust.getAdid()))
		{
			tierOneContextField.Add("idfv", com.adjust.sdk.Adjust.getAdid());
		}
		tierOneContextField.Add("user_id", UserManager.Instance.User.UserID);
		if (!string.IsNullOrEmpty(Astro.RocketNetwork.Id))
			tierOneContextField.Add("rocket_id", Astro.RocketNetwork.Id);
		// value5 is the attribution tag and value1 is the VIP tier index as a string; each is
		// added only if the dictionary lacks it.
		if (!tierOneContextField.ContainsKey("value5"))
		{
			tierOneContextField.Add("value5", GetAttributionTag(false));
		}
		if(!tierOneContextField.ContainsKey("value1"))
		{
			VIPConfig config = PlatformConstants.GetConfig<VIPConfig>();
			int VIPTierIndex = UserManager.Instance.User.GetVIPTierIndex(config.Tiers);
			tierOneContextField.Add("value1", VIPTierIndex.ToString());
		}

		return tierOneContextField;
	}

	/// <summary>
	/// Adds the tier-one fields into the caller's event dictionary and returns that same
	/// dictionary. Dictionary.Add throws on an existing key, so event dictionaries must not already
	/// hold keys such as event_name, user_id or server_ts.
	/// </summary>
	private Dictionary<string, object> GetTierOneContextList(Dictionary<string, object> contextDict, string client_ts, string ts, DateTime? serverTime, string eventName = "")
	{
		contextDict.Add("event_name", eventName);
		contextDict.Add("app_name", AdPlatformConstants.APP_NAME);
		contextDict.Add("app_id", AdPlatformConstants.APP_ID);
		contextDict.Add("app_version", PlatformConstants.STATS_GAME_VERSION);
		contextDict.Add("payer_flag", UserManager.Instance.User.Stats.PayerStatus);
		contextDict.Add("platform", "android");
		contextDict.Add("device", SystemInfo.deviceModel);
		contextDict.Add("device_os_version", SystemInfo.operatingSystem);

		if (UserManager.Instance.User.Strings.ContainsKey(ACQUISITION_SOURCE))
		{
			contextDict.Add("acquisition_source", UserManager.Instance.User.Strings[ACQUISITION_SOURCE]);
		}

		contextDict.Add("ip_address", Util.GetIpAddress());
		contextDict.Add("local_ts", client_ts);
		contextDict.Add("device_ts", ts);

		//A null checker for Server time, nulls are not allowed in Iglu events
		if (serverTime != null)
			contextDict.Add("server_ts", ((DateTime)serverTime).ToString("yyyy-MM-ddTHH:mm:ssZ"));
		else
			contextDict.Add("server_ts", null);

		contextDict.Add("upload_ts", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"));
		contextDict.Add("device_id", RocketAmplitude.Instance.getDeviceId());
		if (UserManager.Instance.User.Strings.ContainsKey(ADJUST_ID))
		{
			contextDict.Add("idfv", UserManager.Instance.User.Strings[ADJUST_ID]);
		}
		else if(!string.IsNullOrEmpty(com.adjust.sdk.Adjust.getAdid()))
		{
			contextDict.Add("idfv", com.adjust.sdk.Adjust.getAdid());
		}
		contextDict.Add("user_id", UserManager.Instance.User.UserID);
		if (!string.IsNullOrEmpty(Astro.RocketNetwork.Id))
			contextDict.Add("rocket_id", Astro.RocketNetwork.Id);
		// An event's own value5 or value1 wins over the defaults; e.g. a session event keeps the
		// VIP tier it was logged with.
		if (!contextDict.ContainsKey("value5"))
		{
			contextDict.Add("value5", GetAttributionTag(false));
		}
		if(!contextDict.ContainsKey("value1"))
		{
			VIPConfig config = PlatformConstants.GetConfig<VIPConfig>();
			int VIPTierIndex = UserManager.Instance.User.GetVIPTierIndex(config.Tiers);
			contextDict.Add("value1", VIPTierIndex.ToString());
		}
		return contextDict;
	}

	/// <summary>
	/// Lighter context than tier one: it has no payer flag, device model, OS version, acquisition
	/// source, IP address, value1 or value5.
	/// </summary>
	private Dictionary<string, object> GetTierTwoContextList(string client_ts, string ts, DateTime? serverTime, string eventName = "")
	{
		Dictionary<string, object> tierTwoContextField = new Dictionary<string, object>();
		tierTwoContextField.Add("event_name", eventName);
		tierTwoContextField.Add("app_name", AdPlatformConstants.APP_NAME);
		tierTwoContextField.Add("app_id", AdPlatformConstants.APP_ID);
		tierTwoContextField.Add("app_version", PlatformConstants.STATS_GAME_VERSION);
		tierTwoContextField.Add("local_ts", client_ts);
		tierTwoContextField.Add("device_ts", ts);
		tierTwoContextField.Add("upload_ts", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"));

		//A null checker for Server time, nulls are not allowed in Iglu events
		if (serverTime != null)
			tierTwoContextField.Add("server_ts", ((DateTime)serverTime).ToString("yyyy-MM-ddTHH:mm:ssZ"));
		else
			tierTwoContextField.Add("server_ts", null);

		tierTwoContextField.Add("platform", "android");
		tierTwoContextField.Add("device_id", RocketAmplitude.Instance.getDeviceId());

		if (UserManager.Instance.User.Strings.ContainsKey(ADJUST_ID))
		{
			tierTwoContextField.Add("idfv", UserManager.Instance.User.Strings[ADJUST_ID]);
		}
		else if (!string.IsNullOrEmpty(com.adjust.sdk.Adjust.getAdid()))
		{
			tierTwoContextField.Add("idfv", com.adjust.sdk.Adjust.getAdid());
		}
		tierTwoContextField.Add("user_id", UserManager.Instance.User.UserID);
		if (!string.IsNullOrEmpty(Astro.RocketNetwork.Id))
			tierTwoContextField.Add("rocket_id", Astro.RocketNetwork.Id);

		return tierTwoContextField;
	}

	/// <summary>
	/// Same fields as the other tier-two builder, added into the caller's dictionary;
	/// InternalLogEvent uses it for the ads table.
	/// </summary>
	private Dictionary<string, object> GetTierTwoContextList(Dictionary<string, object> contextDict, string client_ts, string ts, DateTime? serverTime, string eventName = "")
	{
		contextDict.Add("event_name", eventName);
		contextDict.Add("app_name", AdPlatformConstants.APP_NAME);
		contextDict.Add("app_id", AdPlatformConstants.APP_ID);
		contextDict.Add("app_version", PlatformConstants.STATS_GAME_VERSION);
		contextDict.Add("local_ts", client_ts);
		contextDict.Add("device_ts", ts);

		//A null checker for Server time, nulls are not allowed in Iglu events
		if (serverTime != null)
			contextDict.Add("server_ts", ((DateTime)serverTime).ToString("yyyy-MM-ddTHH:mm:ssZ"));
		else
			contextDict.Add("server_ts", null);

		contextDict.Add("upload_ts", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"));
		contextDict.Add("platform", "android");
		contextDict.Add("device_id", RocketAmplitude.Instance.getDeviceId());

		if (UserManager.Instance.User.Strings.ContainsKey(ADJUST_ID))
		{
			contextDict.Add("idfv", UserManager.Instance.User.Strings[ADJUST_ID]);
		}
		else if (!string.IsNullOrEmpty(com.adjust.sdk.Adjust.getAdid()))
		{
			contextDict.Add("idfv", com.adjust.sdk.Adjust.getAdid());
		}
		contextDict.Add("user_id", UserManager.Instance.User.UserID);
		if (!string.IsNullOrEmpty(Astro.RocketNetwork.Id))
			contextDict.Add("rocket_id", Astro.RocketNetwork.Id);
		return contextDict;
	}

	/// <summary>
	/// Used for gameplay events: the tier-two fields plus level and payer_flag, added into the
	/// caller's dictionary. For dialog events only, value1 is filled with the VIP tier index as an
	/// int when missing, whereas the tier-one builders store it as a string.
	/// </summary>
	private Dictionary<string, object> GetTierThreeContextList(Dictionary<string, object> contextDict, string client_ts, string ts, DateTime? serverTime, string eventName = "")
	{
		if (eventName.Equals("dialog"))
		{
			if (!contextDict.ContainsKey("value1"))
			{
				VIPConfig config = PlatformConstants.GetConfig<VIPConfig>();
				int VIPTierIndex = UserManager.Instance.User.GetVIPTierIndex(config.Tiers);
				contextDict.Add("value1", VIPTierIndex);
			}
		}
		contextDict.Add("event_name", eventName);
		contextDict.Add("app_name", AdPlatformConstants.APP_NAME);
		contextDict.Add("app_id", AdPlatformConstants.APP_ID);
		contextDict.Add("app_version", PlatformConstants.STATS_GAME_VERSION);
		contextDict.Add("level", UserManager.Instance.User.Level.LevelNum);
		contextDict.Add("payer_flag", UserManager.Instance.User.Stats.PayerStatus);
		contextDict.Add("local_ts", client_ts);
		contextDict.Add("device_ts", ts);

		//A null checker for Server time, nulls are not allowed in Iglu events
		if (serverTime != null)
			contextDict.Add("server_ts", ((DateTime)serverTime).ToString("yyyy-MM-ddTHH:mm:ssZ"));
		else
			contextDict.Add("server_ts", null);

		contextDict.Add("upload_ts", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"));
		contextDict.Add("platform", "android");
		contextDict.Add("device_id", RocketAmplitude.Instance.getDeviceId());

		if (UserManager.Instance.User.Strings.ContainsKey(ADJUST_ID))
		{
			contextDict.Add("idfv", UserManager.Instance.User.Strings[ADJUST_ID]);
		}
		else if (!string.IsNullOrEmpty(com.adjust.sdk.Adjust.getAdid()))
		{
			contextDict.Add("idfv", com.adjust.sdk.Adjust.getAdid());
		}
		contextDict.Add("user_id", UserManager.Instance.User.UserID);
		if (!string.IsNullOrEmpty(Astro.RocketNetwork.Id))
			contextDict.Add("rocket_id", Astro.RocketNetwork.Id);
		return contextDict;
	}

	//Used for screen tracking
	public void QuickEvent(string eventName)
	{
		// Screen views skip the queue and go straight to the tracker, so Init must have run first.
		tracker.Track(new ScreenView().SetName(eventName).Build());
	}

	/// <summary>
	/// A null eventDict becomes an empty dictionary so the builders can add into it. Every event is
	/// queued first. If the user ID, network id or user strings are missing, it waits there;
	/// otherwise the whole queue is flushed. Example: three events logged before login stay queued,
	/// and a fourth logged after both ids exist triggers ClearEventQueue, which sends all four in
	/// order.
	/// </summary>
	public void LogEvent(string table, string eventName = "", Dictionary<string, object> eventDict = null)
	{
		if (eventDict == null)
		{
			eventDict = new Dictionary<string, object>();
		}

		if (EventQueue == null)
		{
			EventQueue = new Queue<SnowplowEvent>();
		}
		if (string.IsNullOrEmpty(UserManager.Instance.User.UserID) || string.IsNullOrEmpty(Astro.RocketNetwork.Id) || UserManager.Instance.User.Strings == null)
		{
			// Client_ts is local time and Ts is UTC; they later become local_ts and device_ts and
			// are kept unchanged on retries.
			EventQueue.Enqueue(new SnowplowEvent(table, DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ssZ"), DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"), eventName, eventDict));
			UnityEngine.Debug.Log("PivStatManager: Adding to Queue table: " + table + ", Event: " + eventName + ", TS: " + DateTime.UtcNow);
		}
		else
		{
			EventQueue.Enqueue(new SnowplowEvent(table, DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ssZ"), DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"), eventName, eventDict));
			ClearEventQueue();
		}
	}

	/// <summary>
	/// Maps the table name to an Iglu schema and a context builder. Session, attribution, install,
	/// purchases, registration and cross_promo use tier one, ads uses tier two and gameplay uses
	/// tier three. Any other table is logged as an error and dropped without being queued again.
	/// </summary>
	private void InternalLogEvent(string table, string client_ts, string ts, DateTime? serverTime, string eventName = "", Dictionary<string, object> eventDict = null)
	{
		//This string defines each unique json and links it to the SeflDescribingJson Object
		string schema = string.Empty;
		Dictionary<string, object> tierContextList = new Dictionary<string, object>();
		// The context builders fill eventDict in place: an event put back on the queue keeps the
		// fields it came with, so the next try can add them again.
		Dictionary<string, object> queuedDict = new Dictionary<string, object>(eventDict);
		switch (table)
		{
			case "session":
				{
					schema = "iglu:com.piv/session/jsonschema/1-0-0";
					tierContextList = GetTierOneContextList(eventDict, client_ts, ts, serverTime, eventName);

					break;
				}
			case "attribution":
				{
					schema = "iglu:com.piv/attribution/jsonschema/1-0-0";
					tierContextList = GetTierOneContextList(eventDict, client_ts, ts, serverTime, eventName);

					break;
				}
			case "install":
				{
					schema = "iglu:com.piv/install/jsonschema/1-0-0";
					tierContextList = GetTierOneContextList(eventDict, client_ts, ts, serverTime, eventName);

					break;
				}
			case "purchases":
				{
					schema = "iglu:com.piv/purchases/jsonschema/1-0-0";
					tierContextList = GetTierOneContextList(eventDict, client_ts, ts, serverTime, eventName);

					break;
				}
			case "registration":
				{
					schema = "iglu:com.piv/registration/jsonschema/1-0-0";
					tierContextList = GetTierOneContextList(eventDict, client_ts, ts, serverTime, eventName);

					break;
				}
			case "cross_promo":
				{
					schema = "iglu:com.piv/cross_promo/jsonschema/1-0-0";
					tierContextList = GetTierOneContextList(eventDict, client_ts, ts, serverTime, eventName);

					break;
				}
			case "ads":
				{
					schema = "iglu:com.piv/ads/jsonschema/1-0-0";
					tierContextList = GetTierTwoContextList(eventDict, client_ts, ts, serverTime, eventName);

					break;
				}
			case "gameplay":
				{
					schema = "iglu:com.piv/gameplay/jsonschema/1-0-0";
					tierContextList = GetTierThreeContextList(eventDict, client_ts, ts, serverTime, eventName);

					break;
				}
			default:
				{
					UnityEngine.Debug.LogError("Table does not exist!");
					return;
				}
		}
		// The finished context dictionary becomes the event's data under the chosen schema.
		SelfDescribingJson selfDescribingJson = new SelfDescribingJson(schema, tierContextList);

		if (tracker != null)
		{
			// Events are sent only while the PivDataPipeline experiment is above 0; otherwise this
			// event is dropped, not queued again.
			if (UserManager.Instance.GetExperiment("PivDataPipeline") > 0)
			{
				try
				{
					tracker.Track(new Unstructured().SetEventData(selfDescribingJson).Build());
					Debug.Log("Triggering LogEvent: " + eventName + ", Table: " + table + ", TS: " + DateTime.UtcNow);
				}
				catch (NullReferenceException e)
				{
					// Only a NullReferenceException from Track queues the event again, using the
					// copy taken before the builders ran; other exceptions reach the caller of
					// ClearEventQueue.
					EventQueue.Enqueue(new SnowplowEvent(table, client_ts, ts, eventName, queuedDict));
					Debug.LogError("Emitter: Was not able to send :" + eventName + ", Table: " + table + ", TS: " + DateTime.UtcNow + ", Error: " + e.StackTrace);
				}
			}
		}
		else
		{
			// With no tracker yet, the untouched copy is queued again, so events logged before
			// Init wait for a later flush.
			EventQueue.Enqueue(new SnowplowEvent(table, client_ts, ts, eventName, queuedDict));
			UnityEngine.Debug.Log("PivStatManager: Tracker is null");
		}
	}

	/// <summary>
	/// Drains at most as many events as were queued on entry, so events queued again during this
	/// pass wait for the next call instead of looping. Example: with five queued and two failing,
	/// the pass ends with those two left. It stops early if the network id or user ID becomes
	/// empty.
	/// </summary>
	public void ClearEventQueue()
	{
		int pendingCount = EventQueue.Count;
		while (pendingCount > 0 && EventQueue.Count > 0 && !string.IsNullOrEmpty(Astro.RocketNetwork.Id) && !string.IsNullOrEmpty(UserManager.Instance.User.UserID))
		{
			pendingCount--;
			SnowplowEvent snowPlowEvent = EventQueue.Dequeue();
			InternalLogEvent(snowPlowEvent.Table, snowPlowEvent.Client_ts, snowPlowEvent.Ts, GetServerTime(), snowPlowEvent.EventName, snowPlowEvent.EventDict);
		}		
	}

	//The Key values are defined here to be referenced from the PivStatsManager
	private static string ADSOURCE = "adSource";
	/// <summary>
	/// Keys into UserManager.Instance.User.Strings, shared by the setters above and the context
	/// builders.
	/// </summary>
	private static string GAMELOCATION = "gameLocation";
	private static string ACQUISITION_SOURCE = "acquisition_source";
	private static string ROCKET_ID = "rocket_id";
	private static string ADJUST_ID = "adjust_id";

	/// <summary>
	/// Queued form of an event: Table picks the schema and builder, Client_ts and Ts are the stamps
	/// taken when LogEvent ran, and EventDict holds the caller's fields. Copies of this struct
	/// share the same EventDict dictionary.
	/// </summary>
	public struct SnowplowEvent
	{
		public string Table;
		public string EventName;
		public Dictionary<string, object> EventDict;
		public string Client_ts;
		public string Ts;

		public SnowplowEvent(string table, string client_ts, string ts, string eventName = "", Dictionary<string, object> eventDict = null)
		{
			Table = table;
			EventName = eventName;
			EventDict = eventDict;
			Client_ts = client_ts;
			Ts = ts;
		}

	}
}
