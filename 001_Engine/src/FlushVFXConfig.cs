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

        public FlushVFXConfig(Symbol symbol, string vfxResource, string sfxResource)
        {
            Symbol = symbol;
            VFXResource = vfxResource;
            SFXResource = sfxResource;
        }
    }
}
