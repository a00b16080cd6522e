
/*
 * Token whose resolution costs one life, with the lost-lives event nested inside this token's own
 * event group; a fire token in range deactivates it instead of resolving it.
 */
namespace Engine.Machine.M59.PrizeWalk
{
    public class PrizeWalk59EndToken : PrizeWalk59Token
    {
        private readonly IPrizeWalk59Context Context;

        public PrizeWalk59EndToken(IPrizeWalk59EventWriter eventWriter, int id, IPrizeWalk59Context context) : base(eventWriter, id, PrizeWalk59ElementType.End)
        {
            Context = context;
        }

        public override void Resolve()
        {
            IsResolved = true;

            BeginEventGroup(
                new PrizeWalk59ResolvedEndToken
                {
                    Id = Id
                });

            Context.LoseLife();

            EndEventGroup();
        }
    }
}
