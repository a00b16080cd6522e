/*
 * Copies an integer-keyed StageData dictionary, cloning each value through DeepCopy. A null input
 * returns null, and a null value throws.
 */
using System.Collections.Generic;

namespace Engine {
    public static class StageDataCollectionEx {

        public static Dictionary<int, StageData> DeepCopy(this Dictionary<int, StageData> input) {
            if (input == null) {
                return null;
            }

            var result = new Dictionary<int, StageData>();
            foreach (var pair in input) {
                result.Add(pair.Key, pair.Value.DeepCopy());
            }

            return result;
        }
    }
}
