/*
 * Holds a reward amount, a cap and a cooldown, each set from outside through write-only
 * properties.
 */
using System;
using Excel;

namespace Engine.Config {
	public class WatchToEarnConfig {
		private int reward;
		private int cap;
		private TimeSpan cooldown;

		public WatchToEarnConfig() { }
		public int Reward { set { reward = value; } }
		public int Cap { set { cap = value; } }
		public TimeSpan Cooldown { set { cooldown = value; } }

	}
}
