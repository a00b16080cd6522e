/*
 * Runs a staged race between contenders across spins, with race state kept in the instance and not
 * in User. On each spin every contender moves a random amount, the chosen contender gets a boost
 * after a big credit win, leaders are pulled back to a maximum gap, and moves are rolled again
 * while the gap pattern matches the previous spin's. The leader is then marked and progress is
 * computed. Small and medium rewards are shown or paid at progress intervals when the chosen
 * contender leads. The race ends when the chosen contender places in the top three or the leader
 * crosses the line. The next PreSpinUpdate sees GoalReached and loads the next stage, wrapping
 * back to the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Config;

namespace Engine
{
	public class RacingFeature : ISlotFeature
	{
		private const int NumOfWinners = 3;
		/// <summary>
		/// Created by the first constructor call and shared by all instances; it seeds each
		/// instance's own generator.
		/// </summary>
		private static Random RandSeed { get; set;}

		public RacingFeature (SlotConfig config)
		{
			this.SlotConfig = config;
			RandSeed = RandSeed ?? new Random();
			Rand = new Random(RandSeed.Next());
			InitRace();
		}

		public List<RacingContender> RacingContenders { get; private set;}
		public int CurrentStage { get; private set;}
		public bool GoalReached { get; private set;}
		/// <summary>
		/// Assigned from the leader's distance divided by the finish-line distance.
		/// </summary>
		public float Progress { get; private set;}
		public float SmallRewardProgress { get; private set;}
		public float MediumRewardProgress { get; private set;}
		public float MaxSpinDistanceToReachReward { get; private set;}
		public RacingContender ChosenContender { get; private set;}
		public RacingConfig CurrentRacingConfig { get; private set;}

		private SlotConfig SlotConfig { get; set;}
		private List<int> PreviousDistanceAdvantage { get; set;}
		private int UserChosenContenderIndex { get; set;}

		private Random Rand {get; set;}
		
		public void PostResourceGrantedUpdate(SpinResult spin, User user)
		{
		}

		/// <summary>
		/// A negative index, the default, keeps the current stage. Reward thresholds go back to
		/// their first interval, and new contenders start at distance 0.
		/// </summary>
		public void InitRace(int stageIndex = -1)
		{
			Progress = 0;
			GoalReached = false;
			PreviousDistanceAdvantage = new List<int>();
			
			if(stageIndex >= 0)
			{
				CurrentStage = stageIndex;
			}
			
			CurrentRacingConfig = this.SlotConfig.RacingConfigs[CurrentStage];
			SmallRewardProgress = CurrentRacingConfig.SmallRewardFrequency;
			MediumRewardProgress = CurrentRacingConfig.MediumRewardFrequency;

			CreateContenders();
		}

		private void CreateContenders()
		{
			RacingContenders = new List<RacingContender>();

			for(int i = 0; i < CurrentRacingConfig.Contenders; i++)
			{
				RacingContender contender = new RacingContender();
				RacingContenders.Add(contender);
				// One previous gap per contender, kept parallel to the contender list.
				PreviousDistanceAdvantage.Add(0);
			}

			// Picked again by the stored index, so the player's choice carries over into later
			// races; the index must be less than the contender count.
			ChosenContender = RacingContenders[UserChosenContenderIndex];
		}

		public void PreSpinUpdate(MachineSymbols visibleSymbols, User user)
		{
			CheckIfNeedToResetGameOrLoadNextLevel();			
		}

		public void PostSpinUpdate(SpinResult result, User user)
		{
			CalculateContenderMoves(result);
			UpdateWinningContenderAndProgress();

			CheckAndRewardLeadingPlayer(result, user);
			int playerEndPlacement =  GetPlayerEndGoalPlacement();

			if(playerEndPlacement >= 0)
			{
				RewardPlayerWithGoalPrize(result, playerEndPlacement, user);
			}
			else if(GetLeadingContender().CurrentDistance >= CurrentRacingConfig.FinishLineDistance)
			{
				// The leader finished with the chosen contender outside the top three: the race
				// ends unplaced and unpaid.
				ChosenContender.Placement = NumOfWinners;
				GoalReached = true;
			}
		}

		public RacingContender GetLeadingContender()
		{	
			// On a tie, the first contender in list order is returned.
			int leadingDistance = RacingContenders.Max(contender => contender.CurrentDistance);
			return RacingContenders.FirstOrDefault(contender => contender.CurrentDistance == leadingDistance);
		}

		private void CalculateContenderMoves(SpinResult result)
		{
			IncreaseContenderMovesBasedOnConfig();
			// The boost is added before the gap clamp, so a chosen contender boosted too far ahead
			// is pulled back to the gap limit.
			IncreaseContenderMovesBasedOnBigWinBoost(result);

			/// This needs to always be the last call in this method
			if(!AdjustContenderMaxSeparationDistance() && CurrentRacingConfig.MoveMax - CurrentRacingConfig.MoveMin > 1)
			{
				// Each retry adds a full set of moves again; it stops only once the distance gaps
				// differ from the previous spin's gaps. A move range of one value moves every
				// contender alike, so the gaps could never change and there is no retry.
				CalculateContenderMoves(result);
			}
		}

		private void CheckIfNeedToResetGameOrLoadNextLevel()
		{
			if(GoalReached)
			{
				CurrentStage++;
				// Wraps around after the last stage, so the stages repeat.
				if (CurrentStage == this.SlotConfig.RacingConfigs.Count)
				{
					CurrentStage = 0;
				}
				InitRace(CurrentStage);
			}	
		}

		private void IncreaseContenderMovesBasedOnConfig()
		{
			for(int i = 0; i < RacingContenders.Count; i++)
			{
				// The upper bound of Rand.Next is exclusive: MoveMin 2 and MoveMax 5 give moves of
				// 2, 3 or 4.
				RacingContenders[i].CurrentMoveAmount = Rand.Next(CurrentRacingConfig.MoveMin, CurrentRacingConfig.MoveMax);
				RacingContenders[i].CurrentDistance += RacingContenders[i].CurrentMoveAmount;
			}
		}

		private void IncreaseContenderMovesBasedOnBigWinBoost(SpinResult result)
		{
			double winningsAmount = 0;
			if(result.Winnings != null)
			{		
				foreach (var winning in result.Winnings)
				{
					if (winning.Payout.IsCredits)
					{
						winningsAmount += winning.Payout.Amount;
					}
				}

				// Only credit payouts count toward the big-win total; the boost is likewise drawn
				// with an exclusive upper bound.
				if(winningsAmount >= this.SlotConfig.BigWinThreshold)
				{
					ChosenContender.CurrentDistance += Rand.Next(CurrentRacingConfig.BigWinMinBoost, CurrentRacingConfig.BigWinMaxBoost);
				}
			}
		}

		private bool AdjustContenderMaxSeparationDistance()
		{
			int leadingDistance = RacingContenders.Max(contender => contender.CurrentDistance);
			int leastDistance = RacingContenders.Min(contender => contender.CurrentDistance);
			
			// Example: with a maximum gap of 10, a leader at 25 and last place at 12, the gap of
			// 13 sets every leader to 22 and records 3 as its move amount.
			if(Math.Abs(leadingDistance - leastDistance) > CurrentRacingConfig.MaxSeperationDistance)
			{
				var contendersLeading = RacingContenders.Where(contender => contender.CurrentDistance == leadingDistance);
				var lastPlaceContender = RacingContenders.FirstOrDefault(contender => contender.CurrentDistance == leastDistance);
				
				foreach (var contender in contendersLeading) 
				{
					contender.CurrentMoveAmount = Math.Abs(contender.CurrentDistance - (lastPlaceContender.CurrentDistance + CurrentRacingConfig.MaxSeperationDistance));
					contender.CurrentDistance = lastPlaceContender.CurrentDistance + CurrentRacingConfig.MaxSeperationDistance;
				}
			}

			// Reports whether the gap pattern changed, which CalculateContenderMoves uses to
			// decide whether to roll again.
			return UpdateContenderDistanceAdvantage(leadingDistance, leastDistance);
		}

		private void UpdateWinningContenderAndProgress()
		{
			//ensure we set the leading contenders logo to have gold coming out from behind them
			RacingContender leadingContender = GetLeadingContender();
			ResetContenderLeadingStatus();
			
			leadingContender.IsLeading = true;
			Progress = leadingContender.CurrentDistance / CurrentRacingConfig.FinishLineDistance;
		}

		private bool UpdateContenderDistanceAdvantage(int leadingDistance, int leastDistance)
		{
			int leadAdvantage = leadingDistance - leastDistance;
			
			if(IsDistanceAdvantageTheSameAsPrevious(leadAdvantage, leadingDistance))
			{
				return false;
			}
			else
			{
				for (int i = 0; i < RacingContenders.Count; i++) 
				{
					int relativeDistanceToLeader = leadingDistance - RacingContenders[i].CurrentDistance;
					// This reduces to the contender's distance minus last place's distance: with
					// the leader at 20, last place at 12 and this contender at 15, it is 8 - 5 =
					// 3.
					RacingContenders[i].DistanceAdvantage = leadAdvantage - relativeDistanceToLeader;
					PreviousDistanceAdvantage[i] = RacingContenders[i].DistanceAdvantage;
				}
			}
			return true;
		}

		private bool IsDistanceAdvantageTheSameAsPrevious(int leadAdvantage, int leadingDistance)
		{
			int advantageMatchCount = 0;

			for (int i = 0; i < RacingContenders.Count; i++) 
			{
				int relativeDistanceToLeader = leadingDistance - RacingContenders[i].CurrentDistance;
				int distanceAdvantage = leadAdvantage - relativeDistanceToLeader;

				if(PreviousDistanceAdvantage[i] == distanceAdvantage)
				{
					advantageMatchCount++;
				}
			}

			// True only if every contender's value equals its stored value. The stored values
			// start at 0, so a first spin that leaves everyone tied counts as unchanged.
			return advantageMatchCount == RacingContenders.Count;
		}

		private void ResetContenderLeadingStatus()
		{
			//since the reset happens before we choose a leader we need to do this
			foreach (var contender in RacingContenders) 
			{
				contender.IsLeading = false;
			}
		}

		private bool IsNextFewSpinsPossibleReward(float rewardProgress)
		{
			RacingContender leader = GetLeadingContender();
			// Projects the leader's position after the configured number of maximum moves. For
			// example, 40 + 3 * 5 = 55; with a finish line of 100 that exceeds a 0.5 threshold and
			// is short of the line, so the result is true.
			MaxSpinDistanceToReachReward = leader.CurrentDistance + (CurrentRacingConfig.LeastSpinsBeforeShowingRewardCollect * CurrentRacingConfig.MoveMax);
			return MaxSpinDistanceToReachReward/CurrentRacingConfig.FinishLineDistance > rewardProgress
					&& MaxSpinDistanceToReachReward < CurrentRacingConfig.FinishLineDistance;
		}

		private void CheckAndRewardLeadingPlayer (SpinResult result, User user)
		{
			int rewardMultiplier = 0;
			RacingDisplayMechanic mediumRewardDisplayMechanics = new RacingDisplayMechanic();
			RacingDisplayMechanic smallRewardDisplayMechanics = new RacingDisplayMechanic();
			double rewardAmount = 0;

			// The preview is shown whenever the projection passes the threshold, regardless of
			// which contender leads.
			if(IsNextFewSpinsPossibleReward(MediumRewardProgress))
			{
				mediumRewardDisplayMechanics.ShowPreMediumRewardAnimation = true;
				result.DisplayMechanics.Add(mediumRewardDisplayMechanics);
			}

			if(Progress >= MediumRewardProgress)
			{
				// The threshold moves up one interval even when the chosen contender is not
				// leading, so each interval is checked once. If progress jumps past two intervals
				// on one spin, the threshold still moves up only one step.
				MediumRewardProgress += CurrentRacingConfig.MediumRewardFrequency;

				if(ChosenContender.IsLeading)
				{
					rewardMultiplier += Rand.Next(CurrentRacingConfig.MediumRewardMin, CurrentRacingConfig.MediumlRewardMax);
					rewardAmount = rewardMultiplier * user.BetAmount;

					mediumRewardDisplayMechanics.ShowMediumRewardAnimation = true; 
					mediumRewardDisplayMechanics.RewardAmount = rewardAmount;
				}
				else
				{
					mediumRewardDisplayMechanics.ShowMediumRewardAnimationLoss = true;
				}

				result.DisplayMechanics.Add(mediumRewardDisplayMechanics);
			}		

			bool overlaps = false;

			// Set only when a medium reward was paid on this spin and overlap is not allowed. It
			// suppresses the small preview and payout, but the small threshold still advances.
			if(rewardMultiplier > 0 && !CurrentRacingConfig.AllowRewardOverlap)
			{
				overlaps = true;
			}

			if(IsNextFewSpinsPossibleReward(SmallRewardProgress) && !overlaps)
			{
				smallRewardDisplayMechanics.ShowPreSmallRewardAnimation = true;
				result.DisplayMechanics.Add(smallRewardDisplayMechanics);
			}

			if(Progress >= SmallRewardProgress)
			{
				SmallRewardProgress += CurrentRacingConfig.SmallRewardFrequency;

				if(!overlaps)
				{
					if(ChosenContender.IsLeading)
					{
						// Adds to any medium multiplier, so the amount is the combined multiplier
						// times the bet and a single payout covers both rewards.
						rewardMultiplier += Rand.Next(CurrentRacingConfig.SmallRewardMin, CurrentRacingConfig.SmallRewardMax);
						rewardAmount = rewardMultiplier * user.BetAmount;

						smallRewardDisplayMechanics.ShowSmallRewardAnimation = true;
						smallRewardDisplayMechanics.RewardAmount = rewardAmount;
					}
					else
					{
						smallRewardDisplayMechanics.ShowSmallRewardAnimationLoss = true;
					}

					result.DisplayMechanics.Add(smallRewardDisplayMechanics);
				}
			}

			// Paid only for a positive multiplier on credit-bet machines; the animations are added
			// either way.
			if(rewardMultiplier > 0 && this.SlotConfig.BetResource == "Credits")
			{	
				RewardUser(result, rewardAmount, rewardMultiplier, user);
			}
		}

		private int GetPlayerEndGoalPlacement()
		{
			// The top three by distance; ordering is stable, so contenders tied on distance keep
			// their list order.
			List<RacingContender> orderedContenders = RacingContenders.OrderByDescending(contender => contender.CurrentDistance).Take(NumOfWinners).ToList();

			bool foundWinners = false;
			
			for(int i = 0; i < orderedContenders.Count; i++)
			{
				RacingContender contender = orderedContenders[i];
				// Latches once any top-three contender reaches the line. If first place has
				// finished and the chosen contender is third but short of the line, it still
				// returns placement 2.
				foundWinners |= contender.CurrentDistance >= CurrentRacingConfig.FinishLineDistance;

				if(foundWinners && contender == ChosenContender)
				{
					return i;
				}
			}

			// Didn't find winners yet, need to wait
			return -1;
		}

		private void RewardPlayerWithGoalPrize (SpinResult result, int playerPlacement, User user)
		{
			int rewardMultiplier = 0;

			int rewardMin = 0;
			int rewardMax = 0;

			// Example: FirstPlace 10 with variance 2 draws from Rand.Next(8, 12), giving 8 to 11
			// times the bet.
			switch (playerPlacement)
			{
				case 0:
					rewardMin = CurrentRacingConfig.FirstPlace - CurrentRacingConfig.PlacementVariance;
					rewardMax = CurrentRacingConfig.FirstPlace + CurrentRacingConfig.PlacementVariance;
				break;
				case 1:
					rewardMin = CurrentRacingConfig.SecondPlace - CurrentRacingConfig.PlacementVariance;
					rewardMax = CurrentRacingConfig.SecondPlace + CurrentRacingConfig.PlacementVariance;
				break;
				case 2:
					rewardMin = CurrentRacingConfig.ThirdPlace - CurrentRacingConfig.PlacementVariance;
					rewardMax = CurrentRacingConfig.ThirdPlace + CurrentRacingConfig.PlacementVariance;
				break;
			}

			rewardMultiplier = Rand.Next(rewardMin, rewardMax);
			// The race ends, and the next stage loads on the next spin, once the chosen contender
			// places; the prize is paid only when it is positive and the bet resource is credits.
			GoalReached = true;
			ChosenContender.Placement = playerPlacement;
			
			if(rewardMultiplier > 0 && this.SlotConfig.BetResource == "Credits")
			{
				double rewardAmount = rewardMultiplier * user.BetAmount;
				ChosenContender.PlacementRewardAmount = rewardAmount;

				RewardUser(result, rewardAmount, rewardMultiplier, user);
			}
		}

		private void RewardUser(SpinResult result, double amount, int rewardMultiplier, User user)
		{
			// The amount is already scaled by the bet, so it is paid as a fixed payout.
			result.Winnings.Add(new Winning { Payout = new Payout { RewardType = "Credits", Amount = amount, FixedPayout = true } });
		}

		/// <summary>
		/// Stores the index as well, so the choice survives InitRace rebuilding the contenders.
		/// </summary>
		public void ChooseContender(int index)
		{
			UserChosenContenderIndex = index;
			ChosenContender = RacingContenders[index];
		}
	}

	/// <summary>
	/// State for each contender, rebuilt at the start of every race.
	/// </summary>
	public class RacingContender
	{
		public RacingContender(){}
		public int CurrentDistance { get; set;}
		public bool IsLeading { get; set;}
		public int CurrentMoveAmount { get; set;}
		public int DistanceAdvantage { get; set;}
		public int Placement { get; set;}
		public double PlacementRewardAmount { get; set;}
	}
}
