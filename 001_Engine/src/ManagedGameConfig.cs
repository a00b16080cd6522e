using System.Collections.Generic;
using System.Data;
using Excel;
using System.IO;


namespace Engine
{
    /// <summary>
    /// Reads the machine manifest sheet that lists each machine's config file names.
    /// </summary>
    public class MachineManifestConfig : BaseConfig
    {
        public MachineManifestConfig()
        {
        }

        public MachineManifestConfig(Stream fileStream)
        {
            // Walks every sheet in the workbook; only the one named "Manifest" is read, and any
            // other sheet is skipped.
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    switch (excelReader.Name)
                    {
                    case "Manifest":
                        this.PopulateBundles(excelReader);
                        break;
                    }
                }
                while (excelReader.NextResult());
            }
        }

        public List<MachineManifestEntry> Manifest { get; set; }

        /// <summary>
        /// Fixed column positions, so reordering columns in the sheet changes which field each
        /// value lands in.
        /// </summary>
        readonly static Dictionary<string, int> Columns = new Dictionary<string, int>()
        {
            {"Name", 0}, 
            {"SlotConfig", 1}, 
            {"FreeSpinConfig", 2}, 
            {"BonusConfig", 3}
        };

        /// <summary>
        /// Replaces any earlier manifest. The first row is a header and is skipped.
        /// </summary>
        private void PopulateBundles(IExcelDataReader excelReader)
        {
            this.Manifest = new List<MachineManifestEntry>();

            // Read the header row
            excelReader.Read();

            while (excelReader.Read())
            {
                MachineManifestEntry entry = new MachineManifestEntry
                {
                    MachineName = excelReader.GetString(Columns["Name"]),
                    SlotConfig = excelReader.GetString(Columns["SlotConfig"]),
                    FreeSpinConfig = excelReader.GetString(Columns["FreeSpinConfig"]),
                    BonusConfig = excelReader.GetString(Columns["BonusConfig"]),
                };
                this.Manifest.Add(entry);
            }
        }
    }

    public class MachineManifestEntry
    {
        public MachineManifestEntry()
        {
        }

        public string MachineName
        {
            get;
            set;
        }

        public string SlotConfig
        {
            get;
            set;
        }

        public string FreeSpinConfig
        {
            get;
            set;
        }

        public string BonusConfig
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Tunable game settings. The constructor sets defaults that differ from zero or false.
    /// </summary>
    public class ManagedGameConfig : BaseConfig
    {
        public ManagedGameConfig()
        {
            ShowDiamondTooltip = true;
            // -1 is the default value for the survey reward when the sheet gives none.
            NPSSurveyReward = -1;
        }

        public string StartingBet
        {
            get;
            set;
        }

        public string StartingBet1
        {
            get;
            set;
        }

        public string StartingBet0
        {
            get;
            set;
        }

        public double LFBM0
        {
            get;
            set;
        }

        public double LFBA0
        {
            get;
            set;
        }

        public double LFBM1
        {
            get;
            set;
        }

        public double LFBA1
        {
            get;
            set;
        }

        public int ConfigVersion
        {
            get;
            set;
        }

        public double ManagedAnyWinThreshold
        {
            get;
            set;
        }

        public double ManagedBigWinThreshold
        {
            get;
            set;
        }

        public double ManagedBonusThreshold
        {
            get;
            set;
        }

        public double ManagedFreeSpinThreshold
        {
            get;
            set;
        }

        public double ManagedDownIncrement
        {
            get;
            set;
        }

        public double ManagedNeutralIncrement
        {
            get;
            set;
        }

        public double ManagedUpIncrement
        {
            get;
            set;
        }

        public double ManagedGraceDays
        {
            get;
            set;
        }

        public double ManagedUpperBandThreshold
        {
            get;
            set;
        }

        public double ManagedLowerBandThreshold
        {
            get;
            set;
        }

        public double ManagedUpperBandDailyBump
        {
            get;
            set;
        }

        public double ManagedUpperBandDailyBumpTime
        {
            get;
            set;
        }

        public double ManagedEpicWinStartValue
        {
            get;
            set;
        }

        public double ManagedBonusStartValue
        {
            get;
            set;
        }

        public double ManagedFreeSpinStartValue
        {
            get;
            set;
        }

        public double DailyBonusFrequency
        {
            get;
            set;
        }

        public string DailyBonusType
        {
            get;
            set;
        }

        public bool ShowDiamondTooltip
        {
            get;
            set;
        }

        public double NPSSurveyReward
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the credit roll up exponent.
        /// </summary>
        /// <value>
        /// The roll up for 10k credits is 1 second. If the Exponent = 0.5, the roll up of 1m credits is 10 seconds
        /// </value>
        public double CreditRollupExponent { get; set; }

        /// <summary>
        /// Gets or sets the daily challenge prize.
        /// </summary>
        /// <value>
        /// The daily challenge prize.
        /// </value>
        public double DailyChallengePrize { get; set; }

        /// <summary>
        /// Gets or sets the required number of wins that the user must get to claim the reward, such as 5 bigwins.
        /// </summary>
        /// <value>
        /// The length of the daily challenge.
        /// </value>
        public int DailyChallengeRequiredNum { get; set; }

        /// <summary>
        /// These are the valid names for the DailyBonusType
        /// </summary>
        public const string DAILY_BONUS_TYPE_COINS = "CollectCoin";
        /// <summary>
        /// DailyBonusType is expected to hold one of these values.
        /// </summary>
        public const string DAILY_BONUS_TYPE_WHEEL = "Wheel";

        /// <summary>
        /// These are the valid name for the MachineUIType
        /// </summary>
        public const string MACHINE_UI_NAME = "MachineSpecificUI";
        public const string MACHINE_UI_TYPE_DEFAULT = "Default";
        public const string MACHINE_UI_TYPE_CLASSIC = "Classic";

        /// <summary>
        /// Gets or sets a string that describes which custom UI can be used for the machine
        /// </summary>
        public string MachineUIType { get; set; }

        /// <summary>
        /// If true, experience is not rewarded for spins
        /// </summary>
        public bool NoExpOnSpin { get; set; }
    }
}
