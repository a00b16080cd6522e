/*
 * Tracks progress on one machine: a goal, the current progress and stage, per-stage completion and
 * trophy flags, and bet totals.
 */
using System;
using System.Collections.Generic;

namespace Engine {
    public class MachineProgressionData {
        public string MachineName;
        public float Goal;
        public float Progress;
        public float ProgressCounter;
        public List<bool> StageCompleted;
        public List<bool> TrophiesRewarded;
        public int CurrentStage;
        public double BetAmountTotal;
        public int BetCount;
        public double CurrentTrophyRewardAmount;
        public double GoalAmount;

        public MachineProgressionData() {
        }

        /// <summary>
        /// Both lists are copied item by item, so the copy's lists can change without touching the
        /// original. StageCompleted and TrophiesRewarded must be set, since iterating a null list
        /// throws NullReferenceException.
        /// </summary>
        public MachineProgressionData DeepCopy() {
            List<bool> stageCompleted_copy = new List<bool>();
            List<bool> trophiesRewarded_copy = new List<bool>();
            foreach (var b in StageCompleted) {
                stageCompleted_copy.Add(b);
            }
            foreach (var b in TrophiesRewarded) {
                trophiesRewarded_copy.Add(b);
            }
            // The remaining fields are value types or a string, so plain assignment already makes
            // them independent.
            return new MachineProgressionData() {
                MachineName = MachineName,
                Goal = Goal,
                Progress = Progress,
                ProgressCounter = ProgressCounter,
                StageCompleted = stageCompleted_copy,
                TrophiesRewarded = trophiesRewarded_copy,
                CurrentStage = CurrentStage,
                BetAmountTotal = BetAmountTotal,
                BetCount = BetCount,
                CurrentTrophyRewardAmount = CurrentTrophyRewardAmount,
                GoalAmount = GoalAmount
            };
        }
    }
}
