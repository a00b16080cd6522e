using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// A store purchase, by sku, that may not have been consumed yet (the app closed between the
    /// store's receipt and the grant).
    /// </summary>
    public class LeftOverPurchase
    {
        public LeftOverPurchase DeepCopy()
        {
            return (LeftOverPurchase)MemberwiseClone();
        }
    }

    public static class LeftOverPurchaseCollectionEx
    {
        public static Dictionary<string, LeftOverPurchase> DeepCopy(this Dictionary<string, LeftOverPurchase> input)
        {
            if (input == null)
            {
                return null;
            }
            return input.ToDictionary(pair => pair.Key, pair => pair.Value.DeepCopy());
        }
    }
}
