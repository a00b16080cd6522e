/*
 * Token whose value follows the context's upgrade multiplier. At creation it is worth the bet
 * times the multiplier, and resolving it pays that amount, raises the multiplier and reprices
 * every other upgrade token on the grid.
 */
using System.Linq;

namespace Engine.Machine.M59.PrizeWalk
{
    public class PrizeWalk59UpgradeToken : PrizeWalk59Token
    {
        private readonly IPrizeWalk59Context Context;
        private readonly IPrizeWalk59Grid Grid;

        public PrizeWalk59UpgradeToken(IPrizeWalk59EventWriter eventWriter, int id, IPrizeWalk59Context context, IPrizeWalk59Grid grid) : base(eventWriter, id, PrizeWalk59ElementType.Upgrade)
        {
            Context = context;
            Grid = grid;
            // Uses the multiplier at creation time, so tokens added later start at the raised
            // rate.
            Credits = Context.BetAmount*Context.UpgradeMultiplier;
        }

        public double Credits { get; private set; }

        public override void Resolve()
        {
            IsResolved = true;

            BeginEventGroup(
                new PrizeWalk59ResolvedUpgradeToken
                {
                    Id = Id,
                    Amount = Credits
                });

            Context.WinCredits(Credits);
            // The increase comes before the repricing loop so the other tokens get the new rate;
            // e.g. bet 2, multiplier 3 and increment 1 pay 6 and set the others to 8.
            Context.IncreaseUpgradeMultiplier();

            // Update all upgrade tokens on screen.
            foreach (var upgradeToken in Grid.AllElements.OfType<PrizeWalk59UpgradeToken>().Where(t => t != this))
            {
                upgradeToken.SetCredits(Context.BetAmount*Context.UpgradeMultiplier);
            }

            EndEventGroup();
        }

        public void SetCredits(double credits)
        {
            Credits = credits;
            WriteEvent(new PrizeWalk59SetTokenCredits
            {
                Id = Id,
                Value = Credits
            });
        }
    }
}
