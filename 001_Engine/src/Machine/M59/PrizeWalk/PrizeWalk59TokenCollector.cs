using System.Linq;

namespace Engine.Machine.M59.PrizeWalk
{
    /// <summary>
    /// Composite class responsible for collecting tokens.
    /// </summary>
    public class PrizeWalk59TokenCollector : PrizeWalk59EventSource, IPrizeWalk59TokenConsumer
    {
        private readonly IPrizeWalk59TokenResolver Resolver;
        private readonly IPrizeWalk59Grid Grid;

        /// <summary>
        /// Constructor - instantiates the collector object with knowledge about the possibility of grids/tokens.
        /// </summary>
        /// <param name="eventWriter">Writer to publish events with.</param>
        /// <param name="resolver">Resolver to be used during collection</param>
        /// <param name="grid">Grid to consume tokens from.</param>
        public PrizeWalk59TokenCollector(IPrizeWalk59EventWriter eventWriter, IPrizeWalk59TokenResolver resolver, IPrizeWalk59Grid grid)
            : base(eventWriter)
        {
            this.Resolver = resolver;
            this.Grid = grid;
        }

        /// <inheritdoc cref="IPrizeWalk59TokenConsumer.CollectTokenAt(Point)" />
        public void CollectTokenAt(Point point)
        {
            var entity = this.Grid.GetElementAt(point);

            // only token can be consumed; no possibility of collecting pawns

            if (!(entity is PrizeWalk59Token))
            {
                return;
            }

            var token = (PrizeWalk59Token)entity;
            this.Resolver.EnqueueToken(token);

            this.BeginEventGroup<PrizeWalk59CollectedTokens>();

            // Resolving one token can resolve others, so every resolved token on the grid is
            // removed, not just the collected one.
            this.Resolver.ResolveQueuedTokens();
            // ToList takes a copy so elements can be removed while iterating.
            foreach (var resolvedToken in this.Grid.AllElements.OfType<PrizeWalk59Token>().Where(t => t.IsResolved).ToList())
            {
                this.Grid.RemoveElement(resolvedToken);
            }
            this.EndEventGroup();

        }

  
    }
}
