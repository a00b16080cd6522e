/*
 * Holds the per-spin settings passed to machine Spin calls, including the shared PRNG,
 * managed-mode flags and return-to-player (RTP) retry counts. SetRTPModifier fills in the retry
 * counts from a percentage chance and stores an up-retry counter on the user.
 */
using System;
using System.Collections.Generic;
namespace Engine
{
	public enum ProgressiveJackpotEventSpinOption
	{
		None,
		Chasing,
		Jackpot
	}

	public class SpinOptions
	{

		public const string RTP_UP_COUNT_KEY = "RTP_up_retry_count";
		public const int MAX_UP_RETRY = 1;
		public const int MAX_DOWN_RETRY = 30;

		public double LuckFactor;
        public int RetryCount;
        public bool Verbose;
        public bool ManagedMode;
        public bool IgnoreManagedBands;
        public bool SimulationMode;
        public bool ProgressiveJackpotEnabled;
        public ProgressiveJackpotEventSpinOption PJEventSpinOption = ProgressiveJackpotEventSpinOption.None;
        public double ExpMultiplier = 1;
        public SlotMachine.ManagedMode Mode;
        public LCG PRNG;
		public CrossFeatureStateContainer CFStateContainer;
        public bool FreeSpin;
		public string WinningHeldSymbol = string.Empty;
		public bool UsingFTUESeed;
        public double AnteBet;
		public List<BasicBonusFeature> ActiveBasicFeatures;

		public float RTPModifier;
		public int RTPUpRetry;
		public int RTPDownRetry;


		public List<int> FinalPositionsOverride;

		public SpinOptions()
		{
		}

		public List<int> HeldReels;

		/// <summary>
		/// A zero modifier returns at once and leaves earlier values in place. Otherwise its size,
		/// capped at 100, is the percent chance of acting: 30 or -30 gives a 0.3 chance. It draws
		/// from a fresh System.Random and not from PRNG.
		/// </summary>
		public void SetRTPModifier(User user, float rtpModifier = 0) {
			if(rtpModifier == 0) {
				return;
			}
			RTPModifier = rtpModifier;
			RTPUpRetry = 0;
			RTPDownRetry = 0;
			var rnd = new System.Random();
			var realisticChance = rnd.NextDouble();
			float setRTP = Math.Max(Math.Min(Math.Abs(RTPModifier), 100), 0);
			if(realisticChance < (setRTP/ 100)) {
				if(RTPModifier > 0) {
					// Increments the user's stored up-retry count, saves it back, and uses the new
					// value as RTPUpRetry.
					RTPUpRetry = (int)user.GetResource (RTP_UP_COUNT_KEY).Count;
					++RTPUpRetry;
					user.SetResource (RTP_UP_COUNT_KEY, RTPUpRetry);
					
				}
				else {
					RTPDownRetry = MAX_DOWN_RETRY;
				}
			}
		}
	}
}
