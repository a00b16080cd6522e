/*
 * Base class for bonus machines behind the ISlotMachine interface. A spin costs one unit of the
 * configured bet resource instead of a bet amount, and the machine identifier comes from the bonus
 * config. Several interface members are not supported here: GetBetsForLevel, GetWinningsForStop
 * and GetFeature throw, Config returns null, and AddFeature ignores its argument. Subclasses draw
 * random numbers through NextDouble and NextInt, which use a supplied LCG in preference to the
 * instance's Random.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class BonusMachine : ISlotMachine
    {
        /// <summary>
        /// One static source seeds each instance's own Random, so every machine gets a separate
        /// seed.
        /// </summary>
        private static Random RandSeed = new Random();
        protected BonusBaseConfig BonusConfig { get; set; }
        protected Random rnd;
        public BonusMachine(BonusBaseConfig config)
        {
            this.rnd = new Random(RandSeed.Next());
            this.BonusConfig = config;
        }

        public string GetBetResourceName()
        {
            return BonusConfig.BetResource;
        }

        public SlotConfig Config
        {
            get
            {
                return null;
            }
        }

        public bool ShouldAutoSpinInTransition()
        {
            return BonusConfig.TransitionAutoSpin;
        }

        public List<Bet> GetBetsForLevel(int level)
        {
            throw new System.NotImplementedException();
        }

        public virtual bool CanSpin(double bet, User user)
        {
            // A spin is allowed while at least one unit of the bet resource remains.
            return user.GetResource(BonusConfig.BetResource).Count > 0;
        }

        public virtual Spin Spin(double bet, User user, SpinOptions options)
        {
            // Decrements without checking, so callers check CanSpin first; otherwise the count can
            // go below zero.
            user.GetResource(BonusConfig.BetResource).Count--;
            return null;
        }

        public Winning[] GetWinningsForStop(List<int> finalPosition)
        {
            throw new System.NotImplementedException();
        }

        public string GetMachineIdentifier()
        {
            return BonusConfig.MachineCategory;
        }

        public virtual string GetSubmachineName()
        {
            return GetMachineIdentifier();
        }

        public T GetFeature<T>() where T : ISlotFeature
        {
            throw new NotImplementedException("Bonus Machines currently dont support features");
        }

        public void AddFeature(ISlotFeature feature)
        {
            
        }

        /// <summary>
        /// When a prng is passed it is used, so a seeded generator gives repeatable draws; null
        /// falls back to the instance's Random.
        /// </summary>
        protected double NextDouble(LCG prng)
        {
            if (prng != null)
            {
                return prng.NextDouble();
            }
            return rnd.NextDouble();
        }

        protected int NextInt(LCG prng)
        {
            if (prng != null)
            {
                return prng.NextInt();
            }
            return rnd.Next();
        }
    }
}
