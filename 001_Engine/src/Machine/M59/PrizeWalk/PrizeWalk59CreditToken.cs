
/*
 * Token whose resolution pays a fixed multiple of the bet, reported inside its own event group.
 */
namespace Engine.Machine.M59.PrizeWalk
{
    public class PrizeWalk59CreditToken : PrizeWalk59Token
    {
        private readonly IPrizeWalk59Context Context;

        public PrizeWalk59CreditToken(IPrizeWalk59EventWriter eventWriter, int id, PrizeWalk59TokenConfig config, IPrizeWalk59Context context) : base(eventWriter, id, PrizeWalk59ElementType.Credit)
        {
            Context = context;
            // The value is fixed at creation; e.g. a multiplier of 5 with a bet of 2 gives 10
            // credits.
            Credits = config.Multiplier*Context.BetAmount;
        }

        public double Credits { get; private set; }

        public override void Resolve()
        {
            IsResolved = true;

            BeginEventGroup(
                new PrizeWalk59ResolvedCreditToken
                {
                    Id = Id,
                    Amount = Credits
                });

            // The credit event from the context lands inside this token's group.
            Context.WinCredits(Credits);

            EndEventGroup();
        }
    }
}
