using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using Excel; // also known as ExcelLibrary

using System.Data;

namespace Engine
{
    public class DoubleWheelConfig : PurchaseSweetenerBaseConfig
    {
        // double pays
        public List<DoubleWheelPayout> Payouts = new List<DoubleWheelPayout>();

        // multiplier
        public List<DoubleWheelMultiplier> Multipliers = new List<DoubleWheelMultiplier>();
        

        public DoubleWheelConfig()
            : base()
        {
        }

        /// <summary>
        /// Loads the "Machine", "Wheel1" and "Wheel2" sheets; any other sheet is ignored. A missing
        /// wheel sheet leaves that list empty.
        /// </summary>
        public static DoubleWheelConfig FromFile(Stream fileStream)
        {
            DoubleWheelConfig wheelConfig = new DoubleWheelConfig();

            // Reading from a binary Excel file ('97-2003 format; *.xls)
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    switch (excelReader.Name)
                    {
                        case "Machine":
                            wheelConfig.PopulateMachineConfig(excelReader);
                            break;
                        case "Wheel1":
                            wheelConfig.PopulateWheelLayoutConfig(excelReader);
                            break;
                        case "Wheel2":
                            wheelConfig.PopulateMultiplierWheelLayoutConfig(excelReader);
                            break;
                    }
                }
                while (excelReader.NextResult());
            }
            return wheelConfig;
        }

        private void PopulateWheelLayoutConfig(IExcelDataReader excelReader)
        {
            List<DoubleWheelPayout> awards = new List<DoubleWheelPayout>();
            excelReader.Read(); // skip the top row which is field names
            while (excelReader.Read())
            {
                // a common mistake is accidentally adding blank lines to the end
                if (excelReader.IsDBNull(0))
                {
                    continue; // first column must be good
                }

                // Weight and SliceSize are kept as read; nothing here checks that they sum to any
                // total.
                awards.Add(new DoubleWheelPayout
                {
                    Resource = excelReader.GetString(0),
                    Amount = excelReader.GetDouble(1),
                    Weight = excelReader.GetDouble(2),
                    TextColor = excelReader.GetString(3),
                    SliceSize = excelReader.GetDouble(4)
                });
            }
            Payouts = awards;
        }

        private void PopulateMultiplierWheelLayoutConfig(IExcelDataReader excelReader)
        {
            List<DoubleWheelMultiplier> multipliers = new List<DoubleWheelMultiplier>();
            excelReader.Read(); // skip the top row which is field names
            while (excelReader.Read())
            {
                // a common mistake is accidentally adding blank lines to the end
                if (excelReader.IsDBNull(0))
                {
                    continue; // first column must be good
                }

                // The multiplier wheel has no resource column, so its columns shift left by one
                // compared with Wheel1.
                multipliers.Add(new DoubleWheelMultiplier
                {
                    Multiplier = excelReader.GetDouble(0),
                    Weight = excelReader.GetDouble(1),
                    TextColor = excelReader.GetString(2),
                    SliceSize = excelReader.GetDouble(3)
                });
            }
            Multipliers = multipliers;
        }
    }
}
