/*
 * Before each spin, picks a symbol and a square size from weighted config tables and overwrites a
 * randomly placed square block of the visible grid with that symbol. Each overwritten symbol is
 * recorded along with its position. After the spin, it adds the display mechanics to the result,
 * puts the original symbols back into the result's grid, removes anticipation entries at those
 * positions, and clears the record. The overwrite list and the mega-symbol mechanic are carried
 * from PreSpinUpdate to PostSpinUpdate in instance state, so the calls must come in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Config;

namespace Engine
{
	public class MegaSymbolFeature : ISlotFeature
	{
		public MegaSymbolFeature(SlotConfig config)
		{
            Config = config;
            ToSwap = new List<SwappedSymbols>();
		}

		/// <summary>
		/// One overwritten cell: its position and the symbol that was there before.
		/// </summary>
		private class SwappedSymbols
		{
			public Symbol Symbol { get; set; }
			public Point Point { get; set; }
		}

		private Random Rand = new Random();

		private SlotConfig Config { get; set; }
		private List<SwappedSymbols> ToSwap { get; set; }

		private MegaSymbolDisplayMechanic MSDisplayMechanic { get; set; }

		/// <summary>
		/// Set on each PreSpinUpdate; it carries only the chosen symbol.
		/// </summary>
		public SuperStackDisplayMechanic SSDisplayMechanic { get; private set; }

		public void PostResourceGrantedUpdate(SpinResult spin, User user)
		{}

		public void PreSpinUpdate(MachineSymbols machineSymbols, User user)
		{
            Symbol symbol = null;

			var symbolCumulativeDistribution = new WeightedTable<MegaSymbolData>(o => o.Weight, Config.MegaSymbolConfig.SymbolData);
			// A random value in [0, Sum) picks an entry in proportion to its weight.
			var symbolData = symbolCumulativeDistribution.Select(Rand.Next(symbolCumulativeDistribution.Sum));;
			// The name match ignores case; if no symbol matches, the spin is aborted with an
			// exception.
			symbol = Config.Symbols.FirstOrDefault(s => s.Name.ToLower() == symbolData.Name.ToLower());

			if (symbol == null)
			{
                throw new Exception("MegaSymbolFeature.cs:PreSpinUpdate() : No feature symbol found");
			}

			var sizeCumulativeDistribution = new WeightedTable<MegaSymbolSizeData>(o => o.Weight, Config.MegaSymbolConfig.SizeData);
			var sizeData = sizeCumulativeDistribution.Select(Rand.Next(sizeCumulativeDistribution.Sum));

			SSDisplayMechanic = new SuperStackDisplayMechanic();
			SSDisplayMechanic.Symbol = symbol;

			MSDisplayMechanic = new MegaSymbolDisplayMechanic();
			MSDisplayMechanic.Symbol = symbol;
            MSDisplayMechanic.UseSingleVFX = false;

			WildBurstShape shape = new WildBurstShape();
	        shape.Width = sizeData.Size;
            shape.Height = shape.Width;
	        // Square and fully filled, so every cell of the block takes the symbol.
	        shape.Grid = new bool[shape.Width, shape.Height];
	        for (uint y = 0; y < shape.Height; y++)
	        {
		        for (uint x = 0; x < shape.Width; x++)
		        {
			        shape.Grid[y, x] = true;
		        }
	        }

            MSDisplayMechanic.Shape = shape;

	        // The outer collection holds one entry per reel and each reel holds its rows; the
	        // height is taken from the first reel.
	        int totalWidth = machineSymbols.Count();
            if (0 > totalWidth - shape.Width)
	        {
                throw new Exception("MegaSymbolFeature.cs:PreSpinUpdate() : Symbol width is larger than reel count");
	        }

		    int totalHeight = machineSymbols[0].Count;
            if (0 > totalHeight - shape.Height)
	        {
                throw new Exception("MegaSymbolFeature.cs:PreSpinUpdate() : Symbol height is larger than reel height");
	        }

            // Picks a column so the square fits: with 5 reels and size 3, Rand.Next(3) yields 0 to
            // 2, so the block's last column is at most 4.
            int x1 = (totalWidth == shape.Width ? 0 : Rand.Next(totalWidth - shape.Width + 1));
		    int y1 = (totalHeight == shape.Height ? 0 : Rand.Next(totalHeight - shape.Height + 1));

		    Point topLeft = new Point(x1, y1);

            for (int y2 = 0; y2 < shape.Height; y2++)
            {
                for (int x2 = 0; x2 < shape.Width; x2++)
                {
                    Point target = new Point(topLeft.X + x2, topLeft.Y + y2);

	                // The bounds check also skips cells on reels that are shorter than the first
	                // reel.
	                if (shape.Grid[x2, y2] && target.X < machineSymbols.Count && target.Y < machineSymbols[target.X].Count)
			        {
			            Symbol replacing = machineSymbols[target.X][target.Y];
			            machineSymbols[target.X][target.Y] = symbol;

			            ToSwap.Add(new SwappedSymbols { Point = target, Symbol = replacing });
			        }
                }
            }

		    // Only the top-left corner is sent; the shape gives the extent of the block.
		    MSDisplayMechanic.Points.Add(topLeft);
		}

 		public void PostSpinUpdate(SpinResult spin, User user)
		{
            if (MSDisplayMechanic != null)
            {
                spin.DisplayMechanics.Add(MSDisplayMechanic);

                foreach (SwappedSymbols swappedSymbol in ToSwap)
                {
                    // Restores the original symbol in the returned grid.
                    spin.MachineSymbols[swappedSymbol.Point.X][swappedSymbol.Point.Y] = swappedSymbol.Symbol;

					if (spin.AnticipationResults != null && spin.AnticipationResults.Symbols != null)
					{
						// Drops anticipation at the cells that were overwritten.
						spin.AnticipationResults.Symbols.RemoveAll(p => p.x == swappedSymbol.Point.X && p.y == swappedSymbol.Point.Y);
					}
                }
            }

            if (SSDisplayMechanic != null)
            {
                spin.DisplayMechanics.Add(SSDisplayMechanic);
            }

	        // Cleared so that the next spin records only its own swaps.
	        ToSwap.Clear();
		}
	}
}
