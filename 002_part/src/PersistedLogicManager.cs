using System.Collections.Generic;
using Engine;
using UnityEngine;

/// <summary>
/// The logic that lives on across the game's screens: the scaling progressives of the machines
/// loaded, per machine name, which grow every frame at the player's bet.
/// </summary>
public class PersistedLogicManager : MonoBehaviour
{
    private static PersistedLogicManager instance;

    public static PersistedLogicManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("PersistedLogicManager").AddComponent<PersistedLogicManager>();
            }
            return instance;
        }
    }

    private readonly Dictionary<string, ScalingProgressiveManager> scalingProgManagers = new Dictionary<string, ScalingProgressiveManager>();

    /// <summary>
    /// Keeps a manager for the machine's progressives, once; a machine without any gets none.
    /// </summary>
    public void AddScalingProgManager(SlotConfig config)
    {
        if (config.ScalingProgressives.Count > 0 && !this.scalingProgManagers.ContainsKey(config.Name))
        {
            this.scalingProgManagers[config.Name] = new ScalingProgressiveManager(config.ScalingProgressives);
        }
    }

    /// <summary>
    /// Null for a machine without progressives.
    /// </summary>
    public ScalingProgressiveManager GetScalingProgManagerForMachine(string machineName)
    {
        ScalingProgressiveManager manager;
        return this.scalingProgManagers.TryGetValue(machineName, out manager) ? manager : null;
    }

    private void Update()
    {
        foreach (ScalingProgressiveManager manager in this.scalingProgManagers.Values)
        {
            manager.Grow(Time.deltaTime, UserManager.Instance.User.BetAmount);
        }
    }
}
