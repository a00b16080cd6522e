using System.Collections.Generic;

namespace Engine
{
    public class MoneyBagsBonusMachine : BonusMachine
    {
        private MoneyBagsConfig config;
            
        /// <summary>
        /// Initializes a new instance of the <see cref="Engine.MoneyBagsBonusMachine"/> class.
        /// </summary>
        /// <param name="pickConfig">Pick config.</param>
        public MoneyBagsBonusMachine(MoneyBagsConfig pickConfig) : base(pickConfig)
        {
            config = pickConfig;
        }

        public MoneyBagsConfig Config {
            get {
                return this.config;
            }
        }

 

        /// <summary>
        /// Gets the next value the offer should show.
        /// </summary>
        /// <returns>The next offer.</returns>
        public double GetNextOffer ()
        {
            List<MoneyBagsResult> pickCopy = new List<MoneyBagsResult> ();
            // The draw runs over a shallow copy, so reordering it would leave the config's order
            // untouched.
            foreach (MoneyBagsResult r in  this.config.PossibleResults) {
                pickCopy.Add (r);
            }

            float totalWeights = 0;
            foreach (MoneyBagsResult p in pickCopy) {
                totalWeights += p.Weight;
            }

            // Initialize the random variable we'll use for the offer.
            float randomNumber = (float)rnd.NextDouble () * totalWeights;

            // Loop through the list, checking to see if the place in the array
            // we're at is the same as the result we got from the offer.
            // If it's the same, break.
            int offerPoint = 0;
            // If no entry matches, for example on float rounding at the top edge, offerPoint stays
            // 0 and the first result is used.
            for (int i = 0; i < pickCopy.Count; i++) {
                if (randomNumber < pickCopy [i].Weight) {
                    offerPoint = i;
                    break;
                }
                randomNumber -= pickCopy [i].Weight;
            }

            // Store the result we got from the offer and save it.
            MoneyBagsResult result = pickCopy [offerPoint];
            // An empty PossibleResults list makes the indexing above throw.
            return result.Prize;
        }
    }
}
