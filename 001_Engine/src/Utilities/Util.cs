/*
 * Compares strings case-insensitively under invariant-culture rules; two nulls count as equal.
 */
using System;

namespace Engine.Utilities {
    public static class Util {
        public static bool EqualsIgnoreCase(this string left, string right) {
            return string.Equals(left, right, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
