/*
 * Works out Pachinko bonus rewards from the configured buckets, found by name. A landing scales
 * the bucket's unscaled win by bet and multiplier, while an expired ball pays the smallest credits
 * win scaled only by bet. Each result comes back as a PachinkoReward holding the resource and the
 * multiplier.
 */
using System;

namespace Engine
{
    public class PachinkoBonusMachine : BonusMachine
    {
        private PachinkoConfig config;
            
        /// <summary>
        /// Initializes a new instance of the <see cref="Engine.PachinkoBonusMachine"/> class.
        /// </summary>
        /// <param name="pickConfig">Pick config.</param>
        public PachinkoBonusMachine(PachinkoConfig pickConfig) : base(pickConfig)
        {
            config = pickConfig;
        }

        public PachinkoConfig Config {
            get {
                return this.config;
            }
        }

        public PachinkoBucket GetMovingBucket(){
            // List.Find returns null when no bucket is named "BigWin".
            return this.config.Buckets.Find(b => b.BucketName == "BigWin");
        }


        public PachinkoBucket GetBottomBucket(int pos){
            // The name is built from pos, so pos 3 looks up "Bottom3"; null when absent.
            return this.config.Buckets.Find(b => b.BucketName == "Bottom" + pos);
        }


        public PachinkoReward LandInBucket(double betAmount, int multiplier, string bucketName, User user){
            // bucketName must match a configured bucket, since the Find result is used without a
            // null check.
            Resource unscaledWin = this.config.Buckets.Find( b => b.BucketName == bucketName).UnscaledWin;
            Resource reward = new Resource ();

            // Exp wins also take the level's ExpSpinMultiplier: count 2, bet 10, level multiplier
            // 1.5 and multiplier 3 give 90.
            if(unscaledWin.Name == "Exp") { // if exp bucket, apply exp multiplier
                reward = new Resource (){ Count = (unscaledWin.Count * betAmount * user.Level.ExpSpinMultiplier) * multiplier, Name = unscaledWin.Name };
            }
            else {
                reward = new Resource (){ Count = unscaledWin.Count * betAmount * multiplier, Name = unscaledWin.Name };
            }
            return new PachinkoReward () {
                Reward = reward,
                RewardMultiplied = multiplier
            };
        }


        public PachinkoReward BallExpire(double betAmount, int multiplier){
            PachinkoBucket wcBucket = null;
            foreach (PachinkoBucket pb in this.config.Buckets) {
                if (pb.UnscaledWin.Name == "Credits") {
                    // Strict greater-than keeps the first of equal lowest credits wins; at least
                    // one credits bucket must exist.
                    if(wcBucket == null || wcBucket.UnscaledWin.Count > pb.UnscaledWin.Count){
                        wcBucket = pb;
                    }
                }
            }

            // The multiplier is only reported, not applied: lowest win 0.5 at bet 100 pays 50.
            return new PachinkoReward () {
                Reward = new Resource(){ Count = wcBucket.UnscaledWin.Count * betAmount, Name = wcBucket.UnscaledWin.Name },
                RewardMultiplied = multiplier
            };

        }


        public int GetBallCount() {
            return this.config.BallCount;
        }
    }

    public class PachinkoReward
    {
        public Resource Reward;
        public int RewardMultiplied;
    }
}
