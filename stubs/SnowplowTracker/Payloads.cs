// Replacement for the Snowplow Unity tracker's payloads (SnowplowTracker.Payloads): a self-describing
// JSON (an Iglu schema and its data), and the tracker payload of one event, a flat map of Snowplow's
// tracker-protocol fields to text.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SnowplowTracker.Payloads
{
	public class SelfDescribingJson
	{
		public SelfDescribingJson(string schema, object data)
		{
			Schema = schema;
			Data = data;
		}

		public string Schema { get; private set; }

		public object Data { get; private set; }

		// {"schema": ..., "data": ...}, the shape every self-describing JSON has.
		internal Dictionary<string, object> ToDictionary()
		{
			return new Dictionary<string, object> { ["schema"] = Schema, ["data"] = Data };
		}
	}

	public class TrackerPayload
	{
		// The payload is written as one JSON line in the emitter's file; relaxed escaping keeps the
		// nested JSON texts readable there (nothing here is put into HTML).
		internal static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		private readonly Dictionary<string, string> fields = new Dictionary<string, string>();

		// Empty values are left out, as the Snowplow trackers do.
		public void Add(string key, string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				fields[key] = value;
			}
		}

		// Adds a JSON value as text: under encodedKey in base64 when the tracker asks for it, else under
		// plainKey as it is.
		public void AddJson(object json, bool base64, string encodedKey, string plainKey)
		{
			string text = JsonSerializer.Serialize(json, JsonOptions);
			if (base64)
			{
				Add(encodedKey, System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text)));
			}
			else
			{
				Add(plainKey, text);
			}
		}

		public IReadOnlyDictionary<string, string> GetDictionary()
		{
			return fields;
		}

		public override string ToString()
		{
			return JsonSerializer.Serialize(fields, JsonOptions);
		}
	}
}
