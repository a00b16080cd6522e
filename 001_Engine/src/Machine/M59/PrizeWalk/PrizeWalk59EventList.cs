using System.Collections.Generic;

namespace Engine.Machine.M59.PrizeWalk
{
    /// <summary>
    /// PrizeWalk59 event receiver that stores all events in a list structure.
    /// </summary>
    public class PrizeWalk59EventList : IPrizeWalk59EventReceiver, IEnumerable<PrizeWalk59Event>
    {
        /// <summary>
        /// Events keep their publish order; nested events live inside their group, not here.
        /// </summary>
        private readonly List<PrizeWalk59Event> EventList = new List<PrizeWalk59Event>();

        /// <inheritdoc cref="IPrizeWalk59EventReceiver.Add(PrizeWalk59Event)" />
        public void Add(PrizeWalk59Event @event)
        {
            this.EventList.Add(@event);
        }

        /// <inheritdoc cref="System.Collections.IEnumerable.GetEnumerator" />
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Clears any events printed, so that this instance may be re-used.
        /// </summary>
        public void Clear()
        {
            this.EventList.Clear();
        }

        /// <inheritdoc cref="System.Collections.Generic.IEnumerable{T}.GetEnumerator" />
        public IEnumerator<PrizeWalk59Event> GetEnumerator()
        {
            return this.EventList.GetEnumerator();
        }
    }
}
