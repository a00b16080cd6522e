/*
 * Mission state: a goal, progress, completion and failure flags, spin tracking, and an optional
 * ChainLayout.
 */
using System;

namespace Engine {
    public class MissionData {
        public string Key;
        public double Goal;
        public double Progress;
        public bool Completed;
        public DateTime CompletedTime;
        public bool Failed;
        public int SpinsCompleted;
        public DateTime FirstSpinTime;
        public ChainLayout ChainLayout;

        public MissionData() {
        }

        /// <summary>
        /// Value fields and the immutable Key string are assigned directly. ChainLayout is cloned
        /// through its own DeepCopy unless it is null, so the copy never shares it.
        /// </summary>
        public MissionData DeepCopy() {
            return new MissionData() {
                Key = Key,
                Goal = Goal,
                Progress = Progress,
                Completed = Completed,
                CompletedTime = CompletedTime,
                Failed = Failed,
                SpinsCompleted = SpinsCompleted,
                FirstSpinTime = FirstSpinTime,
                ChainLayout = this.ChainLayout == null ? null : ChainLayout.DeepCopy(),
            };
        }
    }
}
