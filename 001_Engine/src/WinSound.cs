namespace Engine
{
    /// <summary>
    /// One row of a machine's Sounds sheet: the sounds for a win between MinWin and MaxWin times
    /// the bet.
    /// </summary>
    public class WinSound
    {
        private int nextSound;

        public double MinWin { get; set; }
        public double MaxWin { get; set; }
        public string[] SoundNames { get; set; }

        /// <summary>
        /// Each read gives the next of SoundNames, going round, so the same win doesn't always
        /// sound the same.
        /// </summary>
        public string SoundName
        {
            get
            {
                string soundName = SoundNames[nextSound];
                nextSound = (nextSound + 1) % SoundNames.Length;
                return soundName;
            }
        }

        /// <summary>
        /// MinWin is inside the range and MaxWin past it, so rows that meet pick one sound.
        /// </summary>
        public bool WithinRange(double win, double betAmount)
        {
            return win >= MinWin * betAmount && win < MaxWin * betAmount;
        }
    }
}
