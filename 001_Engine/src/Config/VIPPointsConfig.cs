/*
 * Plain holder pairing a VIP level with its points value.
 */
using Excel;

namespace Engine.Config {
	public class VIPPointsConfig {
		public VIPPointsConfig() { }
		public int Level { get; set; }
		public double Points { get; set; }
	}
}
