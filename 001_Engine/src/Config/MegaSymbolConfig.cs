/*
 * Plain data holders for mega symbol settings. MegaSymbolConfig pairs a weighted list of symbol
 * names with a weighted list of sizes. No weighted pick happens in these types.
 */
using System.Collections.Generic;
using Excel;

namespace Engine.Config
{
    public class MegaSymbolData
    {
        public MegaSymbolData()
        {
        }

        public string Name
        {
            get;
            set;
        }

        public int Weight
        {
            get;
            set;
        }
    }

    public class MegaSymbolSizeData
    {
        public MegaSymbolSizeData()
        {
        }

        public int Size
        {
            get;
            set;
        }

        public int Weight
        {
            get;
            set;
        }
    }

    public class MegaSymbolConfig
    {
        public MegaSymbolConfig()
        {
        }

        /// <summary>
        /// Both lists stay null until assigned, because the constructor creates neither.
        /// </summary>
        public List<MegaSymbolData> SymbolData { get; set; }
        public List<MegaSymbolSizeData> SizeData { get; set; }
    }
}
