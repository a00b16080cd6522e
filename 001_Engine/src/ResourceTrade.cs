using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// One row of a machine's ResourceTrades sheet: once the player holds SourceResource, it is
    /// traded for ResultResource.
    /// </summary>
    public class ResourceTrade
    {
        public Resource SourceResource { get; set; }
        public Resource ResultResource { get; set; }

        /// <summary>
        /// The changes the trade makes to the player's resources: the source taken, the result
        /// given.
        /// </summary>
        public List<Resource> GenerateTradeList()
        {
            return new List<Resource>()
            {
                new Resource() { Name = SourceResource.Name, Count = -SourceResource.Count },
                new Resource() { Name = ResultResource.Name, Count = ResultResource.Count }
            };
        }
    }

    /// <summary>
    /// One row of a machine's ConditionalResourceGrants sheet: when the player's SourceResource
    /// stands at exactly its count and the spin awards that resource, ResultResource is granted,
    /// scaled by the bet if Scaling.
    /// </summary>
    public class ConditionalResourceGrant
    {
        public Resource SourceResource { get; set; }
        public Resource ResultResource { get; set; }
        public bool Scaling { get; set; }
    }
}
