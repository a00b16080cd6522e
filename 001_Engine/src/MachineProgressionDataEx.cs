/*
 * Builds a new dictionary holding a DeepCopy of every MachineProgressionData value under the same
 * key. A null dictionary gives null, and a null value throws.
 */
using System.Collections.Generic;

namespace Engine {
    public static class MachineProgressionDataEx {
        public static Dictionary<string, MachineProgressionData> DeepCopy(this Dictionary<string, MachineProgressionData> input) {
            if (input == null) {
                return null;
            }

            var result = new Dictionary<string, MachineProgressionData>();
            foreach (var pair in input) {
                result.Add(pair.Key, pair.Value.DeepCopy());
            }

            return result;
        }
    }
}
