// Replacement for the Snowplow Unity tracker's emitter (SnowplowTracker.Emitters). The real one keeps
// events in a local database until it sends them to the collector. There is no collector here, so the
// emitter only queues: each payload is appended as one JSON line to the file its `URI=file:` path
// names, and waits there. Nothing is sent.
using System;
using System.IO;
using SnowplowTracker.Enums;
using SnowplowTracker.Payloads;

namespace SnowplowTracker.Emitters
{
	public interface IEmitter
	{
		void Add(TrackerPayload payload);
	}

	public class AsyncEmitter : IEmitter
	{
		private const string UriPrefix = "URI=file:";
		private readonly object fileLock = new object();

		// The collector address, protocol, method and send/byte limits only matter for sending, which
		// does not happen here. databasePath is a connection string, "URI=file:" and a file path.
		public AsyncEmitter(string endpoint, HttpProtocol protocol, HttpMethod method, int sendLimit, long byteLimitGet, long byteLimitPost, string databasePath)
		{
			string path = databasePath ?? string.Empty;
			if (path.StartsWith(UriPrefix, StringComparison.OrdinalIgnoreCase))
			{
				path = path.Substring(UriPrefix.Length);
			}
			int options = path.IndexOf(';');
			if (options >= 0)
			{
				path = path.Substring(0, options);
			}
			if (path.Length == 0)
			{
				throw new ArgumentException("The emitter needs a \"URI=file:\" path for its queue.", "databasePath");
			}
			FilePath = path;
		}

		// The file the payloads wait in, one JSON line each.
		private string FilePath { get; set; }

		// Written before Add returns (no background thread), so the file always holds every queued event.
		public void Add(TrackerPayload payload)
		{
			string line = payload.ToString() + "\n";
			lock (fileLock)
			{
				try
				{
					string folder = Path.GetDirectoryName(FilePath);
					if (!string.IsNullOrEmpty(folder))
					{
						Directory.CreateDirectory(folder);
					}
					File.AppendAllText(FilePath, line);
				}
				catch (IOException e)
				{
					Log.Error("Emitter: could not queue the event in " + FilePath + ": " + e.Message);
					return;
				}
			}
			Log.Verbose("Emitter: queued event " + payload.GetDictionary()["eid"] + " in " + FilePath);
		}
	}
}
