
/*
 * Base for grid tokens that do something when resolved; IsResolved marks a token as spent.
 */
namespace Engine.Machine.M59.PrizeWalk
{
    public abstract class PrizeWalk59Token : PrizeWalk59Element
    {
        public abstract void Resolve();

        protected PrizeWalk59Token(IPrizeWalk59EventWriter eventWriter, int id, PrizeWalk59ElementType prizeWalk59ElementType) : base(eventWriter, id, prizeWalk59ElementType)
        {
        }

        public bool IsResolved { get; protected set; }

        /// <summary>
        /// Marks the token as spent without running its effect; the fire token uses this for end
        /// and fire tokens.
        /// </summary>
        public virtual void Deactivate()
        {
            IsResolved = true;
        }
    }
}
