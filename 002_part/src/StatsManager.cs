using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's analytics events. The analytics service is not here: each event is kept in Events
/// and printed.
/// </summary>
public class StatsManager
{
    private static StatsManager instance;

    private StatsManager()
    {
        this.Events = new List<KeyValuePair<string, Dictionary<string, object>>>();
        this.HeartbeatStats = new Dictionary<string, double>();
    }

    public static StatsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new StatsManager();
            }
            return instance;
        }
    }

    public List<KeyValuePair<string, Dictionary<string, object>>> Events { get; private set; }

    /// <summary>
    /// The totals the next heartbeat event carries, per "orientation/dimension" (Inflow of a
    /// machine, BigWin counts and the like).
    /// </summary>
    public Dictionary<string, double> HeartbeatStats { get; private set; }

    public void AppendHeartbeatStatsData(string orientation, string dimension, double value)
    {
        string key = orientation + "/" + dimension;
        double total;
        this.HeartbeatStats.TryGetValue(key, out total);
        this.HeartbeatStats[key] = total + value;
    }

    /// <summary>
    /// The game may hold an event back for a later batch (sendNow false); there is no service
    /// here to batch for, so every event is kept and printed at once.
    /// </summary>
    public void LogEvent(string eventName, Dictionary<string, object> data, bool sendNow = true)
    {
        this.Events.Add(new KeyValuePair<string, Dictionary<string, object>>(eventName, data));

        List<string> fields = new List<string>();
        foreach (KeyValuePair<string, object> field in data)
        {
            fields.Add(field.Key + "=" + field.Value);
        }
        Debug.Log("Event " + eventName + ": " + string.Join(", ", fields));
    }

    /// <summary>
    /// The player's state that most events carry.
    /// </summary>
    public Dictionary<string, object> BuildPlayerStateStats()
    {
        Engine.User user = UserManager.Instance.User;
        return new Dictionary<string, object>
        {
            { "userId", user.UserID },
            { "credits", user.Credits },
            { "level", user.Level != null ? user.Level.LevelNum : 0 },
            { "gameVersion", PlatformConstants.STATS_GAME_VERSION }
        };
    }
}
