using System.Collections.Generic;
using GDK;
using System.Linq;


namespace Engine
{
	public class PickRandomBonusMachine : BonusMachine
	{
		PickRandomConfig config;
		public PickRandomBonusMachine (PickRandomConfig pickConfig) : base (pickConfig)
		{
			config = pickConfig;
		}

		public PickRandomConfig Config
		{
			get { return config; }
		}

		public override bool CanSpin (double bet, User user)
		{
			// The bonus is playable only while the user holds at least one unit of the bet
			// resource.
			return user.GetResource (Config.BetResource).Count > 0;
		}

		public override Spin Spin (double bet, User user, SpinOptions options)
		{
			user.GetResource (Config.BetResource).Count--;
			
			return null;
		}

		public Queue<Resource> 
		BuildWinnings (double betAmount, out Queue<Resource> NonWinnings, LCG prng = null)
		{
			var Winnings = new Queue<Resource> ();
			NonWinnings = new Queue<Resource> ();
			
			// Copy possible results so that we may remove results from the loop as we build winnings.
			List<PickRandomResult> resultsLeft = new List<PickRandomResult> ();
			foreach (var possibleResult in config.PossibleResults) {
				resultsLeft.Add (possibleResult);
			}
			
			// Build queue of winnings 
			int endBonusCount = 0;
			int currentPickCount = 0;
			// Picking goes on until the configured number of EndBonus results has been drawn; if
			// none remain in the pool, this loop never exits.
			while (endBonusCount < Config.NumberFailPicksEndBonus) {
				
				// Calculate total weight for all remaining possible results
				float totalWeightRemaining = 0f;
				foreach (var possibleResult in resultsLeft) {
					totalWeightRemaining += possibleResult.Weight;
				}
				
				// Randomly choose remaining result with proper weighting
				float winRand = (float)NextDouble (prng) * totalWeightRemaining;
				
				int index = 0;
				for (int i = 0; i < resultsLeft.Count; i++) {
					// Cumulative weight walk; index 0 is the fallback when float rounding leaves
					// no match.
					if (winRand < resultsLeft [i].Weight) {
						index = i;
						break;
					}
					winRand -= resultsLeft [i].Weight;
				}
	
				var result = resultsLeft [index];
				
				// do not take the EndBonus result if the number of picks is not yet the minimum
				if (result.UnscaledWin.Name == "EndBonus") {
					// Only the EndBonus that would finish the bonus is redrawn before MinimumPicks
					// non-ending picks; earlier EndBonus picks are taken as they come.
					if (endBonusCount + 1 == config.NumberFailPicksEndBonus && currentPickCount < Config.MinimumPicks)
						continue;
				} else {
					currentPickCount++;
				}
				
				Winnings.Enqueue (new Resource () { 
					Name = result.UnscaledWin.Name, 
					Count = result.ScaleResult ? result.UnscaledWin.Count * betAmount : result.UnscaledWin.Count
				});
				// Each result can be won at most once; the pool, and with it the total weight,
				// shrinks on every accepted pick.
				resultsLeft.Remove (result);
				
				// Keep track of how many endBonus we've got in the winnings so far.
				if (result.UnscaledWin.Name == "EndBonus") {
					endBonusCount++;
				}
			}
			
			// Build queue of non winnings
			foreach (var result in resultsLeft) {
				NonWinnings.Enqueue (new Resource () { 
					Name = result.UnscaledWin.Name, 
					Count = result.ScaleResult ? result.UnscaledWin.Count * betAmount : result.UnscaledWin.Count
				});
			}
			
			return Winnings;
		}
	}
}
