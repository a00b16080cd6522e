/*
 * Places elements on cells through two dictionaries held in step, one keyed by position and one
 * keyed by element. Lookups therefore work both ways, a cell holds one element and an element
 * holds one cell. Every change first checks its preconditions and throws a plain Exception before
 * anything is modified, then writes an added, removed or moved event.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine.Machine.M59.PrizeWalk
{
    public class PrizeWalk59Grid : PrizeWalk59EventSource, IPrizeWalk59Grid
    {
        private readonly Dictionary<Point, PrizeWalk59Element> ElementsByPosition = new Dictionary<Point, PrizeWalk59Element>();
        private readonly Dictionary<PrizeWalk59Element, Point> PositionsByElement = new Dictionary<PrizeWalk59Element, Point>();

        public PrizeWalk59Grid(IPrizeWalk59EventWriter writer) : base(writer)
        {
        }

        /// <summary>
        /// This is a live view of the keys, so callers that change the grid while walking it should
        /// copy it first, as CollapseTokens does with ToList.
        /// </summary>
        public IEnumerable<PrizeWalk59Element> AllElements => PositionsByElement.Keys;

        public PrizeWalk59Element GetElementAt(Point position)
        {
            PrizeWalk59Element entity;
            // An empty cell gives null instead of throwing, which callers use to test for gaps.
            return ElementsByPosition.TryGetValue(position, out entity) ? entity : null;
        }

        public Point GetPositionOf(PrizeWalk59Element element)
        {
            AssertElementExists(element);
            return PositionsByElement[element];
        }

        public void AddElementAt(PrizeWalk59Element element, Point position)
        {
            AssertPositionIsNotOccupied(position);
            AssertElementDoesNotExist(element);

            ElementsByPosition.Add(position, element);
            PositionsByElement.Add(element, position);

            var value = 0.0;
            // Only credit and upgrade tokens report a value, their Credits at the time of adding;
            // every other element reports 0.
            if (element is PrizeWalk59CreditToken) value = ((PrizeWalk59CreditToken) element).Credits;
            if (element is PrizeWalk59UpgradeToken) value = ((PrizeWalk59UpgradeToken) element).Credits;

            WriteEvent(new PrizeWalk59AddedElement
            {
                Id = element.Id,
                ElementType = element.PrizeWalk59ElementType,
                Position = position,
                Value = value
            });
        }

        public void RemoveElementAt(Point position)
        {
            AssertPositionIsOccupied(position);

            var element = ElementsByPosition[position];
            ElementsByPosition.Remove(position);
            PositionsByElement.Remove(element);

            WriteEvent(new PrizeWalk59RemovedElement
            {
                Id = element.Id,
                ElementType = element.PrizeWalk59ElementType,
                Position = position
            });
        }

        public void RemoveElement(PrizeWalk59Element element)
        {
            AssertElementExists(element);
            // Finds the cell and removes through RemoveElementAt, so the event still carries the
            // position.
            var position = PositionsByElement[element];
            RemoveElementAt(position);
        }

        public void MoveElementFromTo(Point fromPosition, Point toPosition)
        {
            AssertPositionIsOccupied(fromPosition);
            // Moving an element onto its own cell throws here, since that cell is occupied.
            AssertPositionIsNotOccupied(toPosition);

            var element = GetElementAt(fromPosition);
            // Removing the old entry before adding the new one lets the element move without
            // breaking the one-entry-per-cell rule of the position map.
            ElementsByPosition.Remove(fromPosition);
            ElementsByPosition.Add(toPosition, element);
            PositionsByElement[element] = toPosition;

            WriteEvent(new PrizeWalk59MovedElement
            {
                Id = element.Id,
                ElementType = element.PrizeWalk59ElementType,
                FromPosition = fromPosition,
                ToPosition = toPosition
            });
        }
        
        private void AssertElementExists(PrizeWalk59Element element)
        {
            if (!PositionsByElement.Keys.Contains(element))
                throw new Exception("Element " + element + "does not exist in grid");
        }

        private void AssertElementDoesNotExist(PrizeWalk59Element element)
        {
            // Searches the position map's values, which match the element map's keys while both
            // stay in step.
            if (ElementsByPosition.Values.Contains(element))
                throw new Exception("Element " + element + "has already been added to grid.");
        }

        private void AssertPositionIsOccupied(Point position)
        {
            if (!ElementsByPosition.Keys.Contains(position))
                throw new Exception("No element exists at position " + position + ".");
        }

        private void AssertPositionIsNotOccupied(Point position)
        {
            if (ElementsByPosition.Keys.Contains(position))
                throw new Exception("An element already exists at position " + position + ".");
        }
    }
}
