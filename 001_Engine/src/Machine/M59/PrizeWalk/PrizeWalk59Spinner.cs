/*
 * Picks the cursor's next move by weighted random choice, drawing on the shared LCG and using the
 * table for the cursor's current cell, then reports the options and the result in one event.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine.Machine.M59.PrizeWalk
{
    internal class PrizeWalk59Spinner : PrizeWalk59EventSource, IPrizeWalk59Spinner
    {
        private readonly LCG Rng;
        private readonly Dictionary<Point, List<PrizeWalk59WeightedMove>> MoveTables;

        public PrizeWalk59Spinner(IPrizeWalk59EventWriter eventWriter, Dictionary<Point, List<PrizeWalk59WeightedMove>> moveTables, LCG rng) : base(eventWriter)
        {
            MoveTables = moveTables;
            Rng = rng;
        }

        public int MoveIndex { get; private set; }

        public Point MoveVector { get; private set; }

        public void Spin(Point cursorPosition)
        {
            // A cell with no table throws KeyNotFoundException.
            var moveTable = MoveTables[cursorPosition];
            ChooseMoveIndex(moveTable);

            MoveVector = moveTable[MoveIndex].MoveVector;
            
            // The event gets a copy of the table made with ToList, not the table itself.
            WriteEvent(
                new PrizeWalk59SpunSpinner
                {
                    PossibleMoves = moveTable.ToList(),
                    MoveIndex = MoveIndex,
                    MoveVector = MoveVector
                });
        }

        private void ChooseMoveIndex(List<PrizeWalk59WeightedMove> moveTable)
        {
            var weightedTable = new WeightedTable<PrizeWalk59WeightedMove>(m => m.Weight, moveTable);
            var move = weightedTable.Select((int)Rng.Next(weightedTable.Sum));
            // Spin indexes moveTable with this index, so it relies on Items keeping moveTable's
            // order.
            MoveIndex = weightedTable.Items.IndexOf(move);
        }
    }
}
