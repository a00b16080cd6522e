/*
 * Builds a find-the-pair reveal: a weighted draw picks the one winning result, and the other
 * configured results become decoy fillers, each added twice to the candidate pool. A random number
 * of fillers is drawn once each; whatever is left goes to NonWinnings in random order. The
 * returned queue holds the fillers and one copy of the winner in shuffled order, then a second
 * winner copy last. Every entry's Count is the unscaled win times betAmount.
 */
using System.Collections.Generic;
using GDK;
using System;

namespace Engine
{
	public class FindPairBonusMachine : BonusMachine
	{
		FindPairConfig config;

		public FindPairBonusMachine (FindPairConfig pickConfig) : base (pickConfig)
		{
			config = pickConfig;
		}

		public FindPairConfig Config
		{
			get { return config; }
		}

		public Queue<GraphicAndResource> 
		BuildWinnings (double betAmount, out Queue<GraphicAndResource> NonWinnings, LCG prng = null)
		{
			// For MinimumPicks 3, six possible results and a draw of 0.5, pickCount is 3 +
			// floor(0.5 * 3) = 4.
			int pickCount = config.MinimumPicks +
						(int)Math.Floor (NextDouble (prng) *
							(config.PossibleResults.Count - config.MinimumPicks));

			var result = new Queue<GraphicAndResource> ();

			NonWinnings = new Queue<GraphicAndResource> ();

			var possibilities = new List<Engine.FindPairResult> ();
			foreach (var r in config.PossibleResults)
			{
				possibilities.Add(r);
			}

			float totalWeight = 0.0f;
			foreach (var w in possibilities)
				totalWeight += w.Weight;

			// With weights 2, 3, 5 (total 10) and a draw of 4.0: 4 < 2 fails and leaves 2, then 2
			// < 3 picks index 1; if no weight matches, index 0 is kept.
			float playerWonRand = (float)NextDouble (prng) * totalWeight;
			int playerWonIndex = 0;
			for (int i = 0; i < possibilities.Count; i++)
			{
				if (playerWonRand < possibilities [i].Weight)
				{
					playerWonIndex = i;
					break;
				}
				playerWonRand -= possibilities [i].Weight;
			}
			var playerWonConfig = possibilities [playerWonIndex];

			var randomPickables = new List<Engine.FindPairResult> ();
			// Each result other than the winner goes in twice, and the winner not at all.
			foreach (var itemInPossibilities in possibilities)
			{
				if (itemInPossibilities != playerWonConfig)
				{
					randomPickables.Add(itemInPossibilities);
					randomPickables.Add(itemInPossibilities);
				}
			}

			// Two picks are kept for the winner, one shuffled in and one appended at the end, so
			// the returned queue holds pickCount entries.
			var currentPickCount = pickCount - 2;


			var puzzlePieces = new List<Engine.FindPairResult>();
			for (int i = 0; i < currentPickCount; i++) {
				var fill = randomPickables[rnd.Next(randomPickables.Count)];

				puzzlePieces.Add(fill);

				NonWinnings.Enqueue(new GraphicAndResource()
					{
						Graphic = fill.Graphic,
						Name = fill.UnscaledWin.Name,
						Count = fill.UnscaledWin.Count * betAmount
					});

				// Both copies of the drawn filler are removed, so it appears only once among the
				// fillers.
				randomPickables.RemoveAll (r => r == fill);
			}

			while (randomPickables.Count > 0)
			{
				int idx = rnd.Next(randomPickables.Count);
				var removedResult = randomPickables[idx];
				NonWinnings.Enqueue(new GraphicAndResource()
					{
						Graphic = removedResult.Graphic,
						Name = removedResult.UnscaledWin.Name,
						Count = removedResult.UnscaledWin.Count * betAmount
					});
				randomPickables.RemoveAt(idx);
			}
				



			//Growing the puzzle
			puzzlePieces.Add(playerWonConfig);
			// Empties puzzlePieces in random order, so the first winner copy lands at a random
			// position.
			while (puzzlePieces.Count > 0)
			{
				int idx = rnd.Next(puzzlePieces.Count);
				var newWin = puzzlePieces[idx];
				result.Enqueue(new GraphicAndResource()
					{
						Graphic = newWin.Graphic,
						Name = newWin.UnscaledWin.Name,
						Count = newWin.UnscaledWin.Count * betAmount
					});
				puzzlePieces.RemoveAt(idx);
			}

			//One final winning, to make sure the player gets shown the winning piece
			result.Enqueue(new GraphicAndResource () {
				Graphic = playerWonConfig.Graphic,
				Name = playerWonConfig.UnscaledWin.Name,
				Count = playerWonConfig.UnscaledWin.Count * betAmount
			});

			return result;
		}
	}
}
