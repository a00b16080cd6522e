using System.Collections.Generic;
using System.IO;
using Engine.Model.Common;
using Excel;

namespace Engine
{
    /// <summary>
    /// The pick bonus whose number of picks and each pick are drawn on their own: the Machine
    /// sheet, a Counts sheet (picks, weight) and a Results sheet (resource, amount, scale by bet,
    /// weight).
    /// </summary>
    public class PickIndependentConfig : BonusBaseConfig
    {
        public List<PickIndependentCount> PossibleCounts { get; private set; }
        public List<PickIndependentResult> PossibleResults { get; private set; }

        public PickIndependentConfig(Stream fileStream)
        {
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    switch (excelReader.Name)
                    {
                        case "Machine":
                            PopulateMachineConfig(excelReader);
                            break;
                        case "Counts":
                            PopulateCounts(excelReader);
                            break;
                        case "Results":
                            PopulateResults(excelReader);
                            break;
                    }
                }
                while (excelReader.NextResult());
            }
        }

        private void PopulateCounts(IExcelDataReader excelReader)
        {
            PossibleCounts = new List<PickIndependentCount>();
            excelReader.Read(); // header
            while (excelReader.Read())
            {
                // blank lines at the end are a common slip
                if (excelReader.IsDBNull(0))
                {
                    continue;
                }
                PossibleCounts.Add(new PickIndependentCount()
                {
                    Count = excelReader.GetInt32(0),
                    Weight = excelReader.GetFloat(1)
                });
            }
        }

        private void PopulateResults(IExcelDataReader excelReader)
        {
            PossibleResults = new List<PickIndependentResult>();
            excelReader.Read(); // header
            while (excelReader.Read())
            {
                if (excelReader.IsDBNull(0))
                {
                    continue;
                }
                PossibleResults.Add(new PickIndependentResult()
                {
                    UnscaledWin = new Resource()
                    {
                        Name = excelReader.GetString(0),
                        Count = excelReader.GetDouble(1)
                    },
                    ScaleResult = excelReader.GetBoolean(2),
                    Weight = excelReader.GetFloat(3)
                });
            }
        }
    }
}

namespace Engine.Model.Common
{
    /// <summary>
    /// A number of picks, with its weight in the draw.
    /// </summary>
    public class PickIndependentCount
    {
        public int Count { get; set; }
        public float Weight { get; set; }
    }

    /// <summary>
    /// One result of the independent pick bonus; each pick draws from all of them again.
    /// </summary>
    public class PickIndependentResult : PickResult
    {
    }
}
