using System.Collections.Generic;
using System.IO;
using Excel;
using GDK;

namespace Engine
{
    /// <summary>
    /// The wheel picker bonus: the Machine sheet and a Results sheet of the wheel's rewards
    /// (reward, weight).
    /// </summary>
    public class WheelPickerConfig : BonusBaseConfig
    {
        public List<WheelPickerResult> Results { get; private set; }

        public WheelPickerConfig(Stream fileStream)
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
            Results = new List<WheelPickerResult>();
            excelReader.Read(); // header
            while (excelReader.Read())
            {
                // blank lines at the end are a common slip
                if (excelReader.IsDBNull(0))
                {
                    continue;
                }
                Results.Add(new WheelPickerResult()
                {
                    Reward = excelReader.GetDouble(0),
                    Weight = excelReader.GetDouble(1)
                });
            }
        }
    }
}

namespace GDK
{
    /// <summary>
    /// A slice of the picker wheel: its reward and its weight in the draw.
    /// </summary>
    public class WheelPickerResult
    {
        public double Reward { get; set; }
        public double Weight { get; set; }
    }
}
