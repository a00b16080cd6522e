using System.IO;

namespace Engine
{
    /// <summary>
    /// The pick bonus that ends on its end picks, a continue pick or its finish goal: the
    /// PickRandom sheets, with the extra keys of its Machine sheet.
    /// </summary>
    public class PickRandom2Config : PickRandomConfig
    {
        /// <summary>
        /// The machine the bonus hands on to when it ends.
        /// </summary>
        public string SubmachineName { get; set; }

        /// <summary>
        /// The resource names of the end and continue picks among the results.
        /// </summary>
        public string EndResource { get; set; }
        public string ContinueResource { get; set; }

        /// <summary>
        /// With FinishGoal credit picks the bonus ends and the credits won are paid FinishReward
        /// times in all; 0 means no goal.
        /// </summary>
        public int FinishGoal { get; set; }
        public double FinishReward { get; set; }

        public PickRandom2Config(Stream fileStream)
            : base(fileStream)
        {
        }
    }
}
