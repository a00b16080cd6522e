/*
 * Plain holder pairing a machine name with the tier that unlocks it.
 */
using Excel;

namespace Engine {
	public class VIPLoungeConfig {
		public VIPLoungeConfig() {}
		public string MachineName { get; set; }
		public int UnlockTier { get; set; }
	}
}
