using Excel;
using System.Collections.Generic;
namespace Engine.Config
{
    /// <summary>
    /// Machine bet class stores the lists from the Excel Configs
    /// </summary>
    public class MachineBet
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Engine.Config.MachineBet"/> class.
        /// </summary>
        public MachineBet()
        {
        }
        /// <summary>
        /// Gets or sets the names of the bet list
        /// </summary>
        /// <value>
        /// The names of the bet list.
        /// </value>
        public List<string> Names { get; set; }
        /// <summary>
        /// Gets or sets the bets.
        /// </summary>
        /// <value>
        /// The bets.
        /// </value>
        public List<Bet> Bets { get; set; }
        /// <summary>
        /// Gets or sets the name of the experiment this config was generated for.
        /// <para> Null means that this is not an experimental bet</para>
        /// </summary>
        /// <value>
        /// The name of the experiment.
        /// </value>
        public string ExperimentName { get; set; }
        /// <summary>
        /// Gets or sets the experiment variant that this config is for.
        /// <para> Only matter if the config has an ExperimentName</para>
        /// </summary>
        /// <value>
        /// The experiment variant.
        /// </value>
        public int ExperimentVariant { get; set; }
    }
}
