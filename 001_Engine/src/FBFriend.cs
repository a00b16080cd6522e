/*
 * Copies friend records: each friend is cloned memberwise, and the dictionary extension builds a
 * new dictionary with the same keys and a clone of each value.
 */
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// A Facebook friend of the user, by friend id.
    /// </summary>
    public class FBFriend
    {
        public FBFriend DeepCopy()
        {
            return (FBFriend)MemberwiseClone();
        }
    }

    public static class FBFriendCollectionEx
    {
        public static Dictionary<string, FBFriend> DeepCopy(this Dictionary<string, FBFriend> input)
        {
            if (input == null)
            {
                // A null dictionary gives null, not an empty one.
                return null;
            }
            return input.ToDictionary(pair => pair.Key, pair => pair.Value.DeepCopy());
        }
    }
}
