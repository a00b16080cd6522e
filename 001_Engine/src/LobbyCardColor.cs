namespace Engine
{
    /// <summary>
    /// Lobby colour for one machine, stored packed as RGBA with red in the highest byte.
    /// </summary>
    public class LobbyCardColor
    {
        public LobbyCardColor()
        {
        }

        // Machine name is the filename used in the Manifest config, without the .unity3d extension (eg. ColdHit instead of ColdHit.unity3d)
        public string MachineName { get; set; }
        // This 32 bit unsigned int represents the machine's RGBA. For example, red is FF0000FF, green is 00FF00FF and transparent is 00000000
        public uint ColorRGBA { get; set; }

        /// <summary>
        /// Each channel is one byte scaled to 0..1, so 0xFF0000FF gives red 1, green 0, blue 0,
        /// alpha 1.
        /// </summary>
        public float RedPercent
        {
            get
            {
                return ((this.ColorRGBA >> 24) & 0xFF) / 255f;
            }
        }

        public float GreenPercent
        {
            get
            {
                return ((this.ColorRGBA >> 16) & 0xFF) / 255f;
            }
        }

        public float BluePercent
        {
            get
            {
                return ((this.ColorRGBA >> 8) & 0xFF) / 255f;
            }
        }

        public float AlphaPercent
        {
            get
            {
                return ((this.ColorRGBA) & 0xFF) / 255f;
            }
        }
    }
}
