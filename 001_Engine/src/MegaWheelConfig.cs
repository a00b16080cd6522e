using System.Collections.Generic;
using System.Data;
using System.IO;
using Excel;

namespace Engine
{
    /// <summary>
    /// The config required for the MegaWheel Extra Game.
    /// </summary>
    public class MegaWheelConfig : BonusBaseConfig
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Engine.MegaWheelConfig"/> class.
        /// </summary>
        public MegaWheelConfig()
        {
        }

        /// <summary>
        /// Give this to a player as their spin total resource.
        /// </summary>
        public static string WHEEL_TOTAL_SPIN_RESOURCE_NAME = "WheelTotalSpins";

        /// <summary>
        /// Give this resoruce to the player as a multiplier.
        /// </summary>
        public static string WHEEL_MULTIPLIER_RESOURCE_NAME = "WheelMultiplier";

        /// <summary>
        /// Gets the payouts for the slices of the wheel.
        /// </summary>
        public List<MegaWheelPayout> Payouts = new List<MegaWheelPayout>();

        /// <summary>
        /// The maximum number of times that the player can spin. 
        /// The actual number is determined by the Multiplier.
        /// </summary>
        public int SpinMax { get; set; }

        /// <summary>
        /// Retrieve a MegaWheelConfig from a file.
        /// </summary>
        /// <returns>The file.</returns>
        /// <param name="fileStream">File stream.</param>
        public static MegaWheelConfig FromFile(Stream fileStream)
        {
            // Only the "Machine" and "WheelLayout" sheets are read; any other sheet is skipped.
            MegaWheelConfig returnData = new MegaWheelConfig();
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    switch (excelReader.Name)
                    {
                    case "Machine":
                        returnData.PopulateMachineConfig(excelReader);
                        break;
                    case "WheelLayout":
                        returnData.PopulateWheelLayoutConfig(excelReader);
                        break;
                    }
                }
                while (excelReader.NextResult());
            }

            // A zero multiplier or spin total would void the result, so both fall back to 1.
            if (returnData.WheelMultiplier == 0)
            {
                returnData.WheelMultiplier = 1;
            }
            if (returnData.TotalSpins == 0)
            {
                returnData.TotalSpins = 1;
            }
            return returnData;
        }

        /// <summary>
        /// Fixed column positions in the WheelLayout sheet.
        /// </summary>
        static readonly Dictionary<string, int> wheelLayoutColumns = new Dictionary<string, int>()
        {
            {"Multiplier", 0},
            {"Weight", 1},
            {"TextColor", 2},
            {"WedgeColor", 3},
            {"JackpotType", 4},
        };

        /// <summary>
        /// The first row is a header. Rows with an empty Multiplier cell are skipped, so blank rows
        /// do not become slices.
        /// </summary>
        void PopulateWheelLayoutConfig(IExcelDataReader excelReader)
        {
            List<MegaWheelPayout> returnData = new List<MegaWheelPayout>();

            // Read the header row
            excelReader.Read();

            while (excelReader.Read())
            {
                if (excelReader.IsDBNull(wheelLayoutColumns["Multiplier"]))
                {
                    continue;
                }

                var payout = new MegaWheelPayout
                {
                    BetMultiplier = excelReader.GetDouble(wheelLayoutColumns["Multiplier"]),
                    Weight = excelReader.GetDouble(wheelLayoutColumns["Weight"]),
                    TextColor = excelReader.GetString(wheelLayoutColumns["TextColor"]),
                    WedgeColor = excelReader.GetString(wheelLayoutColumns["WedgeColor"]),
                    JackpotType = excelReader.GetString(wheelLayoutColumns["JackpotType"]),
                    SliceSize = 1,
                };
                returnData.Add(payout);
            }
            // Replaces the whole payout list at once, so a sheet with only a header leaves the
            // wheel empty.
            this.Payouts = returnData;
        }

        /// <summary>
        /// Checks if the wheel has a Jackpot.
        /// </summary>
        /// <returns><c>true</c> if has jackpot; otherwise, <c>false</c>.</returns>
        public bool HasJackpot()
        {
            // Only the exact string "GrandJackpot" counts; other jackpot types do not.
            bool hasJackpot = false;
            foreach (MegaWheelPayout payout in this.Payouts)
            {
                if (payout.JackpotType == "GrandJackpot")
                {
                    hasJackpot = true;
                    break;
                }
            }
            return hasJackpot;
        }
    }

    public class MegaWheelPayout : SpinningWheelSlice
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Engine.MegaWheelPayout"/> class.
        /// </summary>
        public MegaWheelPayout()
        {
        }

        /// <summary>
        /// The likelihood that this slice of the wheel is chosen
        /// </summary>
        public double Weight { get; set; }

        /// <summary>
        /// How much should the wheel increment the player's Payout
        /// </summary>
        public double BetMultiplier { get; set; }

        /// <summary>
        /// What color to use for the wheel Wedge
        /// </summary>
        public string WedgeColor { get; set; }

        /// <summary>
        /// What type of JackPot is associated withthis payout
        /// </summary>
        public string JackpotType { get; set; }

        public override string GetText()
        {
            return BetMultiplier.ToString();
        }
    }
}
