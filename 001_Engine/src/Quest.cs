using System;
using Excel;

namespace Engine {
	public class Quest {
		public Quest() {}

		public string Name { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }

		public string TrackedResource { get; set; }
		public double ResourceTarget { get; set; }
		public string ClearedResourceOnComplete { get; set; }
		
		public double RewardCredits { get; set; }
		public string RewardExpSize { get; set; }

		public bool AllOrNothing { get; set; }

		public string GetCompletionToken() {
			return "Quest_" + Name + "_Completed";
		}
		public string GetCollectionToken() {
			return "Quest_" + Name + "_Collected";
		}

		/// <summary>
		/// A quest counts as completed when its completion token resource is above zero.
		/// </summary>
		public bool IsCompleted(User user) {
			if (user.GetResource(GetCompletionToken()).Count > 0) {
				return true;
			}
				return false;
		}

		// Returns true if the quest completed as a result of this update, false
		// if it was already completed or if the resource target wasn't met.
		public bool Update(User user, out bool above50) {
			// above50 stays true when the quest is already completed or when it completes on this
			// call.
			above50 = true;
			if (IsCompleted(user)) { return false; }
			if (user.GetResource(TrackedResource).Count >= ResourceTarget) {
				// Completion is recorded by setting the token to 1. This makes later calls return
				// false through IsCompleted.
				user.GetResource(GetCompletionToken()).Count = 1;
				return true;
			}
			// Below half the target counts as not above 50. For a target of 100, a count of 49
			// gives false and 50 gives true.
			if (user.GetResource(TrackedResource).Count < ResourceTarget / 2) { above50 = false; }

			return false;
		}

		public bool IsCollected(User user) {
			return (user.GetResource(GetCollectionToken()).Count >= 1);
		}

		public double Collect(User user) {
			// The reward is paid only once. The collection token set below blocks repeat payouts,
			// and an uncompleted or already collected quest returns 0.
			if (IsCompleted(user) && !IsCollected(user)) {
				user.UpdateResource(
					new Resource() { Name = "Credits", Count = RewardCredits }
				);
				user.UpdateResource(
					new Resource() { Name = "Exp", Count = GetExpReward(user) }
				);
				user.GetResource(GetCollectionToken()).Count = 1;
				// The cleared resource is reset only on a successful collect, not on completion.
				if (!String.IsNullOrEmpty(ClearedResourceOnComplete)) {
					user.GetResource(ClearedResourceOnComplete).Count = 0;
				}
				return RewardCredits;
			}
			// This really shouldn't happen -- we should check these things before
			// we call, or make sure that our calls properly handle this kind of
			// thing.
			return 0.0;
		}

		public double GetExpReward(User user) {
			double reward = 0;
			// Any value other than "large" or "medium", including null, gives the small reward.
			switch (RewardExpSize) {
				case "large":
					reward = user.Level.QuestLargeReward;
					break;
				case "medium":
					reward = user.Level.QuestMediumReward;
					break;
				default:
					reward = user.Level.QuestSmallReward;
					break;
			}
			return reward;
		}
	}
}
