using System.Collections.Generic;
using Engine;

/// <summary>
/// The player's VIP tier, from the VIP points the user holds and the tiers of VIPConfig.
/// </summary>
public static class UserEx
{
    /// <summary>
    /// The index of the highest tier whose points the user has reached; 0 below the first tier.
    /// </summary>
    public static int GetVIPTierIndex(this User user, List<double> tiers)
    {
        double points = user.GetResource("VIPPoints").Count;
        int index = 0;
        for (int i = 0; i < tiers.Count; i++)
        {
            if (points >= tiers[i])
            {
                index = i;
            }
        }
        return index;
    }
}
