using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// The configuration file used for specifying how a specific Mystery symbol should be substituted.
    /// </summary>
    public class MysterySymbolConfig
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Engine.MysterySymbolConfig"/> class.
        /// </summary>
        public MysterySymbolConfig()
        {
        }

        /// <summary>
        /// Gets or sets the mystery symbol name to which this configuration applies.
        /// </summary>
        /// <value>
        /// The name of the symbol.
        /// </value>
        public string SymbolName { get; set; }

        /// <summary>
        /// Gets or sets the substitute symbols for the symbol represented by this configuration.
        /// </summary>
        /// <value>
        /// The substitutes.
        /// </value>
        public List<string> Substitutes { get; set; }
    }
}
