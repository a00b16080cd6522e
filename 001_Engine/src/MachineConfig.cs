/*
 * Reads machine and bonus-game settings from binary Excel workbooks and builds the right bonus
 * configuration subclass. The static peek methods scan every sheet for key rows without building a
 * config. LoadBonusConfigBasedOnName copies the workbook to a temporary file, opens it once to
 * peek at the MachineType, then opens it again to pass a fresh stream to
 * CreateBonusConfigBasedOnType. That method maps the type name to a subclass and fills in default
 * category, bet resource and auto-spin values.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

using Excel; // also known as ExcelLibrary

using System.Data;

namespace Engine 
{
    public class MachineConfig : BaseConfig
    {
        // types of machines
        public static string MACHINE_TYPE_SLOT_MACHINE = "Main";
        /// <summary>
        /// Shares the value "Main" with MACHINE_TYPE_SLOT_MACHINE, which PeekNameAndCategory uses
        /// as the fallback category.
        /// </summary>
        public static string MACHINE_TYPE_SINGLE_LINE = "Main";

        //bonus types
        public static string MACHINE_TYPE_BONUS = "Bonus";
        public static string MACHINE_TYPE_FREE_SPIN = "FreeSpin";

        //SlotMachineCreditBase ín editor uses these
        public String BetResource { get; set; }
        public string MachineCategory { get; set; }
        public int TotalPicks { get; set; }
        public int MinJumps { get; set; }
        public int MaxJumps { get; set; }

        public int WheelMultiplier { get; set; }
        public int TotalSpins { get; set; }
        public int BetCost { get; set; }

        //super scatter stuff is in wheel pick game...
        public Int32 SelectedResourceCount { get; set; }

        public bool TransitionAutoSpin { get; set; }

        public MachineConfig() : base()
        {
        }

        /// <summary>
        /// Checks every sheet, row by row, and returns column 1 of the first row whose column 0 is
        /// "MachineType", or null if none has it. Reading uses up the stream, so building a config
        /// afterwards needs a new stream.
        /// </summary>
        public static string PeekType(Stream fileStream)
        {
            // Reading from a binary Excel file ('97-2003 format; *.xls)
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    while (excelReader.Read())
                    {
                        if (!excelReader.IsDBNull(0)) // make sure we have a value in the first column
                        {
                            if (excelReader.GetString(0) == "MachineType")
                            {
                                return excelReader.GetString(1);
                            }
                        }
                    }
                }
                while (excelReader.NextResult());
                return null;
            }
        }

        /// <summary>
        /// Scans all rows of all sheets. A later matching row overwrites an earlier one, and Name
        /// is taken only from rows on the "Machine" sheet.
        /// </summary>
        public static BasicFeatureDetails PeekNameAndCategory(Stream fileStream)
        {
            BasicFeatureDetails basicFeatureDetails = new BasicFeatureDetails();
            // Reading from a binary Excel file ('97-2003 format; *.xls)
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    while (excelReader.Read())
                    {
                        if (excelReader.GetString(0) == "MachineCategory")
                        {
                            basicFeatureDetails.Category = excelReader.GetString(1);
                        }
                        else if (excelReader.GetString(0) == "MachineType")
                        {
                            basicFeatureDetails.Type = excelReader.GetString(1);
                        }
                        else if (excelReader.GetString(0) == "Name" && excelReader.Name == "Machine")
                        {
                            basicFeatureDetails.Name = excelReader.GetString(1);
                        }
                    }
                }
                while (excelReader.NextResult());
            }

            // A missing or empty category becomes "Main".
            if ((basicFeatureDetails.Category == null) || 
                (basicFeatureDetails.Category == String.Empty))
            {
                basicFeatureDetails.Category = MachineConfig.MACHINE_TYPE_SLOT_MACHINE;
            }
            return basicFeatureDetails;
        }

        /// <summary>
        /// A null or empty path returns null without touching the file system.
        /// </summary>
        public static MachineConfig LoadBonusConfigBasedOnName(string path)
        {
            MachineConfig bonusConfig = null;

            if (!string.IsNullOrEmpty(path))
            {
                // If we keep the FileStream open for the duration, we get an exception
                // if we want to read it twice (I haven't figured out how to prevent this,
                // so I used a temp file as a work-around)
                string tempPath = Path.GetTempFileName();
                File.Copy(path, tempPath, true);
                string type = null;
                using (FileStream fileStream = File.Open(tempPath, FileMode.Open, FileAccess.Read))
                {

                    type = MachineConfig.PeekType(fileStream);
                }

                // The configs read all they need while they are built, so the copy is closed and
                // deleted once they are.
                using (FileStream configStream = File.Open(tempPath, FileMode.Open, FileAccess.Read))
                {
                    bonusConfig = CreateBonusConfigBasedOnType(type, configStream);
                }
                // The temporary copy is deleted only after both streams are closed.
                File.Delete(tempPath);

                // A type that was found but has no matching subclass throws. A file with no
                // MachineType row returns null instead.
                if (type != null && bonusConfig == null)
                {
                    throw new Exception("Unknown BonusConfig type '"
                            + type + "'");
                }
            }
            return bonusConfig;
        }

        /// <summary>
        /// Maps the type string to a subclass, each built from the given stream. Unknown or null
        /// types return null before any defaults are applied.
        /// </summary>
        public static MachineConfig CreateBonusConfigBasedOnType(string type, Stream stream)
        {
            MachineConfig bonusConfig = null;
            
            // Tracks whether the ConsumeOne branch ran, so the auto-spin default below leaves its
            // false value alone.
            bool consumeOne = false;
            switch (type)
            {
                case "PickRandom":
                    bonusConfig = new PickRandomConfig(stream);
                    break;
                case "PickRandom2":
                    bonusConfig = new PickRandom2Config(stream);
                    break;
                case "PickIndependent":
                    bonusConfig = new PickIndependentConfig(stream);
                    break;
                case "TimedPick":
                    bonusConfig = new TimedPickConfig(stream);
                    break;
                case "PickN":
                    bonusConfig = new PickNConfig(stream);
                    break;
                case "DealNoDeal":
                    bonusConfig = new DealNoDealConfig(stream);
                    break;
                case "MoneyBags":
                    bonusConfig = new MoneyBagsConfig(stream);
                    break;
                case "FindPair":
                    bonusConfig = new FindPairConfig(stream);
                    break;
                case "HiLo":
                    bonusConfig = new HiLoConfig(stream);
                    break;
                case "Wheel":
                    bonusConfig = new WheelConfig(stream);
                    break;
                case "Pachinko":
                    bonusConfig = new PachinkoConfig(stream);
                    break;
                case "Pyramid":
                    bonusConfig = new PyramidProgressiveConfig(stream);
                    break;
                case "MegaWheel":
                    bonusConfig = MegaWheelConfig.FromFile(stream);
                    break;
                case "SimpleMemoryWheel":
                    bonusConfig = SimpleMemoryWheelConfig.FromFile(stream);
                    break;
                case "TripleWheel":
                    bonusConfig = TripleWheelConfig.FromFile(stream);
                    break;
                case "PreFSWheel":
                    bonusConfig = new PreFSWheelConfig(stream);
                    break;
                case "WheelPicker":
                    bonusConfig = new WheelPickerConfig(stream);
                    break;
                case "PickMatchThree":
                    bonusConfig = new PickMatchThreeBonusConfig(stream);
                    break;
                case "ConsumeOne":
                    bonusConfig = new ConsumeOneConfig(stream);
                    consumeOne = true;
                    bonusConfig.TransitionAutoSpin = false;
                    break;
                case "PrizeWalk59":
                    bonusConfig = new PrizeWalk59Config(stream);
                    break;
                case "AstroWheel70":
                    bonusConfig = AstroWheel70Config.FromFile(stream);
                    break;
            }

            if (bonusConfig == null)
            {
                return null;
            }

            //logically these should exist if we found a config
            if (bonusConfig.MachineCategory == null)
            {
                bonusConfig.MachineCategory = MACHINE_TYPE_BONUS;
            }

            if (bonusConfig.BetResource == null)
            {
                bonusConfig.BetResource = "Bonus"; //resource 
            }

            // Every type except ConsumeOne ends with TransitionAutoSpin set to true, replacing
            // whatever the constructor loaded; ConsumeOne is always false.
            if (consumeOne == false)
            {
                bonusConfig.TransitionAutoSpin = true;
            }
            return bonusConfig;
        }
    }
}
