namespace Engine
{
    /// <summary>
    /// Class that hold all the attributes to determine how the progressive should scale
    /// </summary>
    public class ScalingProgressive
    {
        /// <summary>
        /// Level the current progressive represents
        /// </summary>
        public int Level = new int();

        /// <summary>
        /// Defines if the progressive should scale
        /// </summary>
        public bool Scalable = new bool();

        /// <summary>
        /// Defines the value the progressive should reset to.
        /// </summary>
        public float ResetValue = new float();

        /// <summary>
        /// Defines the value the progressive should cap at. This value is added to the reset value.
        /// </summary>
        public float CapValue = new float();

        /// <summary>
        /// Defines the minimum amount of time the progressive should increment in.
        /// </summary>
        public float MinTime = new float();

        /// <summary>
        /// Defines the maximum amount of time the progressive should increment in.
        /// </summary>
        public float MaxTime = new float();

        /// <summary>
        /// Defines the minimum bet the player must bet to have the progressive scale.
        /// </summary>
        public float MinBet = new float();
    }
}
