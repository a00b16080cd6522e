/*
 * Static helpers over resource lists. They total Count for an exact name or for any name
 * containing a given substring, and pick a WeightedResource at random in proportion to its Weight.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    public static class ResourceEx
    {
        public static double SumResource(List<Resource> resources, string name)
        {
            double total = 0;

            foreach (Resource res in resources)
            {
                if (res.Name == name)
                    total += res.Count;
            }

            return total;
        }

        public static double FuzzySumResource(List<Resource> resources, string partialName)
        {
            double total = 0;

            foreach (Resource res in resources)
            {
                // Contains is a case-sensitive ordinal match, so "BonusFragment" also counts
                // "BonusFragmentAnte".
                if (res.Name.Contains(partialName))
                    total += res.Count;
            }

            return total;
        }

        //Weighted Selection
        public static WeightedResource PickRandom(this List<WeightedResource> resources, Random rand)
        {
            // The roll lands in [0, total), and each weight is subtracted until the remainder
            // falls below the current weight. With weights 2, 1 and 1, a roll of 2.5 skips the
            // first (leaving 0.5) and picks index 1. If no segment matches, index 0 is returned.
            // An empty list throws an ArgumentOutOfRangeException.
            double maxValue = 0;
            foreach (WeightedResource res in resources)
            {
                maxValue += res.Weight;
            }

            //Result segments
            double resultChance = rand.NextDouble() * maxValue;

            //Calculate the result by finding the 1st segment where our number fits into
            int resultIndex = 0;
            for (int i = 0; i < resources.Count; i++)
            {
                if (resultChance < resources[i].Weight)
                {
                    resultIndex = i;
                    break;
                }

                resultChance -= resources[i].Weight;
            }

            return resources[resultIndex];
        }
    }
}
