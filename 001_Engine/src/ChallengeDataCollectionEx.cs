/*
 * Copies a dictionary of ChallengeData by giving each entry its own DeepCopy. A null input returns
 * null, and a null value throws.
 */
using System.Collections.Generic;

namespace Engine {
    public static class ChallengeDataCollectionEx {

        public static Dictionary<string, ChallengeData> DeepCopy(this Dictionary<string, ChallengeData> input) {
            if (input == null) {
                return null;
            }

            var result = new Dictionary<string, ChallengeData>();
            foreach (var pair in input) {
                result.Add(pair.Key, pair.Value.DeepCopy());
            }

            return result;
        }
    }
}
