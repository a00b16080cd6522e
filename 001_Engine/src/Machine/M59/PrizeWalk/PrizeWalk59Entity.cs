namespace Engine.Machine.M59.PrizeWalk
{
    /// <summary>
    /// Base class for all entities in the game, which is described currently as tokens & pawns.
    /// </summary>
    public abstract class PrizeWalk59Entity : PrizeWalk59EventSource
    {
        /// <summary>
        /// Constructor - creates a new entity given an event writer and an integer Id.
        /// </summary>
        /// <param name="eventWriter">Event writer that will log all entity-related events.</param>
        /// <param name="id">Integer Id of this entity.</param>
        protected PrizeWalk59Entity(IPrizeWalk59EventWriter eventWriter, int id) : base(eventWriter)
        {
            // Ids come from the element factory's counter, so tokens and pawns in one factory do
            // not share an Id.
            this.Id = id;
        }
        /// <summary>
        /// Integer Id of this entity.
        /// </summary>
        public virtual int Id { get; private set; }

    }
}
