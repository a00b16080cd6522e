using System.Text.RegularExpressions;
using Excel;

namespace Engine
{
    /// <summary>
    /// One row of a machine's SuperSymbol sheet: a symbol Size cells square that may cover part
    /// of the reel window. Where it lands and which symbol it shows come from the
    /// SuperSymbolPlacements and SuperSymbolWeights sheets.
    /// </summary>
    public class SuperSymbol
    {
        public int Size { get; set; }
        public WeightedMachineLayout ReelWeights { get; set; }
        public WeightedMachineLayout SymbolWeights { get; set; }

        /// <summary>
        /// Column A names the super symbol; its number is the size, read the way the placement
        /// and weight sheets read the names that point back to it ("Super2" or "2").
        /// </summary>
        public SuperSymbol(IExcelDataReader excelReader)
        {
            Size = int.Parse(Regex.Match(excelReader.GetString(0), @"\d+").Value);
        }
    }
}
