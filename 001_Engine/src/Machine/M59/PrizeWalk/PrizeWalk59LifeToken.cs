
/*
 * Token whose resolution grants one life, with the won-lives event nested inside this token's own
 * event group.
 */
namespace Engine.Machine.M59.PrizeWalk
{
    public class PrizeWalk59LifeToken : PrizeWalk59Token
    {
        private readonly IPrizeWalk59Context Context;

        public PrizeWalk59LifeToken(IPrizeWalk59EventWriter eventWriter, int id, IPrizeWalk59Context context) : base(eventWriter, id, PrizeWalk59ElementType.Life)
        {
            Context = context;
        }

        public override void Resolve()
        {
            IsResolved = true;
            
            BeginEventGroup(
                new PrizeWalk59ResolvedLifeToken
                {
                    Id = Id
                });

            // The context raises the life count by one and writes a won-lives event with a change
            // of 1.
            Context.WinLife();

            EndEventGroup();
        }
    }
}
