using System;
using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// Items laid end to end by their integer weights: Select(value) gives the item whose segment
    /// holds value, for a value drawn from 0 to Sum - 1.
    /// </summary>
    public class WeightedTable<T>
    {
        private readonly Func<T, int> weightOf;

        public List<T> Items { get; private set; }

        public int Sum { get; private set; }

        public WeightedTable(Func<T, int> weightOf, IEnumerable<T> items)
        {
            this.weightOf = weightOf;
            Items = new List<T>(items);
            foreach (T item in Items)
            {
                Sum += weightOf(item);
            }
        }

        public T Select(int value)
        {
            foreach (T item in Items)
            {
                int weight = weightOf(item);
                if (value < weight)
                {
                    return item;
                }
                value -= weight;
            }
            throw new ArgumentOutOfRangeException("value", "The value lies past the table's total weight.");
        }

        public void Remove(T item)
        {
            if (Items.Remove(item))
            {
                Sum -= weightOf(item);
            }
        }
    }
}
