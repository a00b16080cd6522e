// Replacement for the Snowplow Unity tracker's events (SnowplowTracker.Events): each event knows the
// self-describing JSON it sends; the tracker adds the common fields (see Tracker.Track).
using System;
using System.Collections.Generic;
using SnowplowTracker.Payloads;

namespace SnowplowTracker.Events
{
	public abstract class AbstractEvent
	{
		internal readonly string eventId = Guid.NewGuid().ToString();

		// The event as the self-describing JSON that goes under "ue_pr"/"ue_px".
		internal abstract SelfDescribingJson GetEventJson();
	}

	// A custom event: the game's own self-describing JSON, wrapped as an unstructured event.
	public class Unstructured : AbstractEvent
	{
		private SelfDescribingJson eventData;

		public Unstructured SetEventData(SelfDescribingJson eventData)
		{
			this.eventData = eventData;
			return this;
		}

		public Unstructured Build()
		{
			if (eventData == null)
			{
				throw new ArgumentException("EventData cannot be null.");
			}
			return this;
		}

		internal override SelfDescribingJson GetEventJson()
		{
			return eventData;
		}
	}

	// A screen view: Snowplow's screen_view schema with the screen's name.
	public class ScreenView : AbstractEvent
	{
		private const string Schema = "iglu:com.snowplowanalytics.snowplow/screen_view/jsonschema/1-0-0";
		private string name;

		public ScreenView SetName(string name)
		{
			this.name = name;
			return this;
		}

		public ScreenView Build()
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentException("Name cannot be null or empty.");
			}
			return this;
		}

		internal override SelfDescribingJson GetEventJson()
		{
			return new SelfDescribingJson(Schema, new Dictionary<string, object> { ["name"] = name });
		}
	}
}
