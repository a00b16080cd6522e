/*
 * Builds a money bags bonus config from a binary Excel workbook by dispatching each sheet by name.
 * The Machine sheet goes to the shared base config, Results to weighted prizes and BagValues to a
 * flat list of bag amounts. Sheets may come in any order, and sheets with other names are skipped.
 * A list whose sheet is absent stays null.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using Excel;

namespace Engine
{
    public class MoneyBagsConfig : BonusBaseConfig
    {
        /// <summary>
        /// Backing list for PossibleResults, which hands out this same list rather than a copy.
        /// </summary>
        List<MoneyBagsResult> results;
        public List<double> BagValues;

        static readonly Dictionary<string, int> resultColumns = new Dictionary<string, int>()
        {
            {"Prize", 0},
            {"Weight", 1},
        };

        public MoneyBagsConfig(Stream fileStream)
        {
            // The reader is disposed when parsing ends, even if a sheet throws.
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                // The reader starts on the first sheet, so the body runs once before NextResult
                // moves on. The loop ends after the last sheet.
                do
                {
                    switch (excelReader.Name)
                    {
                    case "Machine":
                        this.PopulateMachineConfig(excelReader);
                        break;
                    case "Results":
                        this.PopulateResults(excelReader);
                        break;
                    case "BagValues":
                        this.PopulateBags(excelReader);
                        break;
                    }
                }
                while (excelReader.NextResult());
            }
        }

        public List<MoneyBagsResult> PossibleResults
        {
            get
            {
                return results;
            }
        }

        public int NumPicks { get; set; }

        void PopulateResults(IExcelDataReader excelReader)
        {
            // Each Results sheet replaces any earlier list instead of appending to it.
            this.results = new List<MoneyBagsResult>();

            // Read the header row
            excelReader.Read();
            while (excelReader.Read())
            {
                // Rows with zero or negative weight are dropped. Weight is read as float and Prize
                // as double.
                if (excelReader.GetFloat(resultColumns["Weight"]) > 0)
                {
                    MoneyBagsResult result = new MoneyBagsResult
                    {
                        Prize = excelReader.GetDouble(resultColumns["Prize"]),
                        Weight = excelReader.GetFloat(resultColumns["Weight"]),
                    };
                    results.Add(result);
                }
            }
        }

        void PopulateBags(IExcelDataReader excelReader)
        {
            BagValues = new List<double>();
            // Read the header row
            excelReader.Read();
            while (excelReader.Read())
            {
                // Columns are scanned left to right, and the first value at or below zero ends
                // that row. A row of 5, 10, 0, 20 adds only 5 and 10. All rows feed one flat list.
                for (int i = 0; i < excelReader.FieldCount; i++)
                {
                    if (excelReader.GetDouble(i) <= 0)
                    {
                        break;
                    }
                    BagValues.Add(excelReader.GetDouble(i));
                }
            }
        }
    }

    /// <summary>
    /// One prize with its weight. PopulateResults only creates entries with positive weight.
    /// </summary>
    public class MoneyBagsResult
    {
        public double Prize;
        public float Weight;
    }
}
