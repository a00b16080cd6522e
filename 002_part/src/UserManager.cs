using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Engine;
using UnityEngine;

/// <summary>
/// Holds the player's account for the scripts, the experiments the game data sets, and the
/// support email. There is no mail client here: an email is kept in SupportEmails and printed.
/// </summary>
public class UserManager
{
    private static UserManager instance;

    private UserManager()
    {
        this.Experiments = new List<Experiment>();
        this.SupportEmails = new List<KeyValuePair<string, object>>();
    }

    public static UserManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new UserManager();
            }
            return instance;
        }
    }

    public User User { get; private set; }

    // Where Save writes the player and LoadUser reads it back, with the same options.
    private static string UserPath { get { return Path.Combine(Application.persistentDataPath, "User.json"); } }
    private static readonly JsonSerializerOptions SaveOptions = new JsonSerializerOptions { IncludeFields = true };

    /// <summary>
    /// The ExperimentSettings rows of the game data.
    /// </summary>
    public List<Experiment> Experiments { get; set; }

    /// <summary>
    /// The support emails asked for: the type and the payload.
    /// </summary>
    public List<KeyValuePair<string, object>> SupportEmails { get; private set; }

    /// <summary>
    /// A new player on this device, installed now. The experiments stay; the support emails
    /// start empty.
    /// </summary>
    public User CreateUser(string deviceId)
    {
        User user = new User();
        user.EnsureSetup(deviceId);
        user.SetupNewUser();
        user.Stats.InstallDate = DateTime.UtcNow;
        this.User = user;
        this.SupportEmails.Clear();
        return user;
    }

    /// <summary>
    /// The player that Save wrote to User.json under the persistent data path, set up for this
    /// device; null when there is no saved player.
    /// </summary>
    public User LoadUser(string deviceId)
    {
        string path = UserPath;
        if (!File.Exists(path))
        {
            return null;
        }
        User user;
        using (JsonDocument saved = JsonDocument.Parse(File.ReadAllText(path)))
        {
            user = saved.Deserialize<User>(SaveOptions);
            // The computed properties (DailyBonusMinuteDuration, Credits, ...) write into Resources as
            // they are read back; the saved resources are the ones that count.
            user.Resources = saved.RootElement.GetProperty("Resources").Deserialize<Dictionary<string, Resource>>(SaveOptions);
        }
        user.EnsureSetup(deviceId);
        this.User = user;
        this.SupportEmails.Clear();
        Debug.Log("Loaded the user from " + path);
        return user;
    }

    /// <summary>
    /// A substitution experiment gives its value. A split gives 1 to the share of players its
    /// value names as a percentage, chosen by a hash of the user id and the salt, so a player
    /// stays on the same side. An experiment the data does not name is off (0).
    /// </summary>
    public int GetExperiment(string name)
    {
        Experiment experiment = this.Experiments.Find(e => e.Name == name);
        if (experiment == null)
        {
            return 0;
        }

        if (experiment.Type == "Split")
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(this.User.UserID + experiment.Salt));
            return BitConverter.ToUInt32(hash, 0) % 100 < experiment.Value ? 1 : 0;
        }

        return experiment.Value;
    }

    /// <summary>
    /// Writes the user's savable copy, as JSON, to User.json under the persistent data path. The
    /// game passes true before it may lose focus; there is only the one, immediate way to save here.
    /// </summary>
    public void Save(bool immediate)
    {
        this.User.SaveDate = DateTime.UtcNow;
        this.User.SaveCycle++;
        string path = UserPath;
        File.WriteAllText(path, JsonSerializer.Serialize(this.User.ToSavableDeepCopy(), SaveOptions));
        Debug.Log("Saved the user to " + path);
    }

    /// <summary>
    /// Would open the mail client with a support email of this type for the player; here the
    /// email is kept and printed.
    /// </summary>
    public void InvokeSupportEmail(string type, object payload)
    {
        this.SupportEmails.Add(new KeyValuePair<string, object>(type, payload));
        Debug.Log("Support email (" + type + ") from user " + this.User.UserID + ": "
            + (payload == null ? "no payload" : JsonSerializer.Serialize(payload, payload.GetType())));
    }
}
