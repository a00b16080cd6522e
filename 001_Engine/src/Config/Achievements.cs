namespace Engine.Config
{
    /// <summary>
    /// One achievement from the game config. Progress is a user resource shared by every
    /// achievement with the same action and target (tiers of one goal count up together); each
    /// achievement is complete once the user holds its own completion key.
    /// </summary>
    public class Achievement
    {
        public Achievement()
        {
        }

        /// <summary>
        /// An AchievementAction name; the machines compare it with action.ToString().
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// What the action must concern (a machine, a symbol); empty for any.
        /// </summary>
        public string Target { get; set; }

        /// <summary>
        /// The progress that completes the achievement.
        /// </summary>
        public double Count { get; set; }

        public int Group { get; set; }

        public static string GetResourceKey(AchievementAction action, string target)
        {
            return "Achievement_" + action + "_" + target;
        }

        public string GetResourceKey()
        {
            return "Achievement_" + Action + "_" + Target;
        }

        /// <summary>
        /// The count is part of the key, so tiers of the same action and target complete apart.
        /// </summary>
        public string GetCompletionKey()
        {
            return GetResourceKey() + "_" + Count + "_Complete";
        }

        public static string GetGroupCompletionKey(int group)
        {
            return "AchievementGroup_" + group + "_Complete";
        }

        public void Complete(User user)
        {
            user.UpdateResource(new Resource { Name = GetCompletionKey(), Count = 1 });
        }
    }

    /// <summary>
    /// What completing every achievement of a group pays: Type is "BonusBuff", "TimeAdjustment" or
    /// "Credits".
    /// </summary>
    public class AchievementGroupReward
    {
        public AchievementGroupReward()
        {
        }

        public int Group { get; set; }
        public string Type { get; set; }
        public double Amount { get; set; }
    }
}
