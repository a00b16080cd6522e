using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// What a spin's anticipation found: the reels to spin longer, the landed cells that raised
    /// it, the super symbols anticipated, and the sounds to play.
    /// </summary>
    public class AnticipationResults
    {
        public List<int> Reels { get; set; }
        public List<Point2> Symbols { get; set; }
        public List<SuperSymbolAnticipationResult> SuperSymbols { get; set; }
        public string HitSound { get; set; }
        public string MatchSound { get; set; }

        /// <summary>
        /// The hit sound of each reel, by reel index (null where nothing landed).
        /// </summary>
        public List<string> PerReelHitSounds { get; set; }

        /// <summary>
        /// The least RequiredSymbolCountForVFX of the machine's anticipations; 999 when none.
        /// </summary>
        public int RequiredSymbolCountForVFX { get; set; }
    }

    public class SuperSymbolAnticipationResult
    {
        public Symbol Symbol { get; set; }
        public int ReelIndex { get; set; }
        public int Size { get; set; }
    }

    /// <summary>
    /// The hype a spin plays.
    /// </summary>
    public class HypeResults
    {
        public List<Symbol> Symbols { get; set; }
        public float HypeSeconds { get; set; }
        public string HitSound { get; set; }
        public string HypeType { get; set; }
        public List<bool> ReelHypes { get; set; }
    }

    public class FlushVFXResult
    {
        public FlushSpawnData FlushSpawnData { get; set; }
    }
}
