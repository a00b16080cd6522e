namespace Engine.Machine.M59.PrizeWalk
{
    /// <summary>
    /// Wrapper class which inherits and ultimately publish events.
    /// </summary>
    public class PrizeWalk59EventSource
    {
        private readonly IPrizeWalk59EventWriter Writer;

        /// <summary>
        /// Constructor - instantiates an event source given a PrizeWalk59 event writer.
        /// </summary>
        /// <param name="writer">Writer to associate with event publishes.</param>
        public PrizeWalk59EventSource(IPrizeWalk59EventWriter writer)
        {
            this.Writer = writer;
        }

        /// <summary>
        /// Wraps <see cref="IPrizeWalk59EventWriter.BeginEventGroup{T}"/> and publishes through the underlying event writer.
        /// </summary>
        public void BeginEventGroup<T>() where T : PrizeWalk59EventGroup, new()
        {
            this.Writer.BeginEventGroup<T>();
        }

        /// <summary>
        /// Wraps <see cref="IPrizeWalk59EventWriter.BeginEventGroup(PrizeWalk59EventGroup)"/> and publishes through the underlying event writer.
        /// </summary>
        public void BeginEventGroup(PrizeWalk59EventGroup @event)
        {
            this.Writer.BeginEventGroup(@event);
        }

        /// <summary>
        /// Wraps <see cref="IPrizeWalk59EventWriter.EndEventGroup"/> and publishes through the underlying event writer.
        /// </summary>
        public void EndEventGroup()
        {
            this.Writer.EndEventGroup();
        }

        /// <summary>
        /// Wraps <see cref="IPrizeWalk59EventWriter.WriteEvent(PrizeWalk59Event)"/> and publishes through the underlying event writer.
        /// </summary>
        public void WriteEvent(PrizeWalk59Event @event)
        {
            this.Writer.WriteEvent(@event);
        }

    }
}
