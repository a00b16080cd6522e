/*
 * Token that, when resolved, burns every cell along a chain of alternating row and column sweeps
 * and resolves the other tokens it hits. The first sweep covers this token's row; each fire token
 * found joins the next wave, which sweeps columns, then rows, and so on. End and fire tokens in
 * range, this one included, are only deactivated, so a chained fire token spreads through the
 * search and not through its own Resolve.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine.Machine.M59.PrizeWalk
{
    public class PrizeWalk59FireToken : PrizeWalk59Token
    {
        private readonly IPrizeWalk59TokenResolver Resolver;
        private readonly IPrizeWalk59AdvancedGrid Grid;

        public PrizeWalk59FireToken(IPrizeWalk59EventWriter eventWriter, int id, IPrizeWalk59TokenResolver resolver, IPrizeWalk59AdvancedGrid grid) : base(eventWriter, id, PrizeWalk59ElementType.Fire)
        {
            Resolver = resolver;
            Grid = grid;
        }

        public override void Resolve()
        {
            IsResolved = true;
            // All positions are found before any token resolves, so effects from resolving cannot
            // change the set during the loop.
            var affectedPositions = FindAllAffectedPositions();
            BeginEventGroup(
                new PrizeWalk59ResolvedFireToken
                {
                    Id = Id,
                    AffectedPositions = FindAllAffectedPositions()
                });

            foreach (var position in affectedPositions)
            {
                // Empty cells and pawns give null here and are skipped.
                var entity = Grid.GetElementAt(position) as PrizeWalk59Token;
                if (entity != null)
                {
                    if (CanResolve(entity))
                    {
                        entity.Resolve();
                    }
                    else
                    {
                        entity.Deactivate();
                    }
                }
            }

            EndEventGroup();
        }

        private static bool CanResolve(PrizeWalk59Token token)
        {
            return token != null && !(token is PrizeWalk59EndToken) && !(token is PrizeWalk59FireToken);
        }

        private List<Point> FindAllAffectedPositions()
        {
            var allAffectedPositions = new List<Point>();

            var origin = Grid.GetPositionOf(this);
            allAffectedPositions.Add(origin);

            var burningTokenQueue = new Queue<PrizeWalk59FireToken>();
            burningTokenQueue.Enqueue(this);

            var iteration = 0;

            while (burningTokenQueue.Any())
            {
                var chainedPositions = new List<Point>();
                while (burningTokenQueue.Any())
                {
                    var burningToken = burningTokenQueue.Dequeue();
                    var affectedPositions = PositionsDirectlyAffectedByFireToken(burningToken, iteration);
                    chainedPositions.AddRange(affectedPositions);
                }
                foreach (var eventualPosition in chainedPositions)
                {
                    // Skipping known positions enqueues each fire token at most once, which ends
                    // the loop; the origin is added first, so this token never re-enters.
                    if (allAffectedPositions.Contains(eventualPosition)) continue;

                    allAffectedPositions.Add(eventualPosition);

                    var element = Grid.GetElementAt(eventualPosition);
                    if (element is PrizeWalk59FireToken)
                    {
                        burningTokenQueue.Enqueue((PrizeWalk59FireToken)element);
                    }
                }
                iteration++;
            }

            // Puts higher rows first and goes left to right within a row; e.g. (3, 4) scores 603
            // and comes before (0, 2), which scores 800.
            return allAffectedPositions.Distinct().OrderBy(p => (10 - p.Y) * 100 + p.X).ToList();
        }

        private IEnumerable<Point> PositionsDirectlyAffectedByFireToken(PrizeWalk59FireToken fireToken, int iteration)
        {
            var position = Grid.GetPositionOf(fireToken);

            // Even waves cover the whole row from x 0 to Width - 1; odd waves cover the column
            // from y 0 to PlayHeight - 1, which leaves out the extra top row.
            switch (iteration % 2)
            {
                case 0:
                    return Enumerable.Range(0, Grid.Width)
                        .Select(x => new Point(x, position.Y));

                case 1:
                    return Enumerable.Range(0, Grid.PlayHeight)
                        .Select(y => new Point(position.X, y));
            }

            throw new Exception();
        }
    }
}
