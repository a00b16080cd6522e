using System.Collections.Generic;
using System.IO;
using Excel;

namespace Engine
{
    /// <summary>
    /// The AstroWheel70 bonus: the Machine sheet and a sheet per wheel, named "Wheel" and its
    /// number and in play order, listing its stops (win type, bet multiplier, weight).
    /// </summary>
    public class AstroWheel70Config : BonusBaseConfig
    {
        public List<AstroWheel70WheelConfig> Wheels { get; private set; }

        public AstroWheel70Config()
        {
            Wheels = new List<AstroWheel70WheelConfig>();
        }

        public static AstroWheel70Config FromFile(Stream fileStream)
        {
            var config = new AstroWheel70Config();
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    if (excelReader.Name == "Machine")
                    {
                        config.PopulateMachineConfig(excelReader);
                    }
                    else if (excelReader.Name.StartsWith("Wheel"))
                    {
                        config.Wheels.Add(ReadWheel(excelReader));
                    }
                }
                while (excelReader.NextResult());
            }
            return config;
        }

        private static AstroWheel70WheelConfig ReadWheel(IExcelDataReader excelReader)
        {
            var wheel = new AstroWheel70WheelConfig();
            excelReader.Read(); // header
            while (excelReader.Read())
            {
                // blank lines at the end are a common slip
                if (excelReader.IsDBNull(0))
                {
                    continue;
                }
                wheel.Payouts.Add(new AstroWheel70PayoutConfig()
                {
                    WinType = excelReader.GetString(0),
                    BetMultiplier = excelReader.GetDouble(1),
                    Weight = excelReader.GetDouble(2)
                });
            }
            return wheel;
        }
    }

    /// <summary>
    /// The stops of one wheel, in wheel order.
    /// </summary>
    public class AstroWheel70WheelConfig
    {
        public List<AstroWheel70PayoutConfig> Payouts { get; private set; }

        public AstroWheel70WheelConfig()
        {
            Payouts = new List<AstroWheel70PayoutConfig>();
        }
    }

    /// <summary>
    /// A wheel stop: "CreditsBase", "CreditsMultiplier", "Respin", "Bonus" or "Jackpot", paying
    /// BetMultiplier times the bet, with its weight in the draw.
    /// </summary>
    public class AstroWheel70PayoutConfig
    {
        public string WinType { get; set; }
        public double BetMultiplier { get; set; }
        public double Weight { get; set; }
    }
}
