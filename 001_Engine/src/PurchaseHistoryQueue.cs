using System.Collections.Generic;
using Engine.Utilities;

namespace Engine
{
    /// <summary>
    /// The package names the user bought, oldest first; MostCommon gives the favourite.
    /// </summary>
    public class PurchaseHistoryQueue : MaxLimitQueue<string>
    {
    }

    public static class PurchaseHistoryQueueEx
    {
        public static PurchaseHistoryQueue DeepCopy(this PurchaseHistoryQueue input)
        {
            if (input == null)
            {
                return null;
            }
            return new PurchaseHistoryQueue { Limit = input.Limit, LimitedQueue = new List<string>(input.LimitedQueue) };
        }
    }
}
