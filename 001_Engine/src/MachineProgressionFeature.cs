/*
 * Tracks each user's progress through the configured stages of one machine and pays credit rewards
 * along the way. PreSpinUpdate creates the user's progression record the first time it is needed,
 * keyed by the config name, and counts the visible symbols that match the current stage's progress
 * symbol. PostSpinUpdate uses that count, or a flat per-spin amount when it is zero, to advance
 * the counter and pay any trophies whose threshold has been passed. When the counter reaches the
 * goal it pays a goal reward and then either advances to the next stage or rebuilds the record
 * from the first stage. The landed count is held in an instance field between the two calls, so
 * PreSpinUpdate must run before PostSpinUpdate on each spin.
 */
using System;
using System.Collections.Generic;
using Engine.Config;
namespace Engine
{
	public class MachineProgressionFeature : ISlotFeature
	{
		public MachineProgressionFeature (SlotConfig config)
		{
			this.Config = config;
		}

		private SlotConfig Config { get; set;}
		/// <summary>
		/// Holds the count from the most recent PreSpinUpdate only; PostSpinUpdate reads it.
		/// </summary>
		private int NumOfProgressSymbolsLanded { get; set;}
		
		public void PostResourceGrantedUpdate(SpinResult spin, User user)
		{
		}

		public void PreSpinUpdate(MachineSymbols visibleSymbols, User user)
		{
			//add this key to the user data only on the first spin.
			if(!user.MachineProgressions.ContainsKey(this.Config.Name))
			{
				InitOrResetMachineProgressionData(user, this.Config.MachineProgressionConfigs);
			}
			UpdateSymbolsLanded(visibleSymbols, user, this.Config.MachineProgressionConfigs);
		}

		public void PostSpinUpdate (SpinResult result, User user)
		{
			if(user.MachineProgressions.ContainsKey(this.Config.Name))
			{
				UpdateMachineProgress(result, user, this.Config.Name, this.Config.MachineProgressionConfigs);
			}
		}

		private void UpdateSymbolsLanded(MachineSymbols visibleSymbols, User user, List<MachineProgressionConfig> machineProgressionConfigs)
		{
			// Reset on each spin so counts never carry over from an earlier spin.
			NumOfProgressSymbolsLanded = 0;
			foreach (ReelSymbols symbols in visibleSymbols) 
			{
				foreach (var s in symbols) 
				{
					// Matches against the symbol of the user's current stage, so the target symbol
					// changes as stages advance; three such symbols on the grid give a count of 3.
					if(s.Name == machineProgressionConfigs[user.MachineProgressions[this.Config.Name].CurrentStage].SymbolName)
					{
						NumOfProgressSymbolsLanded += 1;
					}
				}
			}
		}

		/// <summary>
		/// Replaces any existing entry with a fresh record at stage 0. It reads index 0, so the
		/// config list must not be empty. Trophy flags are sized from the first stage's spawn list,
		/// and there is one stage-completed flag per configured stage.
		/// </summary>
		private void InitOrResetMachineProgressionData (User user, List<MachineProgressionConfig> machineProgressionConfigs)
		{
			user.MachineProgressions[this.Config.Name] = new MachineProgressionData() 
			{
				MachineName = this.Config.Name,
				Goal = machineProgressionConfigs[0].Goal,
				Progress = 0,
				ProgressCounter = 0,
				StageCompleted = new List<bool>(),
				TrophiesRewarded = new List<bool>(),
				CurrentTrophyRewardAmount = 0,
				GoalAmount = 0,
				CurrentStage = 0,
				BetAmountTotal = 0,
				BetCount = 0,};
			
			for(int i = 0; i < machineProgressionConfigs[0].TrophySpawnLocation.Count; i++)
			{
				user.MachineProgressions[this.Config.Name].TrophiesRewarded.Add(false);
			}
			
			for(int i = 0; i < machineProgressionConfigs.Count; i++)
			{
				user.MachineProgressions[this.Config.Name].StageCompleted.Add(false);
			}
		}

		private void UpdateMachineProgress (SpinResult result, User user, string machineKey, List<MachineProgressionConfig> machineProgressionConfigs)
		{
			var machineProgressData = user.MachineProgressions[machineKey];
			var machineProgressConfig = machineProgressionConfigs[machineProgressData.CurrentStage];
			
			// Example: with SpinProgress 1 and SymbolLandProgress 5, three landed symbols add 15
			// to the counter, and a spin with none adds 1.
			if(NumOfProgressSymbolsLanded == 0)
			{
				machineProgressData.ProgressCounter += machineProgressConfig.SpinProgress;
			}
			else
			{
				machineProgressData.ProgressCounter += machineProgressConfig.SymbolLandProgress * NumOfProgressSymbolsLanded;
			}
			// Progress is the counter relative to the stage goal, and this is the value the trophy
			// spawn locations are compared against.
			machineProgressData.Progress = machineProgressData.ProgressCounter / machineProgressData.Goal;
			
			machineProgressData.BetCount++;
			// The running total and the spin count give the average bet over the stage, which
			// scales both the trophy and the goal rewards.
			machineProgressData.BetAmountTotal += user.BetAmount;
			
			for (var i = 0; i < machineProgressData.TrophiesRewarded.Count; i++) 
			{
				// Each trophy pays at most once per stage. Spawn locations and multipliers are
				// indexed in parallel with the flags, so the current stage's lists must be at
				// least as long as the flag list.
				if(machineProgressData.TrophiesRewarded[i] == false && machineProgressData.Progress >= machineProgressConfig.TrophySpawnLocation[i])
				{
					// Evaluated left to right, so a multiplier of 2 with 300 bet over 3 spins
					// gives 2 * 300 / 3 = 200.
					machineProgressData.CurrentTrophyRewardAmount = machineProgressConfig.TrophyMultiplier[i] * machineProgressData.BetAmountTotal/machineProgressData.BetCount;
					RewardUser(result, machineProgressData.CurrentTrophyRewardAmount);
					machineProgressData.TrophiesRewarded[i] = true;
				}
			}
			
			// Compares the raw counter with the goal, not the Progress ratio.
			if(machineProgressData.ProgressCounter >= machineProgressData.Goal)
			{
				machineProgressData.GoalAmount = machineProgressConfig.GoalMultiplier * machineProgressData.BetAmountTotal/machineProgressData.BetCount;
				RewardUser(result, machineProgressData.GoalAmount);

				// Advances only when the current stage is not the last one. With 3 stages,
				// completing stage 2 rebuilds the record, which also clears every stage-completed
				// flag; a single-stage config always rebuilds.
				if(machineProgressionConfigs.Count - 1 != machineProgressData.CurrentStage && machineProgressionConfigs.Count > 1)
				{
					InitNextLevelData(machineProgressData, machineProgressionConfigs);
				}
				else
				{
					InitOrResetMachineProgressionData(user, machineProgressionConfigs);
				}
			}
		}

		/// <summary>
		/// The caller only invokes this when a next stage exists, so the index is within range. It
		/// marks the finished stage, moves to the next one, and zeroes all per-stage counters and
		/// averages.
		/// </summary>
		private void InitNextLevelData(MachineProgressionData machineProgressionData, List<MachineProgressionConfig> machineProgressionConfigs)
		{	
			//update current level data
			int nextLevelStage = machineProgressionData.CurrentStage + 1;
			var nextStageData = machineProgressionConfigs[nextLevelStage];
			
			//if next stage exist
			if(nextStageData != null)
			{
				//Preventing null when adding a new level after a data has been saved with previous cfg.
				if (machineProgressionData.StageCompleted == null)
				{
					machineProgressionData.StageCompleted = new List<bool>(new bool[machineProgressionConfigs.Count]);
				}	

				//reset the new list of trophy's and mark it as not rewarded
				machineProgressionData.TrophiesRewarded = new List<bool>();
				
				for(int i = 0; i < nextStageData.TrophySpawnLocation.Count; i++)
				{
					machineProgressionData.TrophiesRewarded.Add(false);
				}
				
				// Set before the increment so that the flag refers to the stage just finished.
				machineProgressionData.StageCompleted[machineProgressionData.CurrentStage] = true;
				
				//increment stage
				machineProgressionData.CurrentStage++;
				
				machineProgressionData.Goal = nextStageData.Goal;
				machineProgressionData.Progress = 0;
				machineProgressionData.ProgressCounter = 0;
				machineProgressionData.BetAmountTotal = 0;
				machineProgressionData.BetCount = 0;
				machineProgressionData.CurrentTrophyRewardAmount = 0;
				machineProgressionData.GoalAmount = 0;
			}
		}

		/// <summary>
		/// Appends one credits winning to the spin; a trophy and a goal reward paid on the same
		/// spin each add their own entry.
		/// </summary>
		private void RewardUser (SpinResult result, double amount)
		{
			result.Winnings.Add (new Winning 
			{
				// The amount is already scaled by the average bet, so it is paid as a fixed payout.
				Payout = new ResourceGrantPayout
				{
					Amount = amount,
					RewardType = "Credits",
					FixedPayout = true
				}
			});
		}

	}
}
