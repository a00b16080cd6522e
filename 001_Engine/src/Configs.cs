/*
 * Plain settings for the triple wheel: ticker picks with their index lists and weight, and payout
 * slices that also supply their own display text.
 */
using System.Collections.Generic;
using Excel;

namespace Engine
{
    public class TickerConfig
    {
        public TickerConfig() { }

		public string WheelName { get; set; }
		public List<int> TickerIndexOffsets { get; set; }
		public List<int> ArrayIndexes { get; set; }
		public double Weight { get; set; }
    }

    public class TripleWheelPayout : SpinningWheelSlice
    {
		public TripleWheelPayout() {}

		public string Resource { get; set; }
		public double Weight { get; set; }
		public double BetMultiplier { get; set; }
		public string WedgeColor { get; set; }
		public string JackpotType { get; set; }
		public override string GetText() {
			// CreditsMultiplier slices get an x suffix: a multiplier of 2 shows "2x", while any
			// other resource shows "2".
			if (Resource == "CreditsMultiplier") {
				return BetMultiplier.ToString() + "x";
			}
				return BetMultiplier.ToString();
		}
    }
}
