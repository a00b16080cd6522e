/*
 * Runs a wheel bonus whose Spin spends one bet resource and returns null. The prize comes
 * separately from GetReward through a weighted draw over Config.Results.
 */
using GDK;
using System;

namespace Engine
{
	public class WheelPickerBonusMachine : BonusMachine
	{
		public WheelPickerBonusMachine(WheelPickerConfig config)
			: base(config)
		{
			Config = config;
			Rand = new Random ();
		}

		public WheelPickerConfig Config { get; private set; }
		Random Rand;

		public override bool CanSpin(double bet, User user)
		{
			return user.GetResource(Config.BetResource).Count > 0;
		}

		public override Spin Spin (double bet, User user, SpinOptions options)
		{
			user.GetResource (Config.BetResource).Count--;
			return null;
		}

		/// <summary>
		/// Picks an entry with probability Weight divided by the total weight, using the machine's
		/// own Random instead of an LCG. With weights 1 and 3 and a draw of 2.0, index 1 is chosen.
		/// </summary>
		public double GetReward()
		{
			double tot = 0;
			foreach(WheelPickerResult result in Config.Results)
			{
				tot+=result.Weight;
			}
			double r = Rand.NextDouble () * tot;
			
			int index = 0;
			for (var i = 0; i < Config.Results.Count; i++) {
				if (r < Config.Results [i].Weight) {
					index = i;
					break;
				}
				r -= Config.Results [i].Weight;
			}
			return Config.Results[index].Reward;
		}
	}
}
