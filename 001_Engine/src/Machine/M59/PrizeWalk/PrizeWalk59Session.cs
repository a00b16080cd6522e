using System;

namespace Engine.Machine.M59.PrizeWalk
{
    /// <summary>
    /// Wrapper class that composes & orchestrates the dynamics of most classes operational in the game.
    /// </summary>
    public class PrizeWalk59Session : PrizeWalk59EventSource
    {
        /// <summary>
        /// Reference to the Grid object instance for this session.
        /// </summary>
        public readonly IPrizeWalk59AdvancedGrid Grid;
        /// <summary>
        /// Reference to the TokenConsumer object instance for this session.
        /// </summary>
        public readonly IPrizeWalk59TokenConsumer Consumer;
        /// <summary>
        /// Reference to the Context object instance for this session.
        /// </summary>
        public readonly IPrizeWalk59Context Context;
        /// <summary>
        /// Reference to the Spinner object instance for this session.
        /// </summary>
        public readonly IPrizeWalk59Spinner Spinner;

        /// <summary>
        /// Constructor - composes core classes such as the Grid, Consumer, Context, Spinner, etc. for the lifetime of the current game session.
        /// </summary>
        /// <param name="eventWriter">Event writer for this session.</param>
        /// <param name="context">Context object for this session.</param>
        /// <param name="grid">Grid object for this session.</param>
        /// <param name="spinner">Spinner object for this session.</param>
        /// <param name="consumer">TokenConsumer object for this session.</param>
        public PrizeWalk59Session(IPrizeWalk59EventWriter eventWriter,
            IPrizeWalk59Context context,
            IPrizeWalk59AdvancedGrid grid,
            IPrizeWalk59Spinner spinner,
            IPrizeWalk59TokenConsumer consumer)
            : base(eventWriter)
        {
            this.Context = context;
            this.Grid = grid;
            this.Spinner = spinner;
            this.Consumer = consumer;
        }


        /// <summary>
        /// Instantiate the game session given a to-be-done list of initialization 
        /// steps (relative to the configuration of this feature, and the chosen grid size).
        /// </summary>
        public void Initialize()
        {
            // Setup events are grouped so a receiver sees initialization as one unit.
            this.BeginEventGroup<PrizeWalk59Initialized>();

            this.Grid.PopulateInitialTokens();
            // The token under the starting cursor is removed first, so the pawn's starting cell
            // never holds a token to collect.
            this.Grid.RemoveTokenAt(this.Context.CursorPosition);
            this.Grid.PlacePawnAt(this.Context.CursorPosition);

            this.EndEventGroup();
        }

        /// <summary>
        /// Indicator that a new turn may be begun.
        /// </summary>
        /// <returns>Boolean indicating a new turn may be taken</returns>
        public bool CanTakeTurn()
        {
            return !this.Context.IsGameFinished && !this.Context.IsTakingTurn;
        }

        /// <summary>
        /// Execute game session dynamics.
        /// </summary>
        public void TakeTurn()
        {
            this.Context.BeginTurn();
            this.Spinner.Spin(this.Context.CursorPosition);
            this.Context.MoveCursor(this.Spinner.MoveVector);
            this.Consumer.CollectTokenAt(this.Context.CursorPosition);
            this.Grid.MovePawnTo(this.Context.CursorPosition);
            this.Grid.Collapse();
            this.Context.EndTurn();
        }
    }
}
