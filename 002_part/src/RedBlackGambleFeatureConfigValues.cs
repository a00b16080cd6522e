using System.Collections.Generic;
using Excel;

namespace ZallaTix
{
    /// <summary>
    /// How many red/black gambles a player may open per daily-bonus period: per machine name, and
    /// the limit for the other machines under "Default". Read from the platform workbook's
    /// RedBlackGamble sheet: a header row, then Machine and MaxGamble columns.
    /// </summary>
    public static class RedBlackGambleFeatureConfigValues
    {
        public static int DefaultMaxGamble { get; set; }

        /// <summary>
        /// Null until the sheet is read.
        /// </summary>
        public static Dictionary<string, int> MachineSpecificMaxGamble { get; set; }

        public static void Populate(IExcelDataReader excelReader)
        {
            Dictionary<string, int> limits = new Dictionary<string, int>();
            // skip column names
            excelReader.Read();
            while (excelReader.Read())
            {
                limits[excelReader.GetString(0)] = excelReader.GetInt32(1);
            }

            int defaultLimit;
            DefaultMaxGamble = limits.TryGetValue("Default", out defaultLimit) ? defaultLimit : 0;
            MachineSpecificMaxGamble = limits;
        }
    }
}
