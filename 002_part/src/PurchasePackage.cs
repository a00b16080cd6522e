using System.Collections.Generic;
using Engine;

/// <summary>
/// A package on sale in the store: its price and what it grants.
/// </summary>
public class PurchasePackage
{
    public PurchasePackage()
    {
        this.Grants = new List<Resource>();
    }

    public int Price { get; set; }

    public List<Resource> Grants { get; set; }

    /// <summary>
    /// Zero for a resource the package does not grant.
    /// </summary>
    public double GetGrantValue(string resourceName)
    {
        double value = 0;
        foreach (Resource grant in this.Grants)
        {
            if (grant.Name == resourceName)
            {
                value += grant.Count;
            }
        }
        return value;
    }
}
