using System;
using System.Collections.Generic;

namespace Engine.Machine.M59.PrizeWalk
{
    /// <summary>
    /// Implementation of <see cref="IPrizeWalk59EventWriter" /> which immediately publishes events to an <see cref="IPrizeWalk59EventReceiver" />.
    /// </summary>
    public class PrizeWalk59ImmediateEventWriter : IPrizeWalk59EventWriter
    {
        private readonly IPrizeWalk59EventReceiver Receiver;
        private readonly Stack<PrizeWalk59EventGroup> EventStack = new Stack<PrizeWalk59EventGroup>();

        /// <summary>
        /// Constructor - constructs a new event writer, given a target receiver.
        /// </summary>
        /// <param name="receiver">Receiver that top-level events are published to.</param>
        public PrizeWalk59ImmediateEventWriter(IPrizeWalk59EventReceiver receiver)
        {
            this.Receiver = receiver;
        }

        /// <inheritdoc cref="IPrizeWalk59EventWriter.BeginEventGroup{T}()" />
        public void BeginEventGroup<T>() where T : PrizeWalk59EventGroup, new()
        {
            var @event = new T();
            this.BeginEventGroup(@event);
        }

        /// <inheritdoc cref="IPrizeWalk59EventWriter.BeginEventGroup(PrizeWalk59EventGroup)" />
        public void BeginEventGroup(PrizeWalk59EventGroup @event)
        {
            if (this.EventStackIsEmpty())
            {
                this.Receiver.Add(@event);
            }
            else
            {
                this.EventStack.Peek().Events.Add(@event);
            }

            // The group is attached to its parent before being pushed, so events written later
            // still appear within it.
            this.EventStack.Push(@event);
        }
        /// <inheritdoc cref="IPrizeWalk59EventWriter.EndEventGroup()" />
        /// <exception cref="InvalidOperationException"></exception>
        public void EndEventGroup()
        {
            // An unmatched end throws rather than being ignored, so nesting mistakes show up at
            // once.
            if (this.EventStackIsEmpty())
            {
                throw new InvalidOperationException("Event stack is empty.");
            }

            this.EventStack.Pop();
        }
        /// <inheritdoc cref="IPrizeWalk59EventWriter.WriteEvent(PrizeWalk59Event)" />
        public void WriteEvent(PrizeWalk59Event @event)
        {
            if (this.EventStackIsEmpty())
            {
                this.Receiver.Add(@event);
                return;
            }
           
            this.EventStack.Peek().Events.Add(@event);
        }

        /// <summary>
        /// Resets/clears any mid-publish sessions.
        /// </summary>
        public void Reset()
        {
            this.EventStack.Clear();
        }

        private bool EventStackIsEmpty()
        {
            return this.EventStack.Count == 0;
        }
    }
}
