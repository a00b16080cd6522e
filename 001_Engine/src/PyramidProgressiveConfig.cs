using System.Collections.Generic;
using System.IO;
using Excel;

namespace Engine
{
    /// <summary>
    /// The pyramid pick bonus: the Machine sheet, and a Results sheet listing each row's picks
    /// (row, resource, amount, scale by bet, weight), row 1 being the row played first.
    /// </summary>
    public class PyramidProgressiveConfig : BonusBaseConfig
    {
        /// <summary>
        /// The picks of each row, PossibleResults[0] being row 1.
        /// </summary>
        public List<List<PyramidProgressiveResult>> PossibleResults { get; private set; }

        /// <summary>
        /// Picks needed on row 1 before its EndBonus or MoveUp may come up; one fewer on each row
        /// above.
        /// </summary>
        public int MinimumPicks { get; set; }

        /// <summary>
        /// Once the player's session count for that jackpot reaches this, the session is made to
        /// hit it.
        /// </summary>
        public int GrandJackpotBumper { get; set; }
        public int MajorJackpotBumper { get; set; }
        public int MiniJackpotBumper { get; set; }

        public PyramidProgressiveConfig(Stream fileStream)
        {
            PossibleResults = new List<List<PyramidProgressiveResult>>();
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    switch (excelReader.Name)
                    {
                        case "Machine":
                            PopulateMachineConfig(excelReader);
                            break;
                        case "Results":
                            PopulateResults(excelReader);
                            break;
                    }
                }
                while (excelReader.NextResult());
            }
        }

        private void PopulateResults(IExcelDataReader excelReader)
        {
            excelReader.Read(); // header
            while (excelReader.Read())
            {
                // blank lines at the end are a common slip
                if (excelReader.IsDBNull(0))
                {
                    continue;
                }
                int row = excelReader.GetInt32(0);
                while (PossibleResults.Count < row)
                {
                    PossibleResults.Add(new List<PyramidProgressiveResult>());
                }
                PossibleResults[row - 1].Add(new PyramidProgressiveResult()
                {
                    UnscaledWin = new Resource()
                    {
                        Name = excelReader.GetString(1),
                        Count = excelReader.GetDouble(2)
                    },
                    ScaleResult = excelReader.GetBoolean(3),
                    Weight = excelReader.GetFloat(4)
                });
            }
        }
    }

    /// <summary>
    /// One pick of a pyramid row: credits, a jackpot, MoveUp to the next row or EndBonus.
    /// </summary>
    public class PyramidProgressiveResult : PickResult
    {
    }
}
