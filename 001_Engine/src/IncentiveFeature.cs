/*
 * Incentive data that can be deep-copied. Incentive holds a reward list and three timestamps, and
 * LinkIncentive holds player criteria for a link. The extension methods copy whole lists element
 * by element, so the new list holds no Incentive or LinkIncentive object from the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    public class Incentive
    {
        public bool Collected { get; set; }
        public List<Resource> Reward { get; set; }
        public DateTime CreationTime { get; set; }

        public DateTime TargetTime { get; set; }

        public DateTime ExpireTime { get; set; }

        /// <summary>
        /// Refresh and Clear do nothing here; subclasses may override them.
        /// </summary>
        public virtual void Refresh()
        {
            // do nothing
        }

        public virtual void Clear()
        {
        }

        /// <summary>
        /// Deep copy.
        /// </summary>
        public virtual Incentive DeepCopy()
        {
            // Always builds a plain Incentive from the base fields, so a subclass that doesn't
            // override this method is copied without its own fields. The reward list is copied
            // through its own DeepCopy, and a null reward stays null.
            return new Incentive()
            {
                Collected = this.Collected,
                Reward = this.Reward != null ?this.Reward.DeepCopy() : null,
                CreationTime = this.CreationTime,
                TargetTime= this.TargetTime,
                ExpireTime = this.ExpireTime
            };
        }
    }

    public class LinkIncentive 
    {
        public int DaysTenure { get; set; }
        public int DaysSinceLastPlayed { get; set; }
        public bool PayerStatus { get; set; }
        public bool Collected { get; set; }
        public string LinkId { get; set; }

        public LinkIncentive DeepCopy()
        {
            return new LinkIncentive()
            {
                DaysTenure = this.DaysTenure,
                DaysSinceLastPlayed = this.DaysSinceLastPlayed,
                PayerStatus = this.PayerStatus,
                Collected = this.Collected,
                LinkId = this.LinkId
            };
        }
    }

    public static class IncentiveCollectionEx
    {
        public static List<Incentive> DeepCopy(this List<Incentive> input)
        {
            if (input == null) return null;
            // Calls each element's virtual DeepCopy, so subclass overrides apply. A null list
            // gives null, not an empty list.
            return input.Select(i => i.DeepCopy()).ToList();
        }

        public static List<LinkIncentive> DeepCopy(this List<LinkIncentive> input)
        {
            if (input == null) return null;
            return input.Select(i => i.DeepCopy()).ToList();
        }
    }

}
