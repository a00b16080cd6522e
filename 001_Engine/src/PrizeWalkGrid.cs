/*
 * Describes two grid contracts: a basic grid mapping positions to elements and back, with removal,
 * and an advanced grid adding size, initial tokens, pawn placement and movement, and Collapse.
 */
using System.Collections.Generic;

namespace Engine
{
	namespace Machine.M59.PrizeWalk
	{
		public interface IPrizeWalk59Grid
		{
			IEnumerable<PrizeWalk59Element> AllElements { get; }

			PrizeWalk59Element GetElementAt(Point position);
			Point GetPositionOf(PrizeWalk59Element element);
			void RemoveElement(PrizeWalk59Element element);
		}

		/// <summary>
		/// Because it extends IPrizeWalk59Grid, any advanced grid can be passed wherever the basic
		/// grid is expected.
		/// </summary>
		public interface IPrizeWalk59AdvancedGrid : IPrizeWalk59Grid
		{
			int Width { get; }
			int PlayHeight { get; }

			void PopulateInitialTokens();
			void RemoveTokenAt(Point position);
			void PlacePawnAt(Point position);
			void MovePawnTo(Point position);
			void Collapse();
		}
	}
}
