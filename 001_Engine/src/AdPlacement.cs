using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// Where an ad may show, from a bundle config's AdPlacements sheet for one platform, with the
    /// ad networks to ask in order.
    /// </summary>
    public class AdPlacement
    {
        public string Name { get; set; }
        public bool ShowToPayers { get; set; }
        public bool UseNetworkThrottle { get; set; }
        public bool IsActive { get; set; }
        public bool IsSale { get; set; }
        public string Group { get; set; }
        public string SaleCheck { get; set; }
        public List<string> Networks { get; set; }
    }

    /// <summary>
    /// The least time between two ads of one name.
    /// </summary>
    public class AdThrottle
    {
        public string Name { get; set; }
        public int ThrottleTime { get; set; }
    }
}
