/*
 * Copies a MissionData dictionary entry by entry through each value's DeepCopy. A null input
 * yields null, while a null entry value throws.
 */
using System.Collections.Generic;

namespace Engine {
    public static class MissionDataCollectionEx {

        public static Dictionary<string, MissionData> DeepCopy(this Dictionary<string, MissionData> input) {
            if (input == null) {
                return null;
            }

            var result = new Dictionary<string, MissionData>();
            foreach (var pair in input) {
                result.Add(pair.Key, pair.Value.DeepCopy());
            }

            return result;
        }
    }
}
