namespace Engine
{
    /// <summary>
    /// A named amount the user holds or wins: credits, experience, bonus tokens, flags.
    /// </summary>
    public class Resource
    {
        public string Name { get; set; }
        public double Count { get; set; }

        public Resource()
        {
        }

        public Resource DeepCopy()
        {
            return (Resource)MemberwiseClone();
        }
    }

    /// <summary>
    /// A resource with a selection weight, drawn by ResourceEx.PickRandom.
    /// </summary>
    public class WeightedResource : Resource
    {
        public double Weight { get; set; }
    }
}
