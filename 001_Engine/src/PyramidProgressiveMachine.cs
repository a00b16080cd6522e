/*
 * Plays a pyramid pick bonus row by row: each row is a weighted draw without replacement from its
 * own result list until a MoveUp advances to the next row or an EndBonus or jackpot pick ends
 * play. User flags and per-jackpot session counts can switch on a bumper mode, where only the
 * guaranteed jackpot may end play. Picks go to Winnings in order, and every unpicked item in the
 * rows reached or left unplayed goes to NonWinnings, shuffled by row. Scaled winnings are rounded
 * with Round, while NonWinnings counts are not.
 */
using System.Collections.Generic;
using GDK;
using System;

namespace Engine
{
	public class PyramidProgressiveMachine : BonusMachine
	{
		PyramidProgressiveConfig config;
		public PyramidProgressiveMachine (PyramidProgressiveConfig pickConfig) : base (pickConfig)
		{
			config = pickConfig;
		}

		public PyramidProgressiveConfig Config
		{
			get { return config; }
		}

		public Queue<Resource> 
		BuildWinnings (User user, double betAmount, out Queue<Resource> NonWinnings, LCG prng = null)
		{
			var Winnings = new Queue<Resource> ();
			NonWinnings = new Queue<Resource> ();
			
			bool jackpotBumper = false;
			
			double moveUpCredits = 0;
			double pickedCredits = 0;
			
			// On the user's first play, EndBonus is refused until at least 5 unscaled credits have
			// been picked, as long as bumper mode is off.
			if(!user.HasFlag("firstJackpotPlayed")) {
				user.SetFlag("firstJackpotPlayed");
				moveUpCredits = 5;
			}
			
			bool firstJackpot = !user.HasFlag("firstJackpotClaimed");
			
			string ensuredBonusName = string.Empty;
			
			// Only the first matching branch applies, so a first-jackpot user with 3 MiniJackpot
			// sessions is forced to MiniJackpot before the Grand, Major and Mini thresholds are
			// checked.
			if(firstJackpot && user.GetJackpotSessions(config.Name, "MiniJackpot") >= 3) {
				jackpotBumper = true;
				ensuredBonusName = "MiniJackpot";
			}
			else if(user.GetJackpotSessions(config.Name, "GrandJackpot") >= config.GrandJackpotBumper) {
				jackpotBumper = true;
				ensuredBonusName = "GrandJackpot";
			}
			else if(user.GetJackpotSessions(config.Name, "MajorJackpot") >= config.MajorJackpotBumper) {
				jackpotBumper = true;
				ensuredBonusName = "MajorJackpot";
			}
			else if(user.GetJackpotSessions(config.Name, "MiniJackpot") >= config.MiniJackpotBumper) {
				jackpotBumper = true;
				ensuredBonusName = "MiniJackpot";
			}
			
			int index = 0;
			bool inPlay = true;
			while (index < config.PossibleResults.Count)
			{
				int pickCount = 0;
				var possibilities = new List<Engine.PyramidProgressiveResult> ();
				foreach (var originalPossible in config.PossibleResults[index])
				{
					possibilities.Add(originalPossible);
				}
				
				// A row that lacks the guaranteed jackpot still allows MoveUp, so play can climb
				// to a row that holds it.
				bool ensuredBonusHit = jackpotBumper && possibilities.Exists (item => item.UnscaledWin.Name == ensuredBonusName);
				
				// Redraws rely on continue jumping to the while condition, which stays true until
				// a terminal pick sets inPlay to false.
				do {
					float totalWeight = 0.0f;
					foreach (var possibility in possibilities)
						totalWeight += possibility.Weight;
					
					float winRand = (float)NextDouble (prng) * totalWeight;
					
					int chosen = 0;
					for (int i = 0; i < possibilities.Count; i++) {
						if (winRand < possibilities [i].Weight) {
							chosen = i;
							break;
						}
						winRand -= possibilities [i].Weight;
					}
					var result = possibilities [chosen];
					
					// In bumper mode EndBonus and every other jackpot are redrawn, and so is
					// MoveUp once the target sits in this row, so only the target can end play
					// there.
					if(jackpotBumper) {
						if(result.UnscaledWin.Name == "EndBonus" || 
							(ensuredBonusHit && result.UnscaledWin.Name == "MoveUp") || 
							(result.UnscaledWin.Name.Contains("Jackpot") && result.UnscaledWin.Name != ensuredBonusName)) 
						{
							continue;
						}
					}
					else {
						if (result.UnscaledWin.Name == "EndBonus" || result.UnscaledWin.Name == "MoveUp") {
							// With MinimumPicks 4, row 0 needs 4 earlier non-terminal picks and
							// row 2 needs 2 before MoveUp or EndBonus is accepted.
							if(pickCount < Config.MinimumPicks - index)
								continue;
							if(pickedCredits < moveUpCredits && result.UnscaledWin.Name == "EndBonus")
								continue;
						}
						else {
							pickCount++;
						}
					}
					
					Winnings.Enqueue (new Resource () { 
						Name = result.UnscaledWin.Name, 
						Count = result.ScaleResult ? Round(result.UnscaledWin.Count * betAmount) : result.UnscaledWin.Count
					});
					possibilities.Remove (result);
					
					// Sums the unscaled credit count, so the first-play threshold does not depend
					// on betAmount.
					if (result.UnscaledWin.Name == "Credits") {
						pickedCredits += result.UnscaledWin.Count;
					}
					
					if (result.UnscaledWin.Name == "MoveUp") {
						ShuffleRemainingRow(possibilities, NonWinnings, betAmount);
						//Move On to the next row.
						index++;
						break;
					}
					
					// Both terminal cases advance index past the current row, whose leftovers
					// ShuffleRemainingRow has already emitted, so the loop below covers only rows
					// never reached.
					if (result.UnscaledWin.Name == "EndBonus" || result.UnscaledWin.Name.Contains("Jackpot")) {
						if(firstJackpot && result.UnscaledWin.Name.Contains("Jackpot")) {
							user.SetFlag("firstJackpotClaimed");
						}
						ShuffleRemainingRow(possibilities, NonWinnings, betAmount);
						index++;
						inPlay = false;
						break;
					}
				}
				while (inPlay);
			
				if(!inPlay)
				{
					break;
				}
			}
			
			
			// Rows never reached are shuffled in full into NonWinnings after the rows already
			// emptied.
			for(; index < config.PossibleResults.Count; index++)
			{
				var possibilities = new List<Engine.PyramidProgressiveResult> ();
				foreach (var originalPossible in config.PossibleResults[index])
				{
					possibilities.Add(originalPossible);
				}
				Extensions.Shuffle(possibilities, rnd);
				foreach (var re in possibilities)
				{
					NonWinnings.Enqueue (new Resource () { 
						Name = re.UnscaledWin.Name, 
						Count = re.ScaleResult ? re.UnscaledWin.Count * betAmount : re.UnscaledWin.Count
					});
				}
			}
			
			return Winnings;
		}
		
		/// <summary>
		/// Truncates to whole millions from 1,000,000 up and to whole thousands from 1,000 up:
		/// 1,234,567 gives 1,000,000, 2,345 gives 2,000 and 999.7 gives 999.
		/// </summary>
		double Round(double value) {
			int multiple = 1;
			if(value >= 1000000) {
				multiple = 1000000;
			}
			else if(value >= 1000) {
				multiple = 1000;
			}
			return ((long)(value / multiple)) * multiple;
		}
		
		/// <summary>
		/// Shuffles the unpicked items of the current row in place and enqueues each one, scaled
		/// but not rounded, to NonWinnings.
		/// </summary>
		void ShuffleRemainingRow(List<PyramidProgressiveResult> Pool, Queue<Resource> NonWinnings, double betAmount) {
			Extensions.Shuffle(Pool, rnd);
			foreach (var re in Pool)
			{
				NonWinnings.Enqueue (new Resource () { 
					Name = re.UnscaledWin.Name, 
					Count = re.ScaleResult ? re.UnscaledWin.Count * betAmount : re.UnscaledWin.Count
				});
			}
		}
	}
}
