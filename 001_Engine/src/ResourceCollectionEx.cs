/*
 * Copies resource dictionaries and lists so that changing a copy's counts leaves the original's
 * alone, each resource being cloned member by member by Resource.DeepCopy.
 */
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    public static class ResourceCollectionEx
    {
        /// <summary>
        /// A null input gives null; every resource is copied on its own.
        /// </summary>
        public static Dictionary<string, Resource> DeepCopy(this Dictionary<string, Resource> input)
        {
            if (input == null)
            {
                return null;
            }
            // String keys are immutable, so sharing them is enough; only the resources need new
            // objects.
            return input.ToDictionary(pair => pair.Key, pair => pair.Value.DeepCopy());
        }

        public static List<Resource> DeepCopy(this List<Resource> input)
        {
            if (input == null)
            {
                return null;
            }
            // The copy keeps the list's order, one new resource per item.
            return input.Select(resource => resource.DeepCopy()).ToList();
        }
    }
}
