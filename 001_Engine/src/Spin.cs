/*
 * Describes one spin: machine, bet, time, user, options and its SpinResult. AllWinnings turns each
 * Winning into a Resource, taking jackpot payouts as plain credit amounts and passing the others
 * through Payout.GetScaledPayout. Bonus winnings are scaled at a bet of 1 and all others at
 * BetAmount. Bonus-fragment rewards also add a matching "Ante" resource. GetCreditsAwarded sums
 * the "Credits" entries of that list.
 */
using System;
using System.Collections.Generic;
using Engine.Config;

namespace Engine
{
    public class Spin
    {
        public bool KeepGoing;

        public Spin()
        {
            // A new Spin always has a Result, whose Winnings list starts empty.
            Result = new SpinResult();
        }

        public string MachineName { get; set; }
        public double BetAmount { get; set; }
        public DateTime SpinTime { get; set; }
        public SpinResult Result { get; set; }
        public User User { get; set; }
        public SpinOptions SpinOptions { get; set; }

        public List<Resource> AllWinnings()
        {
            List<Resource> resourceWinnings = new List<Resource>();

            foreach (Winning winning in Result.Winnings)
            {
                if (winning is WinningProgressiveJackpot) // Not sure why this is a different logic path but tons of stuff uses GetScaledPayout and breaks if we use it
                {
                    // Progressive and plain jackpot payouts already include the scale applied in
                    // their constructors, so Multiplier and BetAmount are not applied to them
                    // here.
                    var pjWin = (WinningProgressiveJackpot)winning;

                    resourceWinnings.Add(new Resource
                    {
                        Name = "Credits",
                        Count = pjWin.Payout.Amount
                    });
                }
                else if (winning is WinningJackpot) // Not sure why this is a different logic path but tons of stuff uses GetScaledPayout and breaks if we use it
                {
                    WinningJackpot jackpotWin = (WinningJackpot)winning;
                    resourceWinnings.Add(new Resource
                    {
                        Name = "Credits",
                        Count = jackpotWin.Payout.Amount
                    });
                }
                else if (winning is BonusWinning)
                {
                    // BonusWinning amounts do not depend on the bet, so they are scaled as if the
                    // bet were 1.
                    resourceWinnings.Add(winning.Payout.GetScaledPayout(1, User, winning.Multiplier, SpinOptions));
                }
                else
                {
                    resourceWinnings.Add(winning.Payout.GetScaledPayout(BetAmount, User, winning.Multiplier, SpinOptions));
                }

                // With RewardType "BonusFragmentX", amount 2, multiplier 3 and bet 50, this adds
                // "BonusFragmentXAnte" with Count 300. Types that already contain "Ante" are
                // skipped, so no "AnteAnte" entry appears.
                if (winning.Payout.RewardType.Contains("BonusFragment") && !winning.Payout.RewardType.Contains("Ante"))
                {
                    resourceWinnings.Add(new Resource { Name = winning.Payout.RewardType + "Ante", Count = winning.Payout.Amount * winning.Multiplier * BetAmount });
                }
            }

            return resourceWinnings;
        }

        public double GetCreditsAwarded()
        {
            // Rebuilds the whole winnings list on each call and keeps only the resources named
            // exactly "Credits".
            double creditsAwarded = 0;

            foreach (Resource r in AllWinnings())
            {
                if (r.Name == "Credits")
                    creditsAwarded += r.Count;
            }

            return creditsAwarded;
        }
    }
}
