namespace Engine.Config
{
    /// <summary>
    /// One row of a machine's WildBurstOptions sheet: how many bursts a spin gets, by weight.
    /// </summary>
    public class WildBurstOption
    {
        public int Quantity { get; set; }
        public int Weight { get; set; }
    }

    /// <summary>
    /// A cell of a machine's WildBurstWeightLayout sheet: the weight of a burst starting at reel
    /// X, row Y.
    /// </summary>
    public class WildBurstPositionWeight
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Weight { get; set; }
    }
}

namespace Engine
{
    /// <summary>
    /// The cells a wild burst covers from its starting cell, Grid[x, y].
    /// </summary>
    public class WildBurstShape
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public bool[,] Grid { get; set; }
    }
}
