using System.Collections.Generic;
using System.Linq;

namespace Engine.Utilities {

    /// <summary>
    /// Keeps items in insertion order in LimitedQueue. Enqueue drops the oldest item when the queue
    /// already holds Limit items, so it never holds more.
    /// </summary>
    public class MaxLimitQueue<T> {
        public MaxLimitQueue() {
            LimitedQueue = new List<T>();
            Limit = int.MaxValue;
        }

        public MaxLimitQueue(int limit) {
            LimitedQueue = new List<T>();
            Limit = limit;
        }

        public int Limit { get; set; }
        public List<T> LimitedQueue { get; set; }
        public Queue<T> Queue {
            get {
                // Builds a new Queue on every call from the list in reverse, so the newest item is
                // dequeued first. Changes made to it never reach LimitedQueue.
                return new Queue<T>(LimitedQueue.AsEnumerable().Reverse());
            }
        }

        /// <summary>
        /// Returns the most frequent item among those that appear more than once. On a tie, the
        /// item first seen earliest wins, because OrderByDescending is stable. A single item is
        /// returned as it is. An empty list, or one with no repeats, gives default(T).
        /// </summary>
        public virtual T MostCommon() {
            if (LimitedQueue.Count == 1) {
                return LimitedQueue.First();
            }

            return LimitedQueue.GroupBy(s => s)
                               .Where(g => g.Count() > 1)
                               .OrderByDescending(g => g.Count())
                               .Select(g => g.Key)
                               .FirstOrDefault();
        }

        /// <summary>
        /// Inserts an item into the end of the queue.
        /// </summary>
        public void Enqueue(T item) {
            if (LimitedQueue.Count >= Limit) {
                LimitedQueue.RemoveAt(0);
            }

            LimitedQueue.Add(item);
        }

        /// <summary>
        /// Removes all elements from the queue.
        /// </summary>
        public void Clear() {
            LimitedQueue.Clear();
        }

        public bool isEmpty() {
            return Queue.Count == 0;
        }
    }
}
