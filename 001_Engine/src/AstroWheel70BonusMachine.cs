/*
 * Runs a bonus wheel sequence of up to four wheels. CanSpin and Spin only check and spend one unit
 * of the bet resource, and GetResult drives the wheels in order, passing each wheel's result to
 * the next. On each wheel a weighted random draw over the payout table picks a stop, and that
 * stop's win type decides what is granted and whether the sequence goes on. A "CreditsBase" stop
 * carries its win forward as the bet for the next wheel. Random numbers come from options.PRNG
 * when it is set, otherwise from the base class's own generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    public class AstroWheel70BonusMachine : BonusMachine
    {
        public AstroWheel70BonusMachine(AstroWheel70Config config) : base(config)
        {
            // Keeps the derived config type so the wheel tables can be reached; the base class
            // keeps the same object as BonusConfig.
            Config = config;
        }
        public AstroWheel70Config Config { get; private set; }

        public override bool CanSpin(double bet, User user)
        {
            return user.GetResource(Config.BetResource).Count > 0;
        }

        public override Spin Spin(double bet, User user, SpinOptions options)
        {
            // Spends one unit and returns null; the wheel outcome is produced separately by
            // GetResult.
            user.GetResource(Config.BetResource).Count--;
            return null;
        }

        public AstroWheel70Result GetResult(double betAmount, User user, SpinOptions options)
        {

            List<AstroWheel70WheelResult> wheelResults = new List<AstroWheel70WheelResult>();
            AstroWheel70WheelResult lastResult = null;
            // wheelIndex runs from 0 to 3, so there are at most four wheels, and Config.Wheels
            // needs an entry for every wheel reached. Example: CreditsBase on wheel 0, Respin on
            // wheel 1 and Jackpot on wheel 2 give three results and stop.
            for (int wheelIndex = 0; wheelIndex <= 3; wheelIndex++)
            {
                lastResult = GetWheelResult(wheelIndex, betAmount, user, options, lastResult);
                wheelResults.Add(lastResult);
                if (lastResult.IsLastSpin)
                {
                    break;
                }
            }
            return new AstroWheel70Result()
            {
                WheelResults = wheelResults
            };
        }

        public AstroWheel70WheelResult GetWheelResult(int wheelIndex, double betAmount, User user, SpinOptions options, AstroWheel70WheelResult lastWheelResult)
        {
            // Example: if the previous wheel stopped on CreditsBase with BaseWinAmount 50, this
            // wheel uses 50 as its bet; for the first wheel, or after any other win type, it uses
            // the original betAmount.
            double baseBetAmount = GetBaseAmountFromLastWheelResult(lastWheelResult, betAmount);
            return GetWheelResult(wheelIndex, baseBetAmount, user, options);
        }

        private double GetBaseAmountFromLastWheelResult(AstroWheel70WheelResult result, double betAmount)
        {
            // Only the directly preceding result is checked, so after a Respin the next wheel goes
            // back to the original bet.
            return result != null && result.WinType == "CreditsBase" ? result.BaseWinAmount : betAmount;
        }


        public AstroWheel70WheelResult GetWheelResult(int wheelIndex, double betAmount, User user, SpinOptions options)
        {
            AstroWheel70WheelConfig wheelConfig = Config.Wheels[wheelIndex];
            LCG rng = options.PRNG;

            AstroWheel70WheelResult result = new AstroWheel70WheelResult();
            int stopPositionIndex = GetRandomPayoutIndex(wheelConfig.Payouts, rng);
            AstroWheel70PayoutConfig payout = wheelConfig.Payouts[stopPositionIndex];
            result.StopPosition = stopPositionIndex;
            result.WinType = payout.WinType;
            // CreditsBase grants nothing and continues. CreditsMultiplier and Jackpot grant
            // credits and end. Respin grants credits and continues. Bonus grants one FreeSpin and
            // ends.
            if (payout.WinType == "CreditsBase")
            {
                result.IsLastSpin = false;
                // This amount is not added to Resources; it only becomes the bet for the next
                // wheel.
                result.BaseWinAmount = payout.BetMultiplier * betAmount;
            }
            else if (payout.WinType == "CreditsMultiplier")
            {
                result.IsLastSpin = true;
                result.Resources.Add(new Resource() { Name = "Credits", Count = payout.BetMultiplier * betAmount });
            }
            else if (payout.WinType == "Respin")
            {
                result.IsLastSpin = false;
                result.Resources.Add(new Resource() { Name = "Credits", Count = payout.BetMultiplier * betAmount });
            }
            else if (payout.WinType == "Bonus")
            {
                result.IsLastSpin = true;
                result.Resources.Add(new Resource() { Name = "FreeSpin", Count = 1 });
            }
            else if (payout.WinType == "Jackpot")
            {
                result.IsLastSpin = true;
                result.Resources.Add(new Resource() { Name = "Credits", Count = payout.BetMultiplier * betAmount });
            }
            else
            {
                // Win types are compared ordinally and case-sensitively, so any other spelling
                // throws here.
                throw new ArgumentException("Unrecognized win type: " + payout.WinType);
            }
            return result;
        }


        private int GetRandomPayoutIndex(List<AstroWheel70PayoutConfig> payouts, LCG rng)
        {
            // Picks an index with probability weight/total. Example: weights 1 and 3 give a total
            // of 4, and a draw of 2.0 becomes 2-1=1 (>0) and then 1-3=-2 (<=0), which returns
            // index 1.
            double totalWeight = payouts.Sum(payout => payout.Weight);
            double randomWeight = NextDouble(rng) * totalWeight;
            int index = 0;
            foreach (AstroWheel70PayoutConfig payout in payouts)
            {
                randomWeight = randomWeight - payout.Weight;
                // Because the test is <= 0, a draw that lands exactly on a boundary goes to the
                // earlier entry, and a draw of 0 returns index 0 whatever its weight.
                if (randomWeight <= 0)
                    return index;
                index++;
            }
            // Reached only when subtraction leaves a positive remainder after the last entry. For
            // an empty list this returns -1, and the caller's indexer then throws.
            return payouts.Count - 1;
        }
    }


    public class AstroWheel70Result
    {
        public List<AstroWheel70WheelResult> WheelResults;
    }

    /// <summary>
    /// BaseWinAmount is set only for CreditsBase stops, and Resources stays empty for them.
    /// </summary>
    public class AstroWheel70WheelResult
    {
        public int StopPosition;
        public string WinType;
        public double BaseWinAmount;
        public bool IsLastSpin;
        public List<Resource> Resources = new List<Resource>();
    }
}
