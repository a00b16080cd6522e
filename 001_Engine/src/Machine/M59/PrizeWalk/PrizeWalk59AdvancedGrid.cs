/*
 * Extends the base grid with columns of dispensed tokens, a tracked pawn and gravity, with row 0
 * at the bottom and higher Y further up. Each new cell takes one call to the dispenser for its
 * column, so every column keeps its own sequence of tokens. Collapse first stacks new tokens above
 * the visible rows and then lets every token fall, passing over pawns, all inside one event group.
 * PlacePawnAt must set PawnPosition before MovePawnTo is used.
 */
using System;
using System.Linq;

namespace Engine.Machine.M59.PrizeWalk
{
    public class PrizeWalk59AdvancedGrid : PrizeWalk59Grid, IPrizeWalk59AdvancedGrid
    {
        private readonly IPrizeWalk59TokenDispenser Dispenser;
        private readonly IPrizeWalk59ElementFactory ElementFactory;

        public PrizeWalk59AdvancedGrid(IPrizeWalk59EventWriter eventWriter, IPrizeWalk59TokenDispenser dispenser, IPrizeWalk59ElementFactory elementFactory, int width, int playHeight) : base(eventWriter)
        {
            Dispenser = dispenser;
            ElementFactory = elementFactory;

            Width = width;
            PlayHeight = playHeight;
        }

        /// <summary>
        /// The number of columns the grid contains.
        /// </summary>
        public int Width { get; private set; }

        /// <summary>
        /// The number of fully visible rows of play space.
        /// </summary>
        public int PlayHeight { get; private set; }

        /// <summary>
        /// The number of rows the grid contains. Includes a single extra row.
        /// </summary>
        public int VisibleHeight => PlayHeight + 1;

        public Point PawnPosition { get; private set; }

        /// <summary>
        /// Fills every cell from y 0 up to VisibleHeight - 1, column by column, so each column's
        /// tokens come out bottom first; any cell already occupied makes AddElementAt throw.
        /// </summary>
        public void PopulateInitialTokens()
        {
            for (var x = 0; x < Width; x++)
            {
                for (var y = 0; y < VisibleHeight; y++)
                {
                    var position = new Point(x, y);
                    var token = Dispenser.DispenseNextTokenForColumn(x);

                    AddElementAt(token, position);
                }
            }
        }

        public void RemoveTokenAt(Point position)
        {
            var token = GetElementAt(position) as PrizeWalk59Token;
            // An empty cell and a pawn both give null here, so either one throws.
            if (token == null) throw new Exception("Entity is not a token at " + position);
            RemoveElementAt(position);
        }

        public void PlacePawnAt(Point position)
        {
            var pawn = ElementFactory.CreatePawn();

            AddElementAt(pawn, position);

            // Each call creates a new pawn, and only the latest pawn's position is kept.
            PawnPosition = position;
        }

        public void MovePawnTo(Point position)
        {
            // Throws if the target cell is occupied or if no element sits at PawnPosition.
            MoveElementFromTo(PawnPosition, position);
            PawnPosition = position;
        }

        public void Collapse()
        {
            BeginEventGroup<PrizeWalk59Collapsed>();

            RepopulateTokens();
            CollapseTokens();
            
            EndEventGroup();
        }

        private void RepopulateTokens()
        {
            for (var x = 0; x < Width; x++)
            {
                // Counts empty cells in rows 0 to VisibleHeight - 2; e.g. with PlayHeight 5 it
                // scans rows 0 to 4, and 2 gaps add new tokens at rows 6 and 7, above the grid.
                var eventualTokensInColumn = CountEmptySpacesBelow(new Point(x, VisibleHeight - 1));

                for (var y = VisibleHeight; y < VisibleHeight + eventualTokensInColumn; y++)
                {
                    var position = new Point(x, y);
                    var token = Dispenser.DispenseNextTokenForColumn(x);

                    AddElementAt(token, position);
                }
            }
        }

        private void CollapseTokens()
        {
            // Sorting bottom to top lets lower tokens settle first, so each later count of gaps
            // below sees the column as already collapsed.
            var tokens = AllElements.OfType<PrizeWalk59Token>()
                .OrderBy(e => GetPositionOf(e).Y)
                .ToList();

            foreach (var token in tokens)
            {
                var position = GetPositionOf(token);
                var emptySpaces = CountEmptySpacesBelow(position);
                // E.g. a token at row 2, with a pawn at row 1 and row 0 empty, finds 1 gap and 1
                // pawn, so it drops 2 rows to row 0 and passes the pawn.
                var pawns = CountPawnsBetween(position, position + new Point(0, -emptySpaces));

                var spaces = emptySpaces + pawns;
                if (spaces > 0)
                {
                    var newPosition = position + new Point(0, -spaces);
                    MoveElementFromTo(position, newPosition);
                }
            }
        }

        private int CountEmptySpacesBelow(Point position)
        {
            var x = position.X;
            const int minY = 0;
            var maxY = position.Y;

            // Range(0, Y) checks rows 0 to Y - 1, so a token at row 0 always gives 0.
            return Enumerable.Range(minY, maxY)
                .Count(y => GetElementAt(new Point(x, y)) == null);
        }

        private int CountPawnsBetween(Point position1, Point position2)
        {
            if (position2.X != position1.X)
                throw new Exception("Positions must be in same column.");

            var x = position1.X;
            var minY = Math.Min(position1.Y, position2.Y);
            // E.g. rows 5 and 2 scan Y 2, 3 and 4.
            var rowCount = Math.Abs(position2.Y - position1.Y);

            return Enumerable.Range(minY, rowCount)
                .Count(y => GetElementAt(new Point(x, y)) is PrizeWalk59Pawn);
        }
    }
}
