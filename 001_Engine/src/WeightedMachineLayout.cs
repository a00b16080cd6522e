using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// One reel's strip: each symbol with its weights, in strip order.
    /// </summary>
    public class WeightedReelLayout : List<WeightedSymbol>
    {
    }

    /// <summary>
    /// A reel strip per reel, from the left.
    /// </summary>
    public class WeightedMachineLayout : List<WeightedReelLayout>
    {
    }
}
