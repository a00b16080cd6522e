using System.Collections.Generic;
using Engine;

/// <summary>
/// The screen's spin logic around the engine: the config of the machine on the screen, and what
/// every spin's options are set up with. A machine's FTUE seeds (its Seeds sheet) drive the draws
/// of a new player's first spins, one seed a spin, so every first session plays the same.
/// </summary>
public class SlotLogic
{
    public SlotLogic(SlotConfig config)
    {
        this.Config = config;
    }

    public SlotConfig Config { get; private set; }

    /// <summary>
    /// Before a spin: the machine's first seed the player hasn't played yet, if any, drives it.
    /// </summary>
    public static void PrespinSetup(SlotConfig config, SpinOptions options)
    {
        User user = UserManager.Instance.User;
        if (config.SeedConfig == null)
        {
            return;
        }
        foreach (uint seed in config.SeedConfig)
        {
            if (user.UsedFTUESeeds == null || !user.UsedFTUESeeds.Contains(seed))
            {
                options.PRNG = new LCG(seed);
                options.UsingFTUESeed = true;
                return;
            }
        }
    }

    /// <summary>
    /// After a spin: the seed it played is used up.
    /// </summary>
    public static void PostSpinSetup(SlotConfig config, SpinOptions options)
    {
        if (!options.UsingFTUESeed)
        {
            return;
        }
        User user = UserManager.Instance.User;
        if (user.UsedFTUESeeds == null)
        {
            user.UsedFTUESeeds = new List<uint>();
        }
        user.UsedFTUESeeds.Add(options.PRNG.Seed);
    }
}
