namespace Engine
{
    /// <summary>
    /// One row of a paytable display, which may be tied to an experiment variant.
    /// </summary>
    public class PaytableEntry
    {

        /// <summary>
        /// Either "Win" or "Multiplier"
        /// </summary>
        public string Type;
        /// <summary>
        /// The path of the image
        /// </summary>
        public string Image;
        /// <summary>
        /// The entry text for this payout
        /// </summary>
        public string Text;
        /// <summary>
        /// The experiment this entry belongs to
        /// </summary>
        public string Experiment;
        /// <summary>
        /// The variant of the image.
        /// </summary>
        public int Variant;
        /// <summary>
        /// The symbol associated with the image.
        /// </summary>
        public Symbol Symbol;
    }
}
