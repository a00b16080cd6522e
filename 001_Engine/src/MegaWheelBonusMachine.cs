using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// Mega wheel bonus machine.
    /// </summary>
    public class MegaWheelBonusMachine : BonusMachine
    {
        /// <summary>
        /// Creates an instance of mega wheel bonus machine
        /// </summary>
        /// <param name="config"></param>
        public MegaWheelBonusMachine(MegaWheelConfig config)
            : base(config)
        {
            this.Config = config;
        }

        /// <summary>
        /// Gets the config of mega wheel bonus machine
        /// </summary>
        public MegaWheelConfig Config { get; private set; }

        /// <summary>
        /// Checks if mega wheel bonus can spin or not
        /// If user has atleast 1 spin to use, the bonus can spin
        /// </summary>
        /// <param name="bet"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public override bool CanSpin(double bet, User user)
        {
            // Only the bonus-spin resource count matters here; the bet argument is ignored.
            return user.GetResource(Config.BetResource).Count > 0;
        }

        /// <summary>
        /// Spins the mega wheel bonus
        /// </summary>
        /// <param name="bet"></param>
        /// <param name="user"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public override Spin Spin(double bet, User user, SpinOptions options)
        {
            // consume one wheel bonus spin
            user.GetResource(Config.BetResource).Count--;
            
            // Spinning only consumes one bonus spin; the prize is drawn separately through
            // GetResult.
            return null;
        }

        /// <summary>
        /// Gets the payouts of slots for digital menu
        /// </summary>
        /// <param name="betSize"></param>
        /// <returns></returns>
        public List<double> GetPayouts(double betSize)
        {
            List<double> ret = new List<double>();
            foreach (MegaWheelPayout payout in Config.Payouts)
            {
                // Entries follow Config.Payouts order, so an entry's position matches the index
                // that GetResult returns.
                ret.Add(payout.BetMultiplier * betSize);
            }
            return ret;
        }

        /// <summary>
        /// Gets the wheel multiplier based on "WheelMult" flags' count
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public int GetWheelMultiplierByResourceFlag(User user)
        {
            // A count of zero is treated as 1 below, so a missing flag never zeroes the payout.
            double wheelMultiplier = user.GetResource(MegaWheelConfig.WHEEL_MULTIPLIER_RESOURCE_NAME).Count; // get the counts of the flag resource
           
            // no flags?
            if (wheelMultiplier == 0)
            {
                wheelMultiplier = 1d; // no wheel multipliers? default count to 1
            }
            // The cast truncates, so a fractional count such as 2.7 yields 2.
            return (int)wheelMultiplier;
        }

        /// <summary>
        /// Gets the total spins based on "WheelTotal" flags' count
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public int GetTotalWheelSpinsByResourceFlag(User user)
        {
            // Zero flags still means one spin, so callers never get a total of 0.
            double flags = user.GetResource(MegaWheelConfig.WHEEL_TOTAL_SPIN_RESOURCE_NAME).Count; // get the counts of the flag resource
           
            // no flags?
            if (flags == 0)
            {
                flags = 1; // no total wheel spin flags? default count to 1
            }
            return (int)flags;
        }

        /// <summary>
        /// Gets the result based on MegaWheelConfig percentages and modified by wheel multiplier
        /// sim - if we use the max progressive jackpots, for sims
        /// </summary>
        /// <param name="betSize"></param>
        /// <param name="index"></param>
        /// <param name="jackpotType"></param>
        /// <param name="user"></param>
        /// <param name="sim"></param>
        /// <param name="prng"></param>
        /// <returns></returns>
        public Resource GetResult(double betSize, out int index, out string jackpotType, User user, bool sim = false, LCG prng = null)
        {
            // Stays 0 credits if no payouts are configured or no slice is picked.
            Resource result = new Resource()
            {
                Name = "Credits",
                Count = 0d
            };

            double totalWeights = 0;

            foreach (MegaWheelPayout mwp in Config.Payouts)
            {
                totalWeights += mwp.Weight;
            }

            // Draw in [0, totalWeights). With weights 1, 3, 6 and a draw of 0.55, retPoint is 5.5,
            // which skips slice 0 (5.5 to 4.5) and slice 1 (4.5 to 1.5), then picks slice 2.
            double retPoint = NextDouble(prng) * totalWeights;
            index = 0;
            jackpotType = string.Empty;
            // Read before the loop because all three jackpot branches compare betSize against its
            // MinBet.
            ProgressiveJackpotConfig pjConfig = GameConfig.Instance.GetProgressiveConfigForMachine(Config.Name);

            // apply multiplier
            foreach (MegaWheelPayout mwp in Config.Payouts)
            {
                // The epsilon lets a draw that lands exactly on the cumulative edge, or just past
                // it through float rounding, still pick this slice; if no slice matches, index
                // ends at Config.Payouts.Count and the result stays 0 credits.
                if (retPoint < mwp.Weight || retPoint - mwp.Weight <= 0.000001f)
                {
                    // if jp type, use user saved jp count
                    if (mwp.JackpotType == "GrandJackpot" && betSize >= pjConfig.MinBet)
                    {
                        // Simulation pays the configured cap so results do not depend on any
                        // user's saved jackpot amount.
                        if (sim)
                        {
                            result = new Resource()
                            {
                                Name = "Credits",
                                Count = pjConfig.GrandJackpotCap
                            };
                        }
                        else
                        {
                            result = new Resource()
                            {
                                Name = "Credits",
                                Count = user.GetJackpot(Config.Name, "GrandJackpot", 0)
                            };
                        }
                    }
                    // if jp type, use user saved jp count
                    else if (mwp.JackpotType == "MajorJackpot" && betSize >= pjConfig.MinBet)
                    {
                        if (sim)
                        {
                            result = new Resource()
                            {
                                Name = "Credits",
                                Count = pjConfig.MajorJackpotCap
                            };
                        }
                        else
                        {
                            result = new Resource()
                            {
                                Name = "Credits",
                                Count = user.GetJackpot(Config.Name, "MajorJackpot", 0)
                            };
                        }
                    }
                    // if jp type, use user saved jp count
                    else if (mwp.JackpotType == "MiniJackpot" && betSize >= pjConfig.MinBet)
                    {
                        if (sim)
                        {
                            result = new Resource()
                            {
                                Name = "Credits",
                                Count = pjConfig.MiniJackpotCap
                            };
                        }
                        else
                        {
                            result = new Resource()
                            {
                                Name = "Credits",
                                Count = user.GetJackpot(Config.Name, "MiniJackpot", 0)
                            };
                        }
                    }
                    else
                    {
                        // Only non-jackpot slices scale by the wheel multiplier; jackpot amounts
                        // are paid as stored, unscaled by bet.
                        int wheelMultiplier = GetWheelMultiplierByResourceFlag(user);
                        
                        result = new Resource()
                        {
                            Name = "Credits",
                            Count = (mwp.BetMultiplier * betSize) * wheelMultiplier
                        };
                    }
                    // Set for every picked slice, including jackpot slices paid as plain credits
                    // because betSize was below MinBet.
                    jackpotType = mwp.JackpotType; // save the jp type for front end menu
                    break;
                }
                index++;
                retPoint -= mwp.Weight;
            }
            return result;
        }
    }
}
