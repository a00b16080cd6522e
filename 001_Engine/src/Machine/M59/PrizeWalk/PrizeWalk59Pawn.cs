
/*
 * Grid element of pawn type with no behavior; collapsing tokens pass over it while it stays in
 * place.
 */
namespace Engine.Machine.M59.PrizeWalk
{
    public class PrizeWalk59Pawn : PrizeWalk59Element
    {
        public PrizeWalk59Pawn(IPrizeWalk59EventWriter eventWriter, int id) : base(eventWriter, id, PrizeWalk59ElementType.Pawn)
        {
        }
    }
}
