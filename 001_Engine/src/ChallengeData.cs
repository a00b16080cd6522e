/*
 * Holds the state of one challenge: its progress, goal tier, completion, redemption and failure
 * flags, its reward, and its cooldown timing.
 */
using System;

namespace Engine {
    public class ChallengeData {
        public string Key;
        public double Progress;
        public int GoalTier;
        public bool Completed;
        public DateTime CompletedTime;
        public bool Redeemed;
        public bool Failed;
        public string ChallengeName;
        public string Badge;
        public Resource Reward;
        public double CooldownTime;
        public DateTime NextCoolTimeDate;

        public ChallengeData() {
        }

        /// <summary>
        /// Returns an independent copy. Strings and DateTimes can be assigned directly because
        /// neither can change in place. Reward is cloned through Resource.DeepCopy, and a null
        /// Reward stays null.
        /// </summary>
        public ChallengeData DeepCopy() {
            return new ChallengeData() {
                Key = Key,
                Progress = Progress,
                GoalTier = GoalTier,
                Completed = Completed,
                CompletedTime = CompletedTime,
                Redeemed = Redeemed,
                Failed = Failed,
                ChallengeName = ChallengeName,
                Badge = Badge,
                Reward = Reward == null ? null : Reward.DeepCopy(),
                CooldownTime = CooldownTime,
                NextCoolTimeDate = NextCoolTimeDate
            };
        }
    }
}
