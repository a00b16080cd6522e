/*
 * Loads bundle-level game settings from a binary Excel workbook, one sheet at a time, into lists,
 * maps and experiment variant sets. The stream constructor walks every sheet and strips a trailing
 * variant digit or a "Holdout" suffix from its name. It then dispatches on the remaining base name
 * to a Populate method, which skips a header row and reads data rows. Variant sheets must arrive
 * in ascending order, because each variant is appended to its ExperimentalConfig at the position
 * given by its digit. Getters such as GetAdPlacements, GetGift and GetLobbyConfig read the
 * populated data afterwards, and the static CurrentPlatform is shared with BundleDescription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Excel;
using Engine.Config;
using System.Data;

namespace Engine
{
    public class BundleConfig : BaseConfig
    {
        #region Enums

        /// <summary>
        /// Process-wide platform that BundleDescription.LoadType uses to pick a per-platform
        /// override; nothing in this class assigns it, so callers set it before reading load types.
        /// </summary>
        public static Platform CurrentPlatform { get; set; }

        #endregion

        #region Properties

        #region Legacy support.

        public List<HighRollerConfig> HighRollerConfigs { get; set; }
        public List<LobbyConfig> Lobbies { get; set; }
        public Dictionary<string, int> ExperimentOverrides { get; set; }
        /// <summary>
        /// Filled from the "ExperimentSettings" sheet, one Experiment per data row, replacing any
        /// earlier list.
        /// </summary>
        public List<Experiment> Experiments { get; set; }
        /// <summary>
        /// Keyed by gift ID from the "Gifts" sheet; GetGift reads it with a fallback to the
        /// "Default" entry.
        /// </summary>
        public Dictionary<string, Resource> Gifts { get; set; }

        /// <summary>
        /// Reads through to the Current list of VIPLoungeConfigsVariants, whose entries come from
        /// sheets "VIPLounge", "VIPLounge1", "VIPLounge2" and so on.
        /// </summary>
        public List<VIPLoungeConfig> VIPLoungeConfigs
        {
            get { return VIPLoungeConfigsVariants.Current; }
        }
        public ExperimentalConfig<List<VIPLoungeConfig>> VIPLoungeConfigsVariants { get; set; }
        /// <summary>
        /// Set only from a sheet named "VIPLoungeHoldout", kept apart from the numbered variants.
        /// </summary>
        public List<VIPLoungeConfig> VIPLoungeConfigsHoldout { get; set; }
        public List<LobbyCardColor> LobbyCardColors{ get; set; }
        public List<LobbyCarouselItem> LobbyCarouselItems { get; set; }
        /// <summary>
        /// Reads through to WatchToEarnConfigVariants.Current, built from sheets "WatchToEarn",
        /// "WatchToEarn1" and onward.
        /// </summary>
        public WatchToEarnConfig WatchToEarnConfig
        {
            get { return WatchToEarnConfigVariants.Current; }
        }
        public ExperimentalConfig<WatchToEarnConfig> WatchToEarnConfigVariants { get; set; }
        /// <summary>
        /// Reads through to AdThrottleVariants.Current, built from sheets "AdThrottles",
        /// "AdThrottles1" and onward.
        /// </summary>
        public List<AdThrottle> AdThrottles
        {
            get { return AdThrottleVariants.Current; }
        }
        public ExperimentalConfig<List<AdThrottle>> AdThrottleVariants { get; set; }
        public int LobbyCardsVersion { get; set; }
        public int ConfigVersion { get; set; }

        #endregion

        #region Bundle Variants

        // A simple list of bundle descriptions is returned in the 
        // "Current" variant.  
        //
        // Here, every user in the same "experiment" will use the same
        // values for the duration of the experiment.
        //
        // All the other "variants" are used for dark launch configurations.
        // By default, the "current" variant will be used which matches
        // the in-app behavior.  In debug mode, other variants become
        // available.  Each list is stored independently.  How the user
        // is assigned to a particular variant is unimportant, they just
        // need to be consistent so the dark launch arrives correctly on
        // the server.
        //
        public List<BundleDescription> Bundles
        { 
            get { return BundleVariants.Current; }
        }
        public ExperimentalConfig<List<BundleDescription>> BundleVariants { get; set; }
        public List<BundleDescription> BundleHoldout { get; set; }
        public List<LobbyLayoutConfig> LobbyLayouts
        {
            get { return LobbyLayoutVariants.Current; }
        }
        public ExperimentalConfig<List<LobbyLayoutConfig>> LobbyLayoutVariants { get; set; }
        public List<LobbyLayoutConfig> LobbyLayoutHoldout { get; set; }

        #endregion

        /// <summary>
        /// Takes only the last character of the sheet name as the variant, so "VIPLounge1" gives 1,
        /// "VIPLounge" and "VIPLoungeHoldout" give 0 because the last letter is not a digit, and
        /// "AdThrottles12" gives 2. A trailing "0" also gives 0, which the caller treats as no
        /// variant, so "Gifts0" keeps its digit and matches no sheet case.
        /// </summary>
        private int TryParseSheetVariant(string sheetName)
        {
            string variantDigit = sheetName.Substring(sheetName.Length - 1);
            // not valid
            int i = 0;
            return Int32.TryParse(variantDigit, out i) ? i : 0;
        }
        /// <summary>
        /// Returns 1 only when the name is longer than seven characters and ends in "Holdout", so a
        /// sheet named exactly "Holdout" counts as 0 and stripping can never leave an empty name.
        /// </summary>
        private int TryParseHoldout(string sheetName)
        {
            int i = 0;
            if (sheetName.Length > 7)
            {
                // if we see Holdout then yes it counts
                string sheetTail = sheetName.Substring(sheetName.Length - 7);
                if (sheetTail == "Holdout")
                {
                    i = 1;
                }
            }
            return i;
        }
        #endregion

        // Constructors
        public BundleConfig()
        {
            this.Lobbies = new List<LobbyConfig>();
            this.HighRollerConfigs = new List<HighRollerConfig>();

            VIPLoungeConfigsVariants = new ExperimentalConfig<List<VIPLoungeConfig>>();
            AdThrottleVariants = new ExperimentalConfig<List<AdThrottle>>();
            WatchToEarnConfigVariants = new ExperimentalConfig<WatchToEarnConfig>();
        }

        /// <summary>
        /// Consumes the whole stream through a single reader, and the reader is disposed when
        /// parsing ends; sheets run in workbook order, which the variant order checks depend on.
        /// </summary>
        public BundleConfig(Stream fileStream) : this()
        {
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    string sheet = excelReader.Name;
                    // extract the sheet variant number
                    int variant = TryParseSheetVariant(excelReader.Name);
                    // For "VIPLounge2" the variant is 2 and the base name becomes "VIPLounge";
                    // with variant 0 the name is left untouched.
                    if(variant != 0)
                    {
                        sheet = sheet.Substring(0,sheet.Length - 1);
                    }
                    // extract the holdout variant too
                    int holdout = TryParseHoldout(excelReader.Name);
                    // For "VIPLoungeHoldout" the variant digit is 0 and the holdout flag is 1, so
                    // seven characters are removed to give "VIPLounge". A name such as
                    // "VIPLounge1Holdout" keeps its digit and becomes "VIPLounge1", which matches
                    // no case.
                    if (holdout != 0)
                    {
                        sheet = sheet.Substring(0, sheet.Length - 7);
                    }

                    // Base names not listed here are skipped silently, and the loop moves on to
                    // the next sheet.
                    switch (sheet)
                    {
                        case "HighRoller":
                            PopulateHighRollerConfig(excelReader);
                            break;
                        case "Lobbies":
                            PopulateLobbyConfig(excelReader);
                            break;
                        case "Config":
                            PopulateMachineConfig(excelReader);
                            break;
                        case "ExperimentSettings":
                            PopulateExperimentOverrides(excelReader);
                            break;
                        case "Gifts":
                            PopulateGifts(excelReader);
                            break;
                        case "VIPLounge":
                            PopulateVIPLoungeConfig(excelReader, variant, holdout);
                            break;
                        case "AdThrottles":
                            PopulateAdThrottles(excelReader, variant);
                            break;
                        case "AdPlacementsIOS":
                            PopulateAdPlacements(excelReader, Platform.IOS);
                            break;
                        case "AdPlacementsAndroid":
                            PopulateAdPlacements(excelReader, Platform.Android);
                            break;
                        case "AdPlacementsAmazon":
                            PopulateAdPlacements(excelReader, Platform.Amazon);
                            break;
                        case "AdPlacementsWeb":
                            PopulateAdPlacements(excelReader, Platform.Web);
                            break;
                        case "LobbyCardColors":
                            PopulateLobbyCardColors(excelReader);
                            break;
                        case "LobbyCarousel":
                            PopulateLobbyCarousel(excelReader);
                            break;
                        case "WatchToEarn":
                            PopulateWatchToEarn(excelReader, variant);
                            break;
                    }
                }
                while (excelReader.NextResult());
            }
        }
        #region Carousel
        
        /// <summary>
        /// Rebuilds LobbyCarouselItems from scratch. The first three columns are type, experiment
        /// and variant, and columns 3 to 6 are optional, depending on how wide the sheet is.
        /// </summary>
        private void PopulateLobbyCarousel(IExcelDataReader excelReader)
        {
            LobbyCarouselItems = new List<LobbyCarouselItem>();
            excelReader.Read(); // skip the top row which is field names
            // The width is taken once per sheet, so every row reads the same optional columns; a
            // four-column sheet fills only CarouselPrefab, and the rest stay null.
            int fieldCount = excelReader.FieldCount;
            while (excelReader.Read())
            {
                // a common mistake is accidentally adding blank lines to the end
                if (excelReader.IsDBNull(0))
                {
                    continue; // first column must be good
                }

                string carouselType = excelReader.GetString(0);            
                string experiment = excelReader.GetString(1);
                int variant = excelReader.GetInt32(2);
                // An empty variant cell becomes -1 whatever GetInt32 returned, which marks the
                // item as having no variant.
                if (excelReader.IsDBNull(2))
                {
                    variant = -1;
                }
                // A missing experiment name is stored as an empty string rather than null.
                if (experiment == null)
                {
                    experiment = String.Empty;
                }

                // optional fields
                string carouselPrefab = null;
                string carouselImage = null;
                string itemName = null;
                string friendlyName = null;
                
                if(fieldCount > 3)
                {
                    carouselPrefab = excelReader.GetString(3);
                    if(fieldCount > 4)
                    {
                        carouselImage = excelReader.GetString(4);
                    }
                    if(fieldCount > 5)
                    {
                        //item name
                        itemName = excelReader.GetString(5);
                        if(fieldCount > 6)
                        {
                            //friendly name:
                            friendlyName = excelReader.GetString(6);
                        }

                    }
                }
                
                try
                {
                    // Enum.Parse needs the exact, case-sensitive enum name, so a misspelled type
                    // throws; the catch logs it and drops only that row, and loading carries on.
                    CarouselType ct = (CarouselType) Enum.Parse(typeof(CarouselType), carouselType);

                    LobbyCarouselItems.Add(
                        new LobbyCarouselItem
                        {
                            CarouselType = ct,
                            Experiment = experiment,
                            Variant = variant,
                            CarouselPrefab = carouselPrefab,
                            CarouselImage = carouselImage,
                            ItemName = itemName,
                            FriendlyName = friendlyName
                        });
                }
                catch (Exception exc) {
                    Logger.Log("Unknown LobbyCarousel type " + carouselType + 
                               " found in bundles.bytes. See CarouselType enum for valid entries. \n" + exc.Message);
                }
            }
        }
        #endregion Carousel


        #region WatchToEarn
        /// <summary>
        /// Reads a fixed layout rather than looping over rows: a header row, then Reward, Cap and
        /// Cooldown on the next three rows, each value in column 1.
        /// </summary>
        private void PopulateWatchToEarn(IExcelDataReader excelReader, int variant)
        {
            WatchToEarnConfig config = new WatchToEarnConfig();

            // skip headers and go to "Reward"
            excelReader.Read();
            excelReader.Read();
            config.Reward = excelReader.GetInt32(1);
            // next line cap
            excelReader.Read();
            config.Cap = excelReader.GetInt32(1);
            // next line cooldown
            excelReader.Read();
            // The cell is read as whole hours, so a value of 4 gives a four-hour cooldown.
            config.Cooldown = new TimeSpan(excelReader.GetInt32(1),0,0);

            // Variant N is accepted only when N variants already exist. "WatchToEarn" (0) then
            // "WatchToEarn1" (1) passes, but a "WatchToEarn2" sheet placed before "WatchToEarn1"
            // finds a count of 1 and throws.
            if (WatchToEarnConfigVariants.ConfigData.Count != variant)
            {
                Logger.Log("Go into Bundle.bytes and make sure have tabs WatchToEarn WatchToEarn1 WatchToEarn2, etc in the *correct order* for however many you need.");
                throw new System.InvalidProgramException(
                    string.Format("WatchToEarn variant not in order in BundleConfig. Got {0} but expected {1}",
                                  variant, WatchToEarnConfigVariants.ConfigData.Count));
            }

            WatchToEarnConfigVariants.ConfigData.Add(config);
        }
        #endregion WatchToEarn

        #region LobbyCardColors

        /// <summary>
        /// Builds a new list from column 0 (machine name) and column 1 (hex colour), then replaces
        /// LobbyCardColors in one assignment.
        /// </summary>
        private void PopulateLobbyCardColors(IExcelDataReader excelReader)
        {
            List<LobbyCardColor> colors = new List<LobbyCardColor>();

            // discard first line
            excelReader.Read();

            while (excelReader.Read())
            {
                // a common mistake is accidentally adding blank lines to the end
                if (excelReader.IsDBNull(0))
                {
                    continue; // first column must be good
                }

                string machineName = excelReader.GetString(0);   
                string rgbaColor = excelReader.GetString(1);

                // Text that does not parse as base-16 leaves the colour at UInt32.MaxValue, i.e.
                // 0xFFFFFFFF. Valid text such as "FF0000FF" becomes 0xFF0000FF.
                uint colorRGBA = UInt32.MaxValue;
                try
                {
                    colorRGBA = Convert.ToUInt32(rgbaColor, 16);
                }
                catch
                { }

                // Rows are kept even when the colour failed to parse, so each non-blank machine
                // row produces one entry.
                colors.Add(new LobbyCardColor { MachineName = machineName, ColorRGBA = colorRGBA });
            }

            LobbyCardColors = colors;
        }
        #endregion LobbyCardColors


        #region AdPlacements

        /// <summary>
        /// Columns 0 to 6 are fixed placement fields, and every later column holds an ad network
        /// name.
        /// </summary>
        private void PopulateAdPlacements(IExcelDataReader excelReader, Platform platform)
        {
            List<AdPlacement> adPlacements = new List<AdPlacement>();
            
            // discard header row
            excelReader.Read();

            while (excelReader.Read())
            {
                List<string> networks = new List<string>();
                // Network columns run up to the sheet width, and blank cells are skipped, so
                // placements can list different numbers of networks.
                for (int i = 7; i < excelReader.FieldCount; i++)
                {
                    if (!string.IsNullOrEmpty(excelReader.GetString(i)))
                    {
                        networks.Add(excelReader.GetString(i));
                    }
                }

                AdPlacement placement = new AdPlacement
                {
                    Name = excelReader.GetString(0),
                    ShowToPayers = excelReader.GetBoolean(1),
                    UseNetworkThrottle = excelReader.GetBoolean(2),
                    IsActive = excelReader.GetBoolean(3),
                    IsSale = excelReader.GetBoolean(4),
                    Group = excelReader.GetString(5),
                    SaleCheck = excelReader.GetString(6),
                    Networks = networks
                };
                adPlacements.Add(placement);
            }

            // Each platform has its own sheet, and a later sheet for the same platform replaces
            // the earlier list rather than adding to it.
            mAdPlacementMap[platform] = adPlacements;
        }

        /// <summary>
        /// Filled only by PopulateAdPlacements and read only by GetAdPlacements, keyed by platform.
        /// </summary>
        private Dictionary<Platform, List<AdPlacement>> mAdPlacementMap = new Dictionary<Platform, List<AdPlacement>>();

        /// <summary>
        /// WebGL is served from the Web list. A platform with no sheet gets a fresh empty list,
        /// which is not stored in the map, so callers never receive null.
        /// </summary>
        public List<AdPlacement> GetAdPlacements(Platform platform)
        {
            // fall back to web ad support. in embbed, we want to deliver
            // ads from web configs.
            if (platform == Platform.WebGL)
                platform = Platform.Web;
            
            List<AdPlacement> adPlacements = null;
            mAdPlacementMap.TryGetValue(platform, out adPlacements);

            if (adPlacements == null)
            {
                adPlacements = new List<AdPlacement>();
            }
            return adPlacements;
        }
        #endregion AdPlacements


        #region AdThrottles

        /// <summary>
        /// Column 0 is the throttle name and column 1 its throttle time as an integer; the list is
        /// added as one variant.
        /// </summary>
        private void PopulateAdThrottles(IExcelDataReader excelReader, int variant)
        {
            List<AdThrottle> adThrottles = new List<AdThrottle>();

            // discard header row
            excelReader.Read();
            
            while (excelReader.Read())
            {
                AdThrottle adThrottle = new AdThrottle
                {
                    Name = excelReader.GetString(0),
                    ThrottleTime = excelReader.GetInt32(1)
                };

                adThrottles.Add(adThrottle);
            }                             
        
            // Same ordering rule as the other variant sheets: "AdThrottles1" must follow
            // "AdThrottles", or the count check throws.
            if (AdThrottleVariants.ConfigData.Count != variant)
            {
                Logger.Log("Go into Bundle.bytes and make sure have tabs AdThrottles AdThrottles1 AdThrottles2, etc in the *correct order* for however many you need.");
                throw new System.InvalidProgramException(
                    string.Format("AdThrottles variant not in order in BundleConfig. Got {0} but expected {1}",
                                  variant, AdThrottleVariants.ConfigData.Count));
            }

            AdThrottleVariants.ConfigData.Add(adThrottles);
        }
        #endregion


        #region ExperimentOverrides
        /// <summary>
        /// Each data row gives name, type and integer value in columns 0 to 2.
        /// </summary>
        private void PopulateExperimentOverrides(IExcelDataReader excelReader)
        {
            this.Experiments = new List<Experiment>();

            // skip column names
            excelReader.Read();


            while (excelReader.Read())
            {
                string name = excelReader.GetString(0);
                string type = excelReader.GetString(1);
                int value = excelReader.GetInt32(2);
                // A salt is read from column 3 only for rows whose type is exactly "Split"; every
                // other type keeps an empty salt.
                string salt = String.Empty;
                if (type == "Split")
                    salt = excelReader.GetString(3);

                this.Experiments.Add(new Experiment { Name = name, Type = type, Value = value, Salt = salt });
            }
        }
        #endregion

        #region Gifts

        /// <summary>
        /// Column 0 is the gift ID, column 1 the resource name and column 2 the amount, read as a
        /// double.
        /// </summary>
        private void PopulateGifts(IExcelDataReader excelReader)
        {
            Gifts = new Dictionary<string, Resource>();

            // skip column names
            excelReader.Read();

            while (excelReader.Read())
            {
               string giftID = excelReader.GetString(0);
                string resource = excelReader.GetString(1);
                double count = excelReader.GetDouble(2);

                // Assigning by key means a repeated gift ID keeps the last row.
                Gifts[giftID] = new Resource 
                { Name = resource, Count = count };
            }
        }

        /// <summary>
        /// An unknown ID falls back to the entry whose ID is "Default", so the sheet is expected to
        /// contain that row.
        /// </summary>
        public Resource GetGift(string ID)
        {
            if (Gifts.ContainsKey(ID))
            {
                return Gifts[ID];
            }
            
            return Gifts["Default"];
        }

        #endregion

        #region VIPLounge

        /// <summary>
        /// Rows with an empty first cell are skipped. The list goes either to the holdout slot or
        /// to the next variant position, depending on the sheet-name suffix.
        /// </summary>
        private void PopulateVIPLoungeConfig(IExcelDataReader excelReader, int variant, int holdout)
        {
            List<VIPLoungeConfig> configs = new List<VIPLoungeConfig>();

            // skip column names
            excelReader.Read();

            while (excelReader.Read())
            {
                if (excelReader.IsDBNull(0))
                {
                    continue;
                }

                VIPLoungeConfig config = new VIPLoungeConfig
                {
                    MachineName = excelReader.GetString(0),
                    UnlockTier = excelReader.GetInt32(1)
                };
                configs.Add(config);
            }

            // A holdout sheet bypasses the variant count check and simply replaces
            // VIPLoungeConfigsHoldout.
            if (holdout == 1)
            {
                VIPLoungeConfigsHoldout = configs;
            }
            else
            {
                // Numbered VIPLounge sheets must appear in order, "VIPLounge", "VIPLounge1" and so
                // on, matching the current variant count.
                if (VIPLoungeConfigsVariants.ConfigData.Count != variant)
                {
                    Logger.Log("Go into Bundle.bytes and make sure have tabs VIPLounge VIPLounge1 VIPLounge2, etc in the *correct order* for however many you need.");
                    throw new System.InvalidProgramException(
                        string.Format("VIPLounge variant not in order in BundleConfig. Got {0} but expected {1}",
                                      variant, VIPLoungeConfigsVariants.ConfigData.Count));
                }

                VIPLoungeConfigsVariants.ConfigData.Add(configs);
            }
        }
        #endregion

        #region LobbyGames

        /// <summary>
        /// Appends to the list created in the constructor instead of replacing it, so several
        /// HighRoller sheets add up.
        /// </summary>
        private void PopulateHighRollerConfig(IExcelDataReader excelReader)
        {
            // skip column names
            excelReader.Read();

            while (excelReader.Read())
            {
                HighRollerConfig highRollerConfig = new HighRollerConfig
                {
                    Id = excelReader.GetString(0),
                    FileName = excelReader.GetString(1),
                    CreditAmount = excelReader.GetInt64(2),
                };
                // Rows without a file name are dropped, so blank or placeholder rows do not
                // produce entries.
                if (!string.IsNullOrEmpty(highRollerConfig.FileName))
                {
                    HighRollerConfigs.Add(highRollerConfig);
                }
            }
        }

        /// <summary>
        /// Appends rows to Lobbies, then collapses the list to one entry per index in ascending
        /// order.
        /// </summary>
        private void PopulateLobbyConfig(IExcelDataReader excelReader)
        {
            // skip column names
            excelReader.Read();

            while (excelReader.Read())
            {
                LobbyConfig lobbyConfig = new LobbyConfig
                {
                    Index = excelReader.GetInt32(0),
                    Filename = excelReader.GetString(1),
                    IsRemote = excelReader.GetBoolean(2),
                    ScaleBackground = excelReader.GetBoolean(3),
                    Version = excelReader.GetInt32(4)
                };
                // Index 0 and negative indexes are discarded, and so are rows whose index cell
                // read as 0.
                if (lobbyConfig.Index > 0)
                {
                    Lobbies.Add(lobbyConfig);
                }
            }

            // Within each index group the row read last wins. Indexes read in the order 2, 1, 2
            // give [1, 2], with the second index-2 row kept.
            Lobbies = Lobbies.GroupBy(l => l.Index).Select(g => g.Last()).OrderBy(l => l.Index).ToList();
        }

        /// <summary>
        /// Returns the lobby with the matching index, or null when none matches or Lobbies is null.
        /// </summary>
        public LobbyConfig GetLobbyConfig(int lobbyIndex)
        {
            if (Lobbies == null)
            {
                return null;
            }
            return Lobbies.FirstOrDefault(l => l.Index == lobbyIndex);
        }

        /// <summary>
        /// Checks only the first entry, which after the sort in PopulateLobbyConfig is the lowest
        /// index; the two methods below follow the same rule with other file names.
        /// </summary>
        public bool IsFullLobby()
        {
            if (Lobbies == null || Lobbies.Count == 0)
            {
                return false;
            }

            return Lobbies[0].Filename == "LobbyFull.unity3d";
        }

        public bool IsOrthoLobby()
        {
            if (Lobbies == null || Lobbies.Count == 0)
            {
                return false;
            }

            return Lobbies[0].Filename == "LobbyOrtho.unity3d";
        }

        public bool IsOrthoLobbyBigCards()
        {
            if (Lobbies == null || Lobbies.Count == 0)
            {
                return false;
            }

            return Lobbies[0].Filename == "LobbyOrthoBigCards.unity3d";
        }        

        #endregion       
        #region Version

        /// <summary>
        /// Scans only the "Config" sheet, header row included, for a row whose column 0 is
        /// "ConfigVersion", and returns its column 1. Returns -1 when no such row exists; the
        /// stream is consumed either way.
        /// </summary>
        public static int FindVersionNumber(Stream fileStream)
        {
            // Reading from a binary Excel file ('97-2003 format; *.xls)
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    if (excelReader.Name == "Config")
                    {
                        while (excelReader.Read())
                        {
                            if (excelReader.GetString(0) == "ConfigVersion")
                            {
                                return excelReader.GetInt32(1);
                            }
                        }
                    }
                }
                while (excelReader.NextResult());
            }

            return -1;
        }

        #endregion

    }
}
