/*
 * Small helpers: ordinal suffixes for numbers, an in-place random shuffle for lists, and a
 * normally distributed random value. The float and double Ordinal overloads truncate toward zero
 * and share one integer formatter.
 */
using System;
using System.Collections.Generic;

namespace Engine {
    public static class Extensions {
        public static string Ordinal(this float number) {
            // The cast drops the fraction, so 2.9f becomes "2nd".
            return MakeOrdinal((int)number);
        }

        public static string Ordinal(this double number) {
            return MakeOrdinal((int)number);
        }

        public static string Ordinal(this int number) {
            return MakeOrdinal(number);
        }

        private static string MakeOrdinal(int number) {
            int lastDigit = number % 10;
            int tensDigit = (number / 10) % 10;
            string ordinal;

            // A tens digit of 1 always gives "th", which covers 11, 12 and 13. So 112 becomes
            // "112th", while 122 becomes "122nd".
            if (tensDigit == 1) {
                ordinal = "th";
            } else {
                switch (lastDigit) {
                    case 1:
                        ordinal = "st";
                        break;
                    case 2:
                        ordinal = "nd";
                        break;
                    case 3:
                        ordinal = "rd";
                        break;
                    default:
                        ordinal = "th";
                        break;
                }
            }

            return number + ordinal;
        }

        public static void Shuffle<T>(this List<T> list, System.Random random = null) {
            // Pass along a shared random instance when available for better randomization.
            if (random == null) {
                random = new System.Random();
            }
            // Runs a full Fisher–Yates pass three times. Each pass swaps every position, from the
            // end down, with a random index at or below it. Lists of zero or one item are left
            // unchanged.
            int mixes = 3;
            for (int j = 0; j < mixes; ++j) {
                int n = list.Count;
                while (n > 1) {
                    n--;
                    int k = random.Next(n + 1);
                    T value = list[k];
                    list[k] = list[n];
                    list[n] = value;
                }
            }
        }

        public static double NextGaussian(this System.Random r) {
            double u, v;
            double S;

            // Polar method: draw points in the square from -1 to 1 until one lies strictly inside
            // the unit circle. Then u is scaled into a standard normal value with mean 0, and the
            // paired value v * fac is discarded.
            do {
                u = 2.0 * r.NextDouble() - 1.0;
                v = 2.0 * r.NextDouble() - 1.0;
                S = u * u + v * v;
            }
            while (S >= 1.0);

            double fac = Math.Sqrt(-2.0 * Math.Log(S) / S);
            return u * fac;
        }
    }
}
