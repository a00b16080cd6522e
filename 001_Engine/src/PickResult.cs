namespace Engine
{
    /// <summary>
    /// One result a pick bonus can draw: the resource won, scaled by the bet when ScaleResult,
    /// and its weight in the draw.
    /// </summary>
    public class PickResult
    {
        public Resource UnscaledWin { get; set; }
        public bool ScaleResult { get; set; }
        public float Weight { get; set; }
    }
}
