namespace Engine {

    /// <summary>
    /// Linear Congruential Generator for producing RNG results.
    /// </summary>
    public class LCG {
        /// <summary>
        /// Default constructor, Seed and LastValue are initialized here.
        /// </summary>
        public LCG(uint seed) {
            // Because generation starts from the seed, the same seed always yields the same
            // sequence.
            LastValue = Seed = seed;
        }

        // The last generated value.
        public uint LastValue { get; private set; }
        // Per standard, Seed is persistent
        public uint Seed { get; private set; }

        /// <summary>
        /// Number coefficient from the LCG algorithm
        /// </summary>
        private const int Multiplier = 1103515245;
        /// <summary>
        /// The number increment that is added to the RNG.
        /// </summary>
        private const int Increment = 12345;
        /// <summary>
        /// Limiting upper boundary for the generator.
        /// </summary>
        private const uint Modulus = 4294967295;

        /// <summary>
        /// Use this function to get a value and advance the generator.
        /// </summary>
        public uint Next() {
            // The multiply and add wrap modulo 2^32 inside unchecked. The % Modulus step, with
            // Modulus equal to 2^32 - 1, then maps only 4294967295 to 0. Results therefore lie in
            // 0..4294967294.
            return LastValue = unchecked((uint)Multiplier * LastValue + (uint)Increment) % Modulus;
        }

        /// <summary>
        /// Like the Unity random function, this one limits the value to an upper boundary. Simply meant to be a conveniance function.
        /// </summary>
        /// <param name="maxValue"></param>
        /// <returns>Integer within limit</returns>
        public uint Next(int maxValue) {
            // A maxValue of zero throws DivideByZeroException. For a positive maxValue the result
            // lies in 0..maxValue-1.
            return (uint)((long)Next() % maxValue);
        }

        /// <summary>
        /// Integer implementation for this function
        /// </summary>
        /// <returns>Integer value</returns>
        public int NextInt() {
            // The result lies in 0..int.MaxValue-1, so the cast never gives a negative int.
            return (int)(Next() % (uint)int.MaxValue);
        }

        /// <summary>
        /// Double implementation for this function.
        /// </summary>
        /// <returns>Double value</returns>
        public double NextDouble() {
            // Next never reaches Modulus, so the result lies in [0, 1).
            return Next() / (double)Modulus;
        }
    }
}
