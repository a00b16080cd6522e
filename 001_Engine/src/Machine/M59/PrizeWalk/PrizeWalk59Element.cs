
/*
 * Base for anything placed on the grid; it carries a type, fixed at construction, that the grid
 * copies into its add, remove and move events.
 */
namespace Engine.Machine.M59.PrizeWalk
{
    public abstract class PrizeWalk59Element : PrizeWalk59Entity
    {
        protected PrizeWalk59Element(IPrizeWalk59EventWriter eventWriter, int id, PrizeWalk59ElementType prizeWalk59ElementType) : base(eventWriter, id)
        {
            PrizeWalk59ElementType = prizeWalk59ElementType;
        }

        public PrizeWalk59ElementType PrizeWalk59ElementType { get; private set; }
    }
}
