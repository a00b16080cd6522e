using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// One row of a machine's FlushVFX sheet: the effect and sound played for a flush of Symbol.
    /// </summary>
    public class FlushVFXConfig
    {
        public Symbol Symbol { get; set; }
        public string VFXResource { get; set; }
        public string SFXResource { get; set; }

        /// <summary>
        /// What the last CalculateFlush found: the effect to spawn and the reels it covers.
        /// </summary>
        public FlushSpawnData FlushSpawnData { get; private set; }

        public FlushVFXConfig(Symbol symbol, string vfxResource, string sfxResource)
        {
            Symbol = symbol;
            VFXResource = vfxResource;
            SFXResource = sfxResource;
        }

        /// <summary>
        /// A flush is a reel whose rows all show Symbol (the payline's disabled cells left out).
        /// True when at least one reel flushes; FlushSpawnData then names those reels.
        /// </summary>
        public bool CalculateFlush(MachineSymbols symbols, int rowsPerReel, Payline payline)
        {
            List<int> reels = new List<int>();
            for (int x = 0; x < symbols.Count; x++)
            {
                bool flush = true;
                for (int y = 0; y < rowsPerReel && y < symbols[x].Count; y++)
                {
                    bool disabled = payline != null && payline.DisabledMask[x][y];
                    if (!disabled && symbols[x][y].Name != Symbol.Name)
                    {
                        flush = false;
                        break;
                    }
                }
                if (flush)
                {
                    reels.Add(x);
                }
            }

            FlushSpawnData = reels.Count > 0
                ? new FlushSpawnData { VFXResource = VFXResource, SFXResource = SFXResource, Reels = reels }
                : null;
            return FlushSpawnData != null;
        }
    }

    public class FlushSpawnData
    {
        public string VFXResource { get; set; }
        public string SFXResource { get; set; }
        public List<int> Reels { get; set; }
    }
}
