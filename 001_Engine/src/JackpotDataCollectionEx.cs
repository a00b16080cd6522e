/*
 * Deep-copies a two-level dictionary of JackpotData. Both dictionary levels are rebuilt and each
 * value is copied with its own DeepCopy, so edits to the copy never reach the input.
 */
using System.Collections.Generic;
using static Engine.User;

namespace Engine {
    public static class JackpotDataCollectionEx {

        public static Dictionary<string, Dictionary<string, JackpotData>> DeepCopy(this Dictionary<string, Dictionary<string, JackpotData>> input) {
            if (input == null) {
                return null;
            }

            var result = new Dictionary<string, Dictionary<string, JackpotData>>();
            // A null outer input returns null, but a null inner dictionary or null value throws
            // here.
            foreach (var outerPair in input) {
                var innerDict = new Dictionary<string, JackpotData>();
                foreach (var innerPair in outerPair.Value) {
                    innerDict.Add(innerPair.Key, innerPair.Value.DeepCopy());
                }
                result.Add(outerPair.Key, innerDict);
            }

            return result;
        }
    }
}
