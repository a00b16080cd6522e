// Replacement for the Snowplow Unity tracker (namespace SnowplowTracker): Tracker builds each event's
// payload in Snowplow's tracker protocol and hands it to the emitter; Subject holds the user's ids;
// Log sets how much the tracker writes to the console.
using System;
using SnowplowTracker.Emitters;
using SnowplowTracker.Enums;
using SnowplowTracker.Events;
using SnowplowTracker.Payloads;

namespace SnowplowTracker
{
	public class Tracker
	{
		private const string TrackerVersion = "unity-replacement";
		private const string UnstructEventSchema = "iglu:com.snowplowanalytics.snowplow/unstruct_event/jsonschema/1-0-0";

		private readonly IEmitter emitter;
		private readonly string trackerNamespace;
		private readonly string appId;
		private readonly Subject subject;
		private readonly DevicePlatforms platform;
		private readonly bool base64Encoded;
		private bool tracking;

		// session: client sessions are not kept here (the game passes null).
		public Tracker(IEmitter emitter, string trackerNamespace, string appId, Subject subject, Session session, DevicePlatforms platform, bool base64Encoded)
		{
			if (emitter == null)
			{
				throw new ArgumentNullException("emitter");
			}
			this.emitter = emitter;
			this.trackerNamespace = trackerNamespace;
			this.appId = appId;
			this.subject = subject;
			this.platform = platform;
			this.base64Encoded = base64Encoded;
		}

		public void StartEventTracking()
		{
			tracking = true;
		}

		public void StopEventTracking()
		{
			tracking = false;
		}

		// Builds the event's payload and queues it in the emitter. While tracking is stopped, events are
		// dropped, as the real tracker does.
		public void Track(AbstractEvent newEvent)
		{
			if (!tracking)
			{
				return;
			}
			TrackerPayload payload = new TrackerPayload();
			payload.Add("e", "ue");
			payload.Add("eid", newEvent.eventId);
			// The device's time of the event, in milliseconds since 1970 (UTC).
			payload.Add("dtm", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString());
			payload.Add("p", PlatformCode(platform));
			payload.Add("tv", TrackerVersion);
			payload.Add("tna", trackerNamespace);
			payload.Add("aid", appId);
			if (subject != null)
			{
				payload.Add("uid", subject.UserId);
				payload.Add("tnuid", subject.NetworkUserId);
				payload.Add("duid", subject.DomainUserId);
				payload.Add("ip", subject.IpAddress);
			}
			SelfDescribingJson unstructEvent = new SelfDescribingJson(UnstructEventSchema, newEvent.GetEventJson().ToDictionary());
			payload.AddJson(unstructEvent.ToDictionary(), base64Encoded, "ue_px", "ue_pr");
			emitter.Add(payload);
		}

		private static string PlatformCode(DevicePlatforms platform)
		{
			switch (platform)
			{
				case DevicePlatforms.Mobile:
					return "mob";
				default:
					throw new ArgumentOutOfRangeException("platform");
			}
		}
	}

	// The user the events are about; the tracker adds its ids to every payload.
	public class Subject
	{
		internal string UserId { get; private set; }
		internal string NetworkUserId { get; private set; }
		internal string DomainUserId { get; private set; }
		internal string IpAddress { get; private set; }

		public void SetUserId(string userId)
		{
			UserId = userId;
		}

		public void SetNetworkUserId(string networkUserId)
		{
			NetworkUserId = networkUserId;
		}

		public void SetDomainUserId(string domainUserId)
		{
			DomainUserId = domainUserId;
		}

		public void SetIpAddress(string ipAddress)
		{
			IpAddress = ipAddress;
		}
	}

	// The client session of the real tracker. Sessions are not kept here; the type is what the
	// Tracker's session argument is (the game passes null).
	public class Session
	{
	}

	// How much the tracker writes to the console: 0 nothing, 1 errors, 3 (what the game sets) also each
	// queued event.
	public static class Log
	{
		private static int level = 1;

		public static void SetLogLevel(int newLevel)
		{
			level = newLevel;
		}

		internal static void Error(string message)
		{
			if (level >= 1)
			{
				UnityEngine.Debug.LogError("Snowplow: " + message);
			}
		}

		internal static void Verbose(string message)
		{
			if (level >= 3)
			{
				UnityEngine.Debug.Log("Snowplow: " + message);
			}
		}
	}
}
