using System;

namespace Engine
{
    /// <summary>
    /// One row of the ExperimentSettings sheet.
    /// </summary>
    public class Experiment
    {
        // a split or a substitution
        // split - it is a percentage of the time this is used
        // substitution - replace the value
        // one variant has to be all one
        public string Type { get; set; }

        // the multiple choice object to substitute
        // or the percentage to affect
        public int Value { get; set; }

        // Fields only relevant for type == "Split"
        // if there is a problem during the next release 
        // with getting the variant settings right due to hash
        // behavior then we can put something here
        public string Salt { get; set; }
        
        public enum SciRevStatus
        {
            Ignore,
            Exclude,
            Include
        }

        [Obsolete("Legacy for deserialization.")]
        public SciRevStatus SciRev { get; set; }

        // Which method should be used for hashing users.
        public string HashMethod { get; set; }

        // The name of the experiment
        public string Name { get; set; }

        public Experiment()
        {
            // New instances default to Ignore; the property stays only so older data still
            // deserializes.
            SciRev = SciRevStatus.Ignore;
        }
    }
}
