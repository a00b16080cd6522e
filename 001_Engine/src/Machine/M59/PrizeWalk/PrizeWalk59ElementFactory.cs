using System;

namespace Engine.Machine.M59.PrizeWalk
{
    /// <summary>
    /// Factory class for creating entity/elements in PrizeWalk59, composed of tokens/pawns.
    /// </summary>
    public class PrizeWalk59ElementFactory : IPrizeWalk59ElementFactory
    {
        /// <summary>
        /// Grid is set after construction through InjectGrid; upgrade and fire tokens built before
        /// that receive null.
        /// </summary>
        private IPrizeWalk59EventWriter EventWriter;
        private readonly IPrizeWalk59Context Context;
        private readonly IPrizeWalk59TokenResolver Resolver;
        private IPrizeWalk59AdvancedGrid Grid;
        private int LastId;

        /// <summary>
        /// Constructor - instantiates a factory state given useful tokens.
        /// </summary>
        /// <param name="eventWriter"> For publishing events</param>
        /// <param name="context"> For exposing events</param>
        /// <param name="resolver"> For specific tokentypes that need to apply effects (such as FireToken requiring the ability to implement Upgrades)</param>
        public PrizeWalk59ElementFactory(IPrizeWalk59EventWriter eventWriter, IPrizeWalk59Context context, IPrizeWalk59TokenResolver resolver)
        {
            this.EventWriter = eventWriter;
            this.Context = context;
            this.Resolver = resolver;
        }
        /// <inheritdoc cref="IPrizeWalk59ElementFactory.InjectGrid(IPrizeWalk59AdvancedGrid)" />
        public void InjectGrid(IPrizeWalk59AdvancedGrid grid)
        {
            this.Grid = grid;
        }

        /// <inheritdoc cref="IPrizeWalk59ElementFactory.CreateToken(PrizeWalk59TokenConfig)" />
        /// <exception cref="System.Exception"></exception>
        public PrizeWalk59Token CreateToken(PrizeWalk59TokenConfig config)
        {
            // Ids start at 1 and come from one counter shared with pawns, so each element gets a
            // distinct Id.
            var id = ++this.LastId;

            // Type names match exactly and by case; anything else throws.
            switch (config.Type)
            {
                case "end":
                    return new PrizeWalk59EndToken(this.EventWriter, id,this.Context);
                case "life":
                    return new PrizeWalk59LifeToken(this.EventWriter, id, this.Context);
                case "credit":
                    return new PrizeWalk59CreditToken(this.EventWriter, id, config, this.Context);
                case "upgrade":
                    return new PrizeWalk59UpgradeToken(this.EventWriter, id, this.Context, this.Grid);
                case "fire":
                    return new PrizeWalk59FireToken(this.EventWriter, id, this.Resolver, this.Grid);
            }

            throw new Exception("Unrecognized token type: '" + config.Type + "'");
        }

    
        /// <inheritdoc cref="IPrizeWalk59ElementFactory.CreatePawn()" />
        public PrizeWalk59Pawn CreatePawn()
        {
            var id = ++this.LastId;
            return new PrizeWalk59Pawn(this.EventWriter, id);
        }
    }
}
