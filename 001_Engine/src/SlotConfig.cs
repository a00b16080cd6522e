/*
 * Builds a slot machine's whole configuration by reading every sheet of a binary spreadsheet
 * workbook through IExcelDataReader. Each sheet is dispatched by name to a Populate method that
 * fills a property, a list or a per-variant ExperimentalConfig container. A trailing digit on a
 * sheet name selects a numbered variant, and variant-aware loaders throw unless sheets of one kind
 * arrive as 0, 1, 2 in order. Loaders rely on earlier sheets, so the Machine sheet (reel count,
 * rows, payline mode) and the Symbols sheets must precede the sheets that size grids by reel or
 * look up symbols by name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Excel;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using Engine.Config;

namespace Engine
{
    /// <summary>
    /// Adds the slot-specific settings and sheet loaders to MachineConfig. The stream constructor
    /// is the loading path. The protected parameterless constructor only sets defaults and leaves
    /// symbolBG, Bets and most plain lists null.
    /// </summary>
    public class SlotConfig : MachineConfig
    {
        /// <summary>
        /// Holds the list built by the last SuperSymbol sheet. The same list object is also
        /// appended to SuperSymbolVariants, and the placement and weight sheets fill it in place
        /// through that container.
        /// </summary>
        private List<SuperSymbol> superSymbols;
        /// <summary>
        /// Filled from the Machine sheet's SymbolBG row by CheckForSpecialConfigEntry. Only the
        /// stream constructor creates the list, so it is null on an instance built with the
        /// parameterless constructor alone.
        /// </summary>
        protected List<string> symbolBG;
        /// <summary>
        /// Holds the payout list built by the last Rewards sheet. The same list is appended to
        /// PayoutVariants, which is what the Payouts getter reads.
        /// </summary>
        private List<Payout> payouts;

        /// <summary>
        /// These public lists stay null until their sheet is read. Each Populate method assigns a
        /// fresh list instead of appending, so when a sheet name repeats, the last one read wins.
        /// SpinResultWeights comes from Managed and ChainConfigs from Chains.
        /// </summary>
        public List<SpinResultWeights> SpinResultWeights;
        public List<WeightedResource> ChanceOfResourceGrant;
        public List<WeightedResource> ResourceGrantLootTable;
        public List<ResourceTrade> ResourceTrades;
        public List<ConditionalResourceGrant> ConditionalGrants;
        public List<ChainLayout> ChainConfigs;

        /// <summary>
        /// Each ExperimentalConfig keeps one entry per sheet variant in ConfigData, at the index
        /// equal to the variant number. The getters further down return its Current entry rather
        /// than a variant chosen here.
        /// </summary>
        public Config.ExperimentalConfig<List<Symbol>> SymbolVariants = new Config.ExperimentalConfig<List<Symbol>>();
        public Config.ExperimentalConfig<List<SuperSymbol>> SuperSymbolVariants = new Config.ExperimentalConfig<List<SuperSymbol>>();
        public Config.ExperimentalConfig<WeightedMachineLayout> LayoutVariants = new Config.ExperimentalConfig<WeightedMachineLayout>();

        /// <summary>
        /// Rebuilt from scratch by every MechanicWeights sheet and then appended to
        /// MechanicWeightVariants. The MechanicWeights property reads the variant container, not
        /// this field.
        /// </summary>
        private WeightedMachineLayout mechanicWeights = new WeightedMachineLayout();
        public Config.ExperimentalConfig<WeightedMachineLayout> MechanicWeightVariants = new Config.ExperimentalConfig<WeightedMachineLayout>();

        public Config.ExperimentalConfig<List<Payline>> PaylineVariants = new Config.ExperimentalConfig<List<Payline>>();
        public Config.ExperimentalConfig<List<Payout>> PayoutVariants = new Config.ExperimentalConfig<List<Payout>>();
        public Config.ExperimentalConfig<List<string>> SpecialSymbolVariants = new Config.ExperimentalConfig<List<string>>();
        public Config.ExperimentalConfig<List<string>> TallSymbolVariants = new Config.ExperimentalConfig<List<string>>();
        /// <summary>
        /// One list of seeds per Seeds sheet variant. A sheet whose first cell reads IGNORE still
        /// adds an entry, but that entry is an empty list.
        /// </summary>
        public Config.ExperimentalConfig<List<uint>> SeedConfigVariants = new Config.ExperimentalConfig<List<uint>>();
        public Config.ExperimentalConfig<List<WildBurstOption>> WildBurstOptionsVariants = new Config.ExperimentalConfig<List<WildBurstOption>>();
        public Config.ExperimentalConfig<WildBurstShape> WildBurstShapeVariants = new Config.ExperimentalConfig<WildBurstShape>();
        public Config.ExperimentalConfig<List<WildBurstPositionWeight>> WildBurstPositionWeightsVariants = new Config.ExperimentalConfig<List<WildBurstPositionWeight>>();

        public string Name { get; set; }
        public int MinLevel { get; set; }
        public double MinBet { get; set; }
        public bool ScalingBet { get; set; }
        public bool AutoSpin { get; set; }
        public string StickyPattern { get; set; }
        public string StickyClearPattern { get; set; }
        public bool StickyWinningReset { get; set; }
        public string ExpandingWild { get; set; }
        public string FTUEBonusType { get; set; }
        /// <summary>
        /// The value "All" makes CheckPaylineLayout generate every row combination as a payline,
        /// unless WaysPay is set. It also makes the constructor skip any PayLines sheet.
        /// </summary>
        public string PaylineLayout { get; set; }
        public string PayoutType { get; set; }
        /// <summary>
        /// When true, CheckPaylineLayout generates no paylines even if PaylineLayout is "All".
        /// </summary>
        public bool WaysPay { get; set; }
        public bool HiddenReels { get; set; }
        public string IndividualReelHeights { get; set; }
        public bool HighRoller { get; set; }
        public bool GrantMachineXP { get; set; }
        public int MachineRarity { get; set; }
        /// <summary>
        /// IsManaged compares this with "Managed" exactly, so any other spelling or casing counts
        /// as not managed.
        /// </summary>
        public string BalanceType { get; set; }
        public double HelpDialogMultiplier { get; set; }
        public bool DisableWildOnlyPayouts { get; set; }
        public bool DisableDragSpin { get; set; }
        public bool StackableMultipliers { get; set; }
        /// <summary>
        /// Defaults to 1 in the stream constructor before any sheet is read, so a Machine sheet
        /// without this key leaves it at 1.
        /// </summary>
        public int ModulusAlignedSwaps { get; set; }
        public bool FullStopOnSpinClick { get; set; }
        public bool ClassicSlotsLayout { get; set; }
        public bool StopMusicBeforeFinalReel { get; set; }
        public bool HasCustomInfoDialog { get; set; }
        public bool ShowRespinCounter { get; set; }
        public bool DisableDimming { get; set; }
        public bool DisableSpinBlur { get; set; }
        public string SymbolCallout { get; set; }
        public float SymbolCalloutDelay { get; set; }
        public string MachineUIType { get; set; }
        /// <summary>
        /// The stream constructor starts this at Multiply. After the Machine sheet,
        /// CheckMachineConfig may derive it from StackableMultipliers instead.
        /// </summary>
        public WildMultiplierType WildBehavior { get; set; }
        public float SyncHiddenDuration { get; set; }
        public int MachineVariants { get; set; }
        public double CreditRollupExponent { get; set; }

        // Big Win Override Params
        public double BigWinThreshold { get; set; }
        public double MegaWinThreshold { get; set; }
        public double UltraWinThreshold { get; set; }

        public float BigWinDurationOverride { get; set; }
        public float MegaWinDurationOverride { get; set; }
        public float UltraWinDurationOverride { get; set; }

        public bool QuickBigWinAnimation { get; set; }
        public bool SpinMusicInstantStop { get; set; }
        public bool AutoSpinMusicStop { get; set; }
        public bool DisableExpDoobers { get; set; }
        public bool GlobalAnimationSync { get; set; }

        /// <summary>
        /// ReelCount and VisibleSymbolsPerReel come from the Machine sheet. They size every reel
        /// and row loop in the reel, payline, chain, mechanic and super symbol loaders, so those
        /// sheets depend on the Machine sheet being read first.
        /// </summary>
        public int ReelCount { get; set; }
        public int VisibleSymbolsPerReel { get; set; }
        public string MachineType { get; set; }
        public string ReelStartPositions { get; set; }
        public string BackgroundScene { get; set; }
        public string ForegroundUISet { get; set; }
        public string BackgroundAudio { get; set; }
        public string SpinPattern { get; set; }
        /// <summary>
        /// Defaults to 1 in the stream constructor, so a Machine sheet that omits it never leaves
        /// it at zero.
        /// </summary>
        public int ManagedFreespinBucketDivisor { get; set; }
        public float SpinTimeBeforeFirstStop { get; set; }
        public float SpinTimeBetweenEachStop { get; set; }
        public float AccelerationTime { get; set; }
        public float DecelerationTime { get; set; }
        public float SpinningSpeed { get; set; }
        public string SpinSound { get; set; }
        public string StopSound { get; set; }
        public bool AvoidEdgeWilds { get; set; }

        // Stop Bounce
        public float StopBounceDistance { get; set; }
        public float StopBounceDownTime { get; set; }
        public float StopBounceUpTime { get; set; }

        public string AnticipationSpinSound { get; set; }
        public float AnticiationSpinTimeBetweenEachStop { get; set; }
        public float AnticipationDecelerationTime { get; set; }
        public float AnticipationSpinningSpeed { get; set; }
        public bool AnticipationSpinDisabled { get; set; }
        public string FreespinTransition { get; set; }

        public double ManagedAnyWinThreshold { get; set; }
        public double ManagedBigWinThreshold { get; set; }
        public double ManagedBonusThreshold { get; set; }
        public double ManagedFreeSpinThreshold { get; set; }
        public double ManagedDownIncrement { get; set; }
        public double ManagedNeutralIncrement { get; set; }
        public double ManagedUpIncrement { get; set; }

        /// <summary>
        /// Like the other wrapper getters below, this returns the Current entry of its variant
        /// container. It never reads the workbook itself.
        /// </summary>
        public List<Hype> Hype
        {
            get { return HypeVariant.Current; }
        }

        /// <summary>
        /// Created in the protected constructor, unlike the containers that are initialised inline.
        /// Both constructors therefore leave it non-null before the Hype sheet appends to its
        /// ConfigData.
        /// </summary>
        public Config.ExperimentalConfig<List<Hype>> HypeVariant { get; set; }

        public List<FlushVFXConfig> FlushVFXConfigs
        {
            get { return FlushVFXConfigVariant.Current; }
        }
        public Config.ExperimentalConfig<List<FlushVFXConfig>> FlushVFXConfigVariant { get; set; }

        public List<MachineProgressionConfig> MachineProgressionConfigs
        {
            get { return MachineProgressionConfigVariant.Current; }
        }
        public Config.ExperimentalConfig<List<MachineProgressionConfig>> MachineProgressionConfigVariant { get; set; }

        public List<MultiScatterJackpotConfig> MultiScatterJackpotConfigs
        {
            get { return MultiScatterJackpotConfigVariant.Current; }
        }
        public Config.ExperimentalConfig<List<MultiScatterJackpotConfig>> MultiScatterJackpotConfigVariant { get; set; }

        public List<RacingConfig> RacingConfigs
        {
            get { return RacingConfigVariant.Current; }
        }
        public Config.ExperimentalConfig<List<RacingConfig>> RacingConfigVariant { get; set; }

        public List<Symbol> Symbols
        {
            get { return SymbolVariants.Current; }
        }

        /// <summary>
        /// Starts as an empty list and is not variant-keyed. Each Mystery sheet replaces it
        /// entirely, even though the sheet's variant picks which symbol set validates the names.
        /// </summary>
        public List<MysterySymbolConfig> MysterySymbolConfigs { get; set; }

        public List<LockedReelsConfig> LockedReelsConfigs
        {
            get { return LockedReelsVariant.Current; }
        }
        public Config.ExperimentalConfig<List<LockedReelsConfig>> LockedReelsVariant { get; set; }

        public List<LockedReelsMultiplierConfig> LockedReelsMultiplierConfigs
        {
            get { return LockedReelsMultiplierConfigsVariant.Current; }
        }
        public Config.ExperimentalConfig<List<LockedReelsMultiplierConfig>> LockedReelsMultiplierConfigsVariant { get; set; }

        /// <summary>
        /// Created on demand by whichever of the MegaSymbolWeights or MegaSymbolSizeWeights sheets
        /// comes first. Both sheets append into this one object.
        /// </summary>
        public MegaSymbolConfig MegaSymbolConfig;
        /// <summary>
        /// Created on demand by either hidden-reel sheet. HiddenReelsData must be read before
        /// HiddenReels, because the latter loops over the NumReels value set there.
        /// </summary>
        public HiddenReelsData HiddenReelsData;
        /// <summary>
        /// Created by the Trail sheet. It stays null when that sheet is absent.
        /// </summary>
        public Trail Trail;
        public Dictionary<double, double> WildMultipliers;

        public List<SuperSymbol> SuperSymbols
        {
            get { return SuperSymbolVariants.Current; }
        }

        /// <summary>
        /// Exposes the list filled by CheckForSpecialConfigEntry. Callers get the same list object.
        /// </summary>
        public List<string> SymbolBG
        {
            get { return symbolBG; }
        }
        /// <summary>
        /// Created in the protected constructor and only appended to. Rows from several
        /// Progressives sheets accumulate in one list.
        /// </summary>
        public List<ScalingProgressive> ScalingProgressives;

        public WeightedMachineLayout Layout
        {
            get { return LayoutVariants.Current; }
        }

        public WeightedMachineLayout MechanicWeights
        {
            get { return MechanicWeightVariants.Current; }
        }

        public List<Payline> Paylines
        {
            get { return PaylineVariants.Current; }
        }

        /// <summary>
        /// One three-element list of red, green and blue in the range 0 to 1 per colour. It is
        /// assigned only after every sheet has been read, from the PaylineColors sheet or from
        /// m_defaultPaylineColors.
        /// </summary>
        public List<List<float>> PaylineColorValues { get; set; }
        /// <summary>
        /// Virtual, like SpecialSymbols and TallSymbols, so a subclass can supply lists other than
        /// the loaded variant entry.
        /// </summary>
        public virtual List<Payout> Payouts {
            get { return PayoutVariants.Current; }
        }

        public virtual List<string> SpecialSymbols {
            get { return SpecialSymbolVariants.Current; }
        }

        public virtual List<string> TallSymbols
        {
            get { return TallSymbolVariants.Current; }
        }

        public List<Anticipation> Anticipation
        {
            get { return AnticipationVariant.Current; }
        }
        public Config.ExperimentalConfig<List<Anticipation>> AnticipationVariant { get; set; }

        /// <summary>
        /// Filled by the Sounds sheet. GetWinSound requires it to hold at least one entry.
        /// </summary>
        public List<WinSound> WinSounds { get; set; }

        public List<PaytableEntry> PaytableLayout { get; set; }

        /// <summary>
        /// Set by the Bets sheet or replaced wholesale by OverrideBets. It stays null when neither
        /// has run.
        /// </summary>
        public List<Bet> Bets { get; private set; }
        /// <summary>
        /// Keyed by the first cell of each SymbolLevels row. A repeated key overwrites the earlier
        /// row's values.
        /// </summary>
        public Dictionary<string, List<double>> SymbolLevels { get; private set; }
        public List<int> SymbolUpgradeCosts { get; private set; }
        /// <summary>
        /// Left at 9999 from the protected constructor unless the SymbolLevels sheet has an
        /// UnlockCost row.
        /// </summary>
        public int BonusUnlockCost { get; private set; }

        public List<WinMessageConfig> WinMessages
        {
            get { return WinMessageVariants.Current; }
        }
        public Config.ExperimentalConfig<List<WinMessageConfig>> WinMessageVariants { get; set; }

        public List<uint> SeedConfig
        {
            get { return SeedConfigVariants.Current; }
        }

        public List<WildBurstOption> WildBurstOptions
        {
            get { return WildBurstOptionsVariants.Current; }
        }

        public WildBurstShape WildBurstShape
        {
            get { return WildBurstShapeVariants.Current; }
        }

        public List<WildBurstPositionWeight> WildBurstPositionWeights
        {
            get { return WildBurstPositionWeightsVariants.Current; }
        }

        public string WildBurstReplacementSymbol { get; set; }
        public bool WildBurstReplacementSymbolSingleVFX { get; set; }
        /// <summary>
        /// Both random wild multiplier sheets assign this property, so when both are present the
        /// one read later replaces the other. IsWildSymbols on each option records which sheet
        /// supplied it.
        /// </summary>
        public List<RandomWildMultiplierOption> RandomWildMultiplierOptions { get; set; }

        /// <summary>
        /// Fallback colours used only when the workbook has no PaylineColors sheet. Each entry is a
        /// six-digit hexadecimal RGB string, which PopulatePaylineColors parses in list order.
        /// </summary>
        protected readonly List<string> m_defaultPaylineColors =
            new List<string>() {
                "ff0000", "ff8400", "ffe400",
                "ccff00", "5aff00", "00ff90",
                "00f0ff", "00a2ff", "0078ff",
                "0048ff", "5a00ff", "9c00ff",
                "d800ff", "ff00f0", "ff0090",
                "ff0054"

                ,"ff6363", "ffb363", "ffed63",
                "9aff63", "63ffbb", "63f5ff",
                "638fff", "9a63ff", "c163ff",
                "ff63f5", "ff63bb", "ff6396"

                ,"ab0000", "ab5900", "ab9800",
                "88ab00", "3bab00", "00ab61",
                "00a0ab", "006dab", "004fab",
                "ab00a0", "ab0061", "ab0038"
            };

        /// <summary>
        /// Gives every instance the variant containers that are not initialised inline, plus empty
        /// symbol-level and progressive collections. Loaders can therefore append to these without
        /// null checks.
        /// </summary>
        protected SlotConfig()
        {
            LockedReelsMultiplierConfigsVariant = new Config.ExperimentalConfig<List<LockedReelsMultiplierConfig>>();
            LockedReelsVariant = new Config.ExperimentalConfig<List<LockedReelsConfig>>();
            RacingConfigVariant = new Config.ExperimentalConfig<List<RacingConfig>>();
            MultiScatterJackpotConfigVariant = new Config.ExperimentalConfig<List<MultiScatterJackpotConfig>>();
            MachineProgressionConfigVariant = new Config.ExperimentalConfig<List<MachineProgressionConfig>>();
            FlushVFXConfigVariant = new Config.ExperimentalConfig<List<FlushVFXConfig>>();
            HypeVariant = new Config.ExperimentalConfig<List<Hype>>();
            AnticipationVariant = new Config.ExperimentalConfig<List<Anticipation>>();
            WinMessageVariants = new Config.ExperimentalConfig<List<WinMessageConfig>>();
            MysterySymbolConfigs = new List<MysterySymbolConfig>();
            SymbolLevels = new Dictionary<string,List<double>>();
            SymbolUpgradeCosts = new List<int>();
            // This default stands until PopulateSymbolLevelConfig reads an UnlockCost row.
            BonusUnlockCost = 9999;
            SyncHiddenDuration = 1f;
            ScalingProgressives = new List<ScalingProgressive>();
        }

        /// <summary>
        /// Reads every sheet of the workbook in the stream, in sheet order, and builds the
        /// configuration as it goes. A sheet that is missing, malformed or out of variant order
        /// makes the constructor throw.
        /// </summary>
        public SlotConfig(System.IO.Stream fileStream)
            : this()
        {
            // These defaults are set before any sheet is read, so values from the Machine sheet
            // override them rather than being overwritten.
            symbolBG = new List<string>();
            ManagedFreespinBucketDivisor = 1;
            ModulusAlignedSwaps = 1;
            WildBehavior = WildMultiplierType.Multiply;
            // CreatePayout copies MachineCategory into every payout, so it has to be set before
            // the Rewards sheet is reached.
            MachineCategory = MACHINE_TYPE_SLOT_MACHINE;

            // Hold off on parsing the paylines until after all payouts are grabbed, since the colors do not have anything to match up too if read first.
            List<string> paylineColors = null;

            // The reader is created in strict mode and disposed when the using block ends, after
            // every sheet has been handled.
            using(IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream, ReadOption.Strict))
            {
                // The reader starts positioned on the first sheet, so a do/while handles that
                // sheet before NextResult moves on. The loop ends when NextResult reports no more
                // sheets.
                do
                {
                    // We support sheet variants so that we can store and run multiple sets of game math the same way math has always done with the single set.
                    KeyValuePair<string, int> parsedSheetName = TryParseSheetVariant(excelReader.Name);
                    // A name such as "Symbols2" arrives here as "Symbols" with variant 2. A name
                    // without a trailing digit gets variant 0.
                    string sheetName = parsedSheetName.Key;
                    int sheetVariant = parsedSheetName.Value;

                    // Names not listed here fall through and are ignored. Because loaders read
                    // state that earlier sheets set, the order of sheets in the workbook matters
                    // as much as their names.
                    switch(sheetName)
                    {
                        // CheckPaylineLayout runs immediately after the Machine values are in
                        // place, because it needs ReelCount, VisibleSymbolsPerReel, PaylineLayout
                        // and WaysPay.
                        case "Machine":
                            PopulateMachineConfig(excelReader);
                            CheckMachineConfig();
                            CheckPaylineLayout();
                            break;
                        case "Bets":
                            PopulateBets(excelReader);
                            break;
                        case "Symbols":
                            PopulateSymbols(excelReader, sheetVariant);
                            break;
                        case "PaytableLayout":
                            PopulatePaytableLayout(excelReader);
                            break;
                        case "ReelLayout":
                            PopulateReelLayout(excelReader, sheetVariant);
                            break;
                        // With the "All" layout, CheckPaylineLayout has already stored generated
                        // lines, so a PayLines sheet is skipped and would otherwise add a second
                        // variant.
                        case "PayLines":
                            // If we're using "All" paylines, then we shouldn't build automatically generate the payline data.
                            if(PaylineLayout != "All")
                            {
                                PopulatePaylines(excelReader, sheetVariant);
                            }
                            break;
                        // Hex strings are only collected here and converted after the loop. A
                        // PaylineColors sheet can therefore appear anywhere in the workbook.
                        case "PaylineColors":
                            paylineColors = LoadPaylineColors(excelReader);
                            break;
                        case "Rewards":
                            PopulateRewardTable(excelReader, sheetVariant);
                            break;
                        case "Anticipation":
                            PopulateAnticipationTable(excelReader, sheetVariant);
                            break;
                        case "Sounds":
                            PopulateSoundTable(excelReader);
                            break;
                        case "Managed":
                            PopulateExperienceTable(excelReader);
                            break;
                        case "ChanceOfResourceGrant":
                            PopulateResourceGrantTable(excelReader);
                            break;
                        case "ResourceGrantLootTable":
                            PopulateLootTable(excelReader);
                            break;
                        case "ResourceTrades":
                            PopulateResourceTrades(excelReader);
                            break;
                        case "ConditionalResourceGrants":
                            PopulateConditionalGrants(excelReader);
                            break;
                        case "MechanicWeights":
                            PopulateMechanicWeights(excelReader, sheetVariant);
                            break;
                        case "SuperSymbol":
                            PopulateSuperSymbol(excelReader, sheetVariant);
                            break;
                        case "SuperSymbolPlacements":
                            PopulateSuperSymbolPlacements(excelReader, sheetVariant);
                            break;
                        case "SuperSymbolWeights":
                            PopulateSuperSymbolWeights(excelReader, sheetVariant);
                            break;
                        // A Bonus sheet is recognised but nothing is read from it.
                        case "Bonus":
                            break;
                        case "Mystery":
                            PopulateMysteryConfig(excelReader, sheetVariant);
                            break;
                        case "Message":
                            PopulateMessageConfig(excelReader, sheetVariant);
                            break;
                        case "Seeds":
                            PopulateSeedConfig(excelReader, sheetVariant);
                            break;
                        case "SymbolLevels":
                            PopulateSymbolLevelConfig(excelReader);
                            break;
                        case "Hype":
                            PopulateHypeConfig(excelReader, sheetVariant);
                            break;
                        case "Chains":
                            PopulateChainConfig(excelReader, sheetVariant);
                            break;
                        case "FlushVFX":
                            PopulateFlushConfig(excelReader, sheetVariant);
                            break;
                        case "WildBurstOptions":
                            PopulateBurstOptions(excelReader, sheetVariant);
                            break;
                        case "WildBurstShape":
                            PopulateWildBurstShape(excelReader, sheetVariant);
                            break;
                        case "WildBurstWeightLayout":
                            PopulateWildBurstWeightLayout(excelReader, sheetVariant);
                            break;
                        case "RandomWildMultiplierOptions":
                            PopulateRandomWildMultiplierOptions(excelReader, sheetVariant);
                            break;
                        // Uses the same loader as the sheet above, but marks every option as
                        // IsWildSymbols.
                        case "RandomWildSymbMultiplierOptions":
                            PopulateRandomWildMultiplierOptions(excelReader, sheetVariant, true);
                            break;
                        case "MachineProgression":
                            PopulateMachineProgressionConfig(excelReader, sheetVariant);
                            break;
                        case "MultiScatterJackpot":
                            PopulateMultiScatterJackpot(excelReader, sheetVariant);
                            break;
                        case "Racing":
                            PopulateRacing(excelReader, sheetVariant);
                            break;
                        case "LockedReels":
                            PopulateLockedReels(excelReader, sheetVariant);
                            break;
                        case "LockedReelsMultiplier":
                            PopulateLockedReelsMultiplier(excelReader, sheetVariant);
                            break;
                        case "Progressives":
                            PopulateProgressives(excelReader);
                            break;
                        case "MegaSymbolWeights":
                            PopulateMegaSymbolWeights(excelReader);
                            break;
                        case "MegaSymbolSizeWeights":
                            PopulateMegaSymbolSizes(excelReader);
                            break;
                        case "HiddenReelsData":
                            PopulateHiddenReelsData(excelReader);
                            break;
                        case "HiddenReels":
                            PopulateHiddenReels(excelReader);
                            break;
                        case "Trail":
                            PopulateTrail(excelReader);
                            break;
                        case "WildMultiplierReveal":
                            PopulateWildMultiplierReveal(excelReader);
                            break;
                    }
                }
                while(excelReader.NextResult());

                // Runs once after the last sheet. Without a PaylineColors sheet, the built-in list
                // supplies the colours.
                PopulatePaylineColors(paylineColors ?? m_defaultPaylineColors);

                if (MachineCategory == null)
                {
                    MachineCategory = "SlotMachine";
                }
            }
        }

        /// <summary>
        /// Handles a Machine sheet row whose first cell is exactly "SymbolBG". The cells to its
        /// right are collected as symbol backgrounds; other rows are left alone.
        /// </summary>
        public override void CheckForSpecialConfigEntry(IExcelDataReader excelReader)
        {
            if(excelReader.GetString(0) == "SymbolBG")
            {
                // Appends cells from column 1 onward and stops at the first empty or null cell. A
                // gap in the row therefore cuts the list short.
                for(int i = 1; !string.IsNullOrEmpty(excelReader.GetString(i)); i++)
                {
                    symbolBG.Add(excelReader.GetString(i));
                }
            }
        }

        /// <summary>
        /// Resets hit counts only for the symbols of the Current variant. Symbols held by other
        /// variants keep their counts.
        /// </summary>
        public void ResetSymbolHitCounts()
        {
            foreach(Symbol symbol in SymbolVariants.Current)
            {
                symbol.ResetHitCount();
            }
        }

        private void PopulateWildMultiplierReveal(IExcelDataReader excelReader)
        {
            excelReader.Read();
        }

        /// <summary>
        /// Reads a header row and then name-and-weight rows into MegaSymbolConfig.SymbolData. A row
        /// with a blank name or blank weight throws. Repeated sheets append to the same list.
        /// </summary>
        protected void PopulateMegaSymbolWeights(IExcelDataReader excelReader)
        {
            if (this.MegaSymbolConfig == null)
            {
                this.MegaSymbolConfig = new MegaSymbolConfig();
            }

            if (this.MegaSymbolConfig.SymbolData == null)
            {
                this.MegaSymbolConfig.SymbolData = new List<MegaSymbolData>();
            }

            // Skips the header row so the while loop starts on data.
            excelReader.Read();

            while (excelReader.Read())
            {
                if (excelReader.IsDBNull(0))
                {
                    throw new Exception("Missing name from mega symbol tab");
                }

                if (excelReader.IsDBNull(1))
                {
                    throw new Exception("Missing weight from mega symbol tab");
                }
                MegaSymbolData megaSymbolData = new MegaSymbolData();
                megaSymbolData.Name = excelReader.GetString(0);
                megaSymbolData.Weight = excelReader.GetInt32(1);
                this.MegaSymbolConfig.SymbolData.Add(megaSymbolData);
            }
        }

        /// <summary>
        /// Reads a header row and then size-and-weight rows into MegaSymbolConfig.SizeData,
        /// appending to any earlier rows. The size in column 0 is read as an integer, and a blank
        /// size or blank weight throws.
        /// </summary>
        protected void PopulateMegaSymbolSizes(IExcelDataReader excelReader)
        {
            if (this.MegaSymbolConfig == null)
            {
                this.MegaSymbolConfig = new MegaSymbolConfig();
            }

            if (this.MegaSymbolConfig.SizeData == null)
            {
                this.MegaSymbolConfig.SizeData = new List<MegaSymbolSizeData>();
            }

            excelReader.Read();

            while (excelReader.Read())
            {
                if (excelReader.IsDBNull(0))
                {
                    throw new Exception("Missing name from mega symbol size tab");
                }

                if (excelReader.IsDBNull(1))
                {
                    throw new Exception("Missing weight from mega symbol size tab");
                }
                MegaSymbolSizeData megaSymbolSizeData = new MegaSymbolSizeData();
                // Column 0 holds a numeric size here, unlike the name column of the weights sheet.
                megaSymbolSizeData.Size = excelReader.GetInt32(0);
                megaSymbolSizeData.Weight = excelReader.GetInt32(1);
                this.MegaSymbolConfig.SizeData.Add(megaSymbolSizeData);
            }
        }

        /// <summary>
        /// Converts six-digit hexadecimal RGB strings into float triples and replaces
        /// PaylineColorValues with the result. A string that is not valid hexadecimal makes
        /// int.Parse throw.
        /// </summary>
        protected void PopulatePaylineColors(List<string> hexValues)
        {
            List<List<float>> newPaylineColors = new List<List<float>>();
            foreach(string hexValue in hexValues)
            {
                // Worked example: "3366cc" parses to 0x3366CC, giving red 0x33 = 51, green 0x66 =
                // 102 and blue 0xCC = 204 after shifting and masking.
                int colorVal = int.Parse(hexValue, System.Globalization.NumberStyles.HexNumber);
                int red = (colorVal & 0xff0000) >> 0x10 & 255;
                int green = (colorVal & 0xff00) >> 0x08 & 255;
                int blue = (colorVal & 0xff) & 255;

                // Each channel is divided by 255, so 51, 102 and 204 become 0.2, 0.4 and 0.8.
                newPaylineColors.Add(new List<float>() { red / 255.0f, green / 255.0f, blue / 255.0f });
            }

            this.PaylineColorValues = newPaylineColors;
        }

        /// <summary>
        /// Reads a headerless grid in which the column is X and the row is Y. Every cell with a
        /// positive integer becomes a position weight, while blank, zero and negative cells add
        /// nothing.
        /// </summary>
        private void PopulateWildBurstWeightLayout(IExcelDataReader excelReader, int variant)
        {
            List<WildBurstPositionWeight> weights = new List<WildBurstPositionWeight>();

            // Example: a value of 5 in the third row, second column becomes X = 1, Y = 2, Weight =
            // 5.
            int y = 0;
            while(excelReader.Read())
            {
                for(int x = 0; x < excelReader.FieldCount; x++)
                {
                    if(!excelReader.IsDBNull(x) && excelReader.GetInt32(x) > 0)
                    {
                        weights.Add(new WildBurstPositionWeight()
                        {
                            X = x,
                            Y = y,
                            Weight = excelReader.GetInt32(x)
                        });
                    }
                }
                // Y advances on every row, blank ones included, so the weights keep the sheet's
                // own row positions.
                ++y;
            }

            // ConfigData must already hold exactly one entry per lower variant. A
            // "WildBurstWeightLayout2" sheet read before the variant 1 sheet throws here.
            if(this.WildBurstPositionWeightsVariants.ConfigData.Count != variant) throw new Exception("WildBurstPositionWeights tab not in order");
            this.WildBurstPositionWeightsVariants.ConfigData.Add(weights);
        }

        /// <summary>
        /// Reads a headerless grid of cells into a Width by Height bool grid, where any positive
        /// integer cell marks a true position. Width is the widest row and Height is the number of
        /// rows read.
        /// </summary>
        private void PopulateWildBurstShape(IExcelDataReader excelReader, int variant)
        {
            WildBurstShape wildBurstShape = new WildBurstShape();
            var rows = new List<List<bool>>();

            //Get width/height from the excel data
            int width = 0;
            int height = 0;
            while(excelReader.Read())
            {
                //Update the Width
                int rowWidth = excelReader.FieldCount;
                // Tracks the widest row seen, which becomes the grid's Width.
                if(rowWidth > width)
                    width = rowWidth;

                //Add More Rows
                var newRow = new List<bool>();
                for(int x = 0; x < excelReader.FieldCount; x++)
                {
                    // Blank cells count as false, so only positive numbers mark the shape.
                    newRow.Add(!excelReader.IsDBNull(x) && excelReader.GetInt32(x) > 0);
                }
                rows.Add(newRow);
                ++height;
            }

            //Store Data: 
            wildBurstShape.Grid = new bool[width, height];
            wildBurstShape.Width = width;
            wildBurstShape.Height = height;
            for(int y = 0; y < height; y++)
            {
                for(int x = 0; x < width; x++)
                {
                    // The grid is indexed column first. Grid[x, y] holds the cell at column x of
                    // row y.
                    wildBurstShape.Grid[x, y] = rows[y][x];
                }
            }

            // Done!
            if(this.WildBurstShapeVariants.ConfigData.Count != variant) throw new Exception("WildBurstShape tab not in order");
            this.WildBurstShapeVariants.ConfigData.Add(wildBurstShape);
        }

        /// <summary>
        /// Reads a header row and then quantity-and-weight rows into one list per variant. Either
        /// column being blank throws.
        /// </summary>
        private void PopulateBurstOptions(IExcelDataReader excelReader, int variant)
        {
            List<WildBurstOption> options = new List<WildBurstOption>();

            excelReader.Read();

            while(excelReader.Read())
            {
                if(excelReader.IsDBNull(0))
                {
                    throw new Exception("Missing quantity from WildBurstOptions tab");
                }

                if(excelReader.IsDBNull(1))
                {
                    throw new Exception("Missing weight from WildBurstOptions tab");
                }
                WildBurstOption option = new WildBurstOption()
                {
                    Quantity = excelReader.GetInt32(0),
                    Weight = excelReader.GetInt32(1)
                };
                options.Add(option);
            }

            if(this.WildBurstOptionsVariants.ConfigData.Count != variant) throw new Exception("WildBurstOptions tab not in order");
            this.WildBurstOptionsVariants.ConfigData.Add(options);
        }

        /// <summary>
        /// Reads a header row and then multiplier-and-weight rows, and replaces
        /// RandomWildMultiplierOptions with them. The variant argument is accepted but no variant
        /// container is filled, and blank multiplier or weight cells throw.
        /// </summary>
        private void PopulateRandomWildMultiplierOptions(IExcelDataReader excelReader, int variant, bool wildSymbolsFeature = false)
        {
            List<RandomWildMultiplierOption> options = new List<RandomWildMultiplierOption>();

            excelReader.Read();

            while(excelReader.Read())
            {
                if(excelReader.IsDBNull(0))
                {
                    throw new Exception("Missing multiplier from RandomWildMulitplier tab");
                }

                if(excelReader.IsDBNull(1))
                {
                    throw new Exception("Missing weight from RandomWildMulitplier tab");
                }
                RandomWildMultiplierOption option = new RandomWildMultiplierOption()
                {
                    Multiplier = excelReader.GetInt32(0),
                    Weight = excelReader.GetInt32(1),
                    IsWildSymbols = wildSymbolsFeature
                };
                options.Add(option);
            }

            // Assigns rather than appends, so only the last random wild multiplier sheet read is
            // kept.
            this.RandomWildMultiplierOptions = options;
        }
        
        /// <summary>
        /// Builds one weighted layout per reel for the hidden reels, from the same
        /// three-column-per-reel layout the ReelLayout sheet uses. Names are resolved against
        /// SymbolVariants.Current.
        /// </summary>
        private void PopulateHiddenReels(IExcelDataReader excelReader)
        {
            if (HiddenReelsData == null)
            {
                HiddenReelsData = new HiddenReelsData();
            }

            // Assumes there are as many hidden reels as there are reels in the machine.
            for (int i = 0; i < ReelCount; ++i)
            {
                // Adds ReelCount empty layouts. The row loop below indexes them by NumReels, so
                // NumReels from HiddenReelsData must not exceed ReelCount.
                HiddenReelsData.HiddenReels.Add(new WeightedReelLayout());
            }

            var symbols = SymbolVariants.Current;
            
            excelReader.Read();

            while (excelReader.Read())
            {
                // Reel r reads its base weight, lucky weight and symbol name from columns 3r, 3r +
                // 1 and 3r + 2. For example, reel 2 uses columns 6, 7 and 8.
                for (int reelIndex = 0; reelIndex < HiddenReelsData.NumReels; reelIndex++)
                {
                    if (excelReader.GetInt32(reelIndex * 3) > 0 && !string.IsNullOrEmpty(excelReader.GetString((reelIndex * 3) + 1)))
                    {
                        int startingWeight = excelReader.GetInt32(reelIndex * 3);
                        int luckyWeight = excelReader.GetInt32((reelIndex * 3) + 1);
                        string symbolName = excelReader.GetString((reelIndex * 3) + 2);
                        string shiftType  = null;
                        int subPiecePosition = 0;
                        int totalPieces = 0;

                        // A name with no matching symbol is skipped, so that cell adds nothing to
                        // the reel.
                        Symbol symbol = symbols.Find(s => s.Name == symbolName);
                        if (symbol != null)
                        {
                            HiddenReelsData.HiddenReels[reelIndex].Add(new WeightedSymbol() {
                                Symbol = symbol,
                                BaseWeight = startingWeight,
                                LuckyWeight = luckyWeight,
                                SubPiecePosition = subPiecePosition,
                                TotalPieces = totalPieces,
                                ShiftType = shiftType
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads hidden reel settings from a header and data rows. The first data row also carries
        /// the reel count and the spin limit, and every row maps one reel that is swapped out to
        /// the reel that replaces it.
        /// </summary>
        private void PopulateHiddenReelsData(IExcelDataReader excelReader)
        {
            if(HiddenReelsData == null)
            {
                HiddenReelsData = new HiddenReelsData();
            }

            int lineCount = 2; // Number of the current line being read (matches Excel).
            excelReader.Read();
            
            while (excelReader.Read())
            {
                // Only the first data row supplies NumReels and MaxNumSpins. Later rows may leave
                // columns 0 and 1 blank.
                if(lineCount == 2)
                {
                    if (excelReader.IsDBNull(0))
                    {
                        throw new Exception("Missing number of reels");
                    }
                    HiddenReelsData.NumReels = excelReader.GetInt32(0);

                    if (excelReader.IsDBNull(1))
                    {
                        throw new Exception("Missing maximium number of spins");
                    }
                    HiddenReelsData.MaxNumSpins = excelReader.GetInt32(1);
                }

                if (excelReader.IsDBNull(2) || excelReader.IsDBNull(3))
                {
                    throw new Exception("Missing a reel swap value at line " + lineCount);
                }

                // Reel numbers in the sheet count from 1, so a row reading 3 and 5 records
                // swapping reel index 2 for reel index 4.
                int reelOut = excelReader.GetInt32(2) - 1;
                int reelIn = excelReader.GetInt32(3) - 1;

                HiddenReelsData.ReelReplacementOrderList.Add(reelOut);
                // The out-reel is the dictionary key, so the same out-reel on two rows makes
                // Dictionary.Add throw. The list keeps every row in sheet order.
                HiddenReelsData.ReelSwapDictionary.Add(reelOut, reelIn);
                
                lineCount++;
            }
        }

        /// <summary>
        /// Reads trail items from a header and data rows, pairing free spins in column 1 with a
        /// multiplier in column 2. Reading stops at the first row where either cell is blank.
        /// </summary>
        private void PopulateTrail(IExcelDataReader excelReader)
        {
            if (Trail == null)
            {
                Trail = new Trail();
            }

            excelReader.Read();
            
            while (excelReader.Read())
            {
                // This is brittle, not allowed to have holes.
                if (!excelReader.IsDBNull(1)) Trail.FreeSpinsPerItem.Add(excelReader.GetInt32(1));
                else break;
                if (!excelReader.IsDBNull(2)) Trail.MultiplierPerItem.Add(excelReader.GetInt32(2));
                else break;

                // Counts only rows that supplied both values. A row with free spins but no
                // multiplier still leaves its free-spin entry in the list before the loop breaks.
                Trail.NumItems++;
            }
        }

        /// <summary>
        /// Splits a trailing single digit off a sheet name to use as the variant. "Reels" gives
        /// variant 0, "Symbols3" gives ("Symbols", 3), and only the final character is checked, so
        /// variants run from 0 to 9.
        /// </summary>
        protected KeyValuePair<string, int> TryParseSheetVariant(string sheetName)
        {
            // Takes just the last character. A name ending in two digits keeps its first digit, so
            // it matches no case in the constructor.
            string possibleSheetVariant = sheetName.Substring(sheetName.Length - 1);
            int sheetVariant = 0;
            if(int.TryParse(possibleSheetVariant, out sheetVariant))
            {
                sheetName = sheetName.Substring(0, sheetName.Length - 1);
            }
            return new KeyValuePair<string, int>(sheetName, sheetVariant);
        }

        /// <summary>
        /// Derives WildBehavior from the older StackableMultipliers key when only that key appears
        /// in the Machine sheet. Having both keys is treated as a conflict and throws.
        /// </summary>
        protected void CheckMachineConfig()
        {
            if(ParsedMachineConfigKeys.Contains("StackableMultipliers"))
            {
                if(ParsedMachineConfigKeys.Contains("WildBehavior"))
                {
                    throw new Exception("Machine Config contains keys for both WildBehavior and StackableMultipliers. These conflict and you should favor using WildBehavior");
                }

                // True maps to Multiply and false to Add. When the key is absent, WildBehavior
                // keeps whatever the Machine sheet or the constructor default gave it.
                WildBehavior = StackableMultipliers ? WildMultiplierType.Multiply : WildMultiplierType.Add;
            }
        }

        /// <summary>
        /// With the "All" payline layout and ways pay off, generates every path that picks one row
        /// on each reel, so there are VisibleSymbolsPerReel raised to ReelCount lines. For example,
        /// 3 rows and 5 reels give 243 lines, stored as the next PaylineVariants entry.
        /// </summary>
        private void CheckPaylineLayout()
        {
            if(PaylineLayout == "All" && !WaysPay)
            {
                // Starts with one single-reel mask per row. The bool array for row j is kept in
                // eachReelUnique and handed to every later ReelMask for that row.
                var masks = new List<MachineMask>();
                var eachReelUnique = new List<bool[]>();
                for(int j = 0; j < VisibleSymbolsPerReel; j++)
                {
                    var onlyThisRowOnReel = new bool[VisibleSymbolsPerReel];
                    onlyThisRowOnReel[j] = true;
                    eachReelUnique.Add(onlyThisRowOnReel);

                    var mask = new MachineMask() { new ReelMask(onlyThisRowOnReel) };
                    masks.Add(mask);
                }

                // Each pass extends every partial mask by one reel in each possible row. After
                // ReelCount - 1 passes, every mask spans all reels, and the order runs through the
                // last reel's rows fastest.
                for(int i = 0; i < ReelCount - 1; ++i)
                {
                    var newMasks = new List<MachineMask>();
                    foreach(MachineMask m in masks)
                    {
                        for(int j = 0; j < VisibleSymbolsPerReel; j++)
                        {
                            var onlyThisRowOnReel = eachReelUnique[j];

                            var mask = new MachineMask(m) { new ReelMask(onlyThisRowOnReel) };
                            newMasks.Add(mask);
                        }
                    }
                    masks = newMasks;
                }

                List<Payline> allTheLines = new List<Payline>();

                int payoutIndex = 0;
                // One less than the number of combinations over all reels but the first. With 3
                // rows and 5 reels this is 3^4 - 1 = 80.
                int maxIndex = (int)Math.Pow(VisibleSymbolsPerReel, ReelCount - 1) - 1;

                foreach(MachineMask m in masks)
                {
                    if(payoutIndex > maxIndex) payoutIndex = 0;

                    Payline p = new Payline(allTheLines.Count, ReelCount, VisibleSymbolsPerReel)
                    {
                        Mask = m,
                        BucketIndex = payoutIndex,
                        MaxBucketIndex = maxIndex,
                    };

                    allTheLines.Add(p);
                    payoutIndex++;
                }

                // Added without the variant order check, and at the Machine sheet's place in the
                // workbook. Later PayLines sheets are skipped in this mode.
                PaylineVariants.ConfigData.Add(allTheLines);
            }
        }

        /// <summary>
        /// Reads bet amount and minimum level rows after a header into a fresh Bets list, keeping
        /// sheet order.
        /// </summary>
        private void PopulateBets(IExcelDataReader excelReader)
        {
            Bets = new List<Bet>();

            Bet lastBet = null;
            Bet newBet = null;

            //Skip header row.
            excelReader.Read();

            while(excelReader.Read())
            {
                newBet = new Bet()
                {
                    BetAmount = excelReader.GetDouble(0),
                    MinLevel = excelReader.GetInt32(1)
                };

                // A row with a negative amount or level is dropped before the duplicate check, so
                // it does not count as the previous bet.
                if(newBet.BetAmount < 0 || newBet.MinLevel < 0) continue;

                // Only consecutive repeats are collapsed. Amounts of 1, 1, 2 and 1 keep 1, 2 and
                // 1, and the first row of each repeat run is the one kept.
                if(lastBet == null || lastBet.BetAmount != newBet.BetAmount)
                {
                    Bets.Add(newBet);
                }

                lastBet = newBet;
            }
        }

        public void OverrideBets(List<Bet> bets)
        {
            Bets = bets;
        }

        /// <summary>
        /// Reads count-and-weight rows after a header. Every entry is named "Loot", and rows with a
        /// blank count are skipped.
        /// </summary>
        private void PopulateResourceGrantTable(IExcelDataReader excelReader)
        {
            ChanceOfResourceGrant = new List<WeightedResource>();

            //Header row.
            excelReader.Read();

            while(excelReader.Read())
            {
                if(excelReader.IsDBNull(0)) continue;

                // Column 0 is the count and column 1 the weight. The name is fixed rather than
                // read.
                ChanceOfResourceGrant.Add(new WeightedResource()
                {
                    Name = "Loot",
                    Count = excelReader.GetInt32(0),
                    Weight = excelReader.GetDouble(1)
                });
            }
        }

        /// <summary>
        /// Reads name, count and weight rows after a header, and skips rows whose name cell is
        /// blank.
        /// </summary>
        private void PopulateLootTable(IExcelDataReader excelReader)
        {
            ResourceGrantLootTable = new List<WeightedResource>();

            //Header row.
            excelReader.Read();

            while(excelReader.Read())
            {
                if(excelReader.IsDBNull(0)) continue;

                ResourceGrantLootTable.Add(new WeightedResource()
                {
                    Name = excelReader.GetString(0),
                    Count = excelReader.GetInt32(1),
                    Weight = excelReader.GetDouble(2)
                });
            }
        }

        /// <summary>
        /// Builds one weighted layout per reel from a header row and symbol rows. In the header,
        /// each reel column with a non-blank cell creates a layout, and each later row adds its
        /// symbol's weight to every layout.
        /// </summary>
        private void PopulateMechanicWeights(IExcelDataReader excelReader, int variant)
        {
            //Header row.
            excelReader.Read();

            mechanicWeights = new WeightedMachineLayout();

            //Add reel layouts to the weights.
            for(var i = 0; i < ReelCount; i++)
            {
                // Column i + 1 of the header decides whether reel i gets a layout. A blank header
                // cell means fewer layouts, and the weight columns are then read from the left.
                if(!excelReader.IsDBNull(i + 1)) mechanicWeights.Add(new WeightedReelLayout());
            }

            while(excelReader.Read())
            {
                if(excelReader.IsDBNull(0)) continue;

                //Get the symbol.
                var symbol = Symbols.Find(s => s.Name == excelReader.GetString(0));

                // Reads column 1 + i for layout i. The symbol comes from the Current symbol set,
                // so the Symbols sheet must come earlier.
                for(var i = 0; i < mechanicWeights.Count; i++)
                {
                    mechanicWeights[i].Add(new WeightedSymbol()
                    {
                        Symbol = symbol,
                        BaseWeight = excelReader.GetInt32(1 + i)
                    });
                }
            }

            // The variant must equal the number of MechanicWeights sheets already read, or loading
            // throws.
            if(MechanicWeightVariants.ConfigData.Count != variant) throw new Exception("Variants not in order for MechanicWeights tab");
            MechanicWeightVariants.ConfigData.Add(mechanicWeights);
        }

        /// <summary>
        /// Reads super symbol base rows after a header. Each non-blank row is passed to the
        /// SuperSymbol constructor, which reads it directly from the reader, and the list becomes
        /// the next SuperSymbolVariants entry.
        /// </summary>
        private void PopulateSuperSymbol(IExcelDataReader excelReader, int variant)
        {
            superSymbols = new List<SuperSymbol>();

            //Header row.
            excelReader.Read();

            while(excelReader.Read())
            {
                if(excelReader.IsDBNull(0)) continue;

                // The reader is positioned on the current row when it is handed over, so the
                // constructor reads only that row.
                superSymbols.Add(new SuperSymbol(excelReader));
            }

            // This variant check is what lets the placement and weight sheets index ConfigData by
            // their own variant.
            if(SuperSymbolVariants.ConfigData.Count != variant) throw new Exception("Variants not in order for SuperSymbols tab");
            SuperSymbolVariants.ConfigData.Add(superSymbols);
        }

        /// <summary>
        /// Reads blocks that each start with a title row naming a super symbol size, then a header
        /// row, then per-symbol rows up to a blank first cell. Each block replaces the ReelWeights
        /// of the base super symbol of that size. The loaders here leave every entry's Symbol null.
        /// </summary>
        private void PopulateSuperSymbolPlacements(IExcelDataReader excelReader, int variant)
        {
            // Requires the SuperSymbol sheet of the same variant to have been read already,
            // otherwise this index lookup throws.
            var symbols = SuperSymbolVariants.ConfigData[variant];

            //Header row.
            excelReader.Read();

            while(excelReader.Read())
            {
                if(!excelReader.IsDBNull(0))
                {
                    var superName = excelReader.GetString(0);

                    //Get the size of the super symbol.
                    var size = int.Parse(Regex.Match(superName, @"\d+").Value);

                    // The first run of digits in the title is the size. "Super3" gives 3, a title
                    // without digits makes int.Parse throw, and any size other than 2 or 3 throws.
                    if(size != 2 && size != 3) throw new Exception("Invalid SuperSymbol size: " + size);

                    // Takes the first base super symbol whose Size matches. A second one of the
                    // same size is never updated.
                    var superSymbol = symbols.FirstOrDefault(s => s.Size == size);

                    if(superSymbol == null) throw new Exception("No SuperSymbol base config found for size: " + size);

                    var weights = new WeightedMachineLayout();

                    //Add reel layouts to the weights.
                    for(var i = 0; i < ReelCount; i++)
                    {
                        weights.Add(new WeightedReelLayout());
                    }

                    //Header row.
                    excelReader.Read();

                    // The blank row that ends a block is consumed here. The outer loop then
                    // continues with the next title row.
                    while(excelReader.Read())
                    {
                        if(!excelReader.IsDBNull(0))
                        {
                            for(var i = 0; i < ReelCount; i++)
                            {
                                // Each data row adds one entry to every reel, with the weight in
                                // column 1 + i.
                                weights[i].Add(new WeightedSymbol()
                                {
                                    Symbol = null,
                                    BaseWeight = excelReader.GetInt32(1 + i)
                                });
                            }
                        }
                        else break;
                    }

                    // Assignment replaces any placements an earlier block of the same size set.
                    superSymbol.ReelWeights = weights;
                }
            }

        }

        /// <summary>
        /// Same block layout as the placements sheet, but each data row names a regular symbol in
        /// column 0. Each block becomes the SymbolWeights of the base super symbol of that size.
        /// </summary>
        private void PopulateSuperSymbolWeights(IExcelDataReader excelReader, int variant)
        {
            var symbols = SuperSymbolVariants.ConfigData[variant];

            //Header row.
            excelReader.Read();

            while(excelReader.Read())
            {
                if(!excelReader.IsDBNull(0))
                {
                    var superName = excelReader.GetString(0);

                    //Get the size of the super symbol.
                    var size = int.Parse(Regex.Match(superName, @"\d+").Value);

                    if(size != 2 && size != 3) throw new Exception("Invalid SuperSymbol size: " + size);

                    var superSymbol = symbols.FirstOrDefault(s => s.Size == size);

                    if(superSymbol == null) throw new Exception("No SuperSymbol base config found for size: " + size);

                    var weights = new WeightedMachineLayout();

                    //Add reel layouts to the weights.
                    for(var i = 0; i < ReelCount; i++)
                    {
                        weights.Add(new WeightedReelLayout());
                    }

                    //Header row.
                    excelReader.Read();

                    while(excelReader.Read())
                    {
                        if(!excelReader.IsDBNull(0))
                        {
                            //Get the symbol.
                            var symbol = Symbols.Find(s => s.Name == excelReader.GetString(0));

                            for(var i = 0; i < ReelCount; i++)
                            {
                                weights[i].Add(new WeightedSymbol()
                                {
                                    Symbol = symbol,
                                    BaseWeight = excelReader.GetInt32(1 + i)
                                });
                            }
                        }
                        else break;
                    }

                    // A later block of the same size replaces the weights set by an earlier one.
                    superSymbol.SymbolWeights = weights;
                }
            }
        }

        /// <summary>
        /// Reads trade rows after a header, each pairing a source resource name and count with a
        /// result resource name and count. Rows with a blank source name are skipped.
        /// </summary>
        private void PopulateResourceTrades(IExcelDataReader excelReader)
        {
            ResourceTrades = new List<ResourceTrade>();

            // Header.
            excelReader.Read();

            while(excelReader.Read())
            {
                if(excelReader.IsDBNull(0))
                {
                    continue;
                }

                ResourceTrades.Add(new ResourceTrade()
                {
                    SourceResource = new Resource()
                    {
                        Name = excelReader.GetString(0),
                        Count = excelReader.GetDouble(1)
                    },
                    ResultResource = new Resource()
                    {
                        Name = excelReader.GetString(2),
                        Count = excelReader.GetDouble(3)
                    }
                });
            }
        }

        /// <summary>
        /// Same row shape as ResourceTrades plus a Scaling flag in column 4. Rows with a blank
        /// first cell are skipped.
        /// </summary>
        private void PopulateConditionalGrants(IExcelDataReader excelReader)
        {
            ConditionalGrants = new List<ConditionalResourceGrant>();

            // Header.
            excelReader.Read();

            while(excelReader.Read())
            {
                if(excelReader.IsDBNull(0))
                {
                    continue;
                }

                ConditionalGrants.Add(new ConditionalResourceGrant()
                {
                    SourceResource = new Resource()
                    {
                        Name = excelReader.GetString(0),
                        Count = excelReader.GetDouble(1)
                    },
                    ResultResource = new Resource()
                    {
                        Name = excelReader.GetString(2),
                        Count = excelReader.GetDouble(3)
                    },
                    Scaling = excelReader.GetBoolean(4)
                });
            }
        }

        /// <summary>
        /// Reads rows of minimum win, maximum win and colon-separated sound names after a header,
        /// for GetWinSound to search in this order.
        /// </summary>
        protected void PopulateSoundTable(IExcelDataReader excelReader)
        {
            WinSounds = new List<WinSound>();

            // Ignore Header
            excelReader.Read();

            while(excelReader.Read())
            {
                // A negative minimum marks a row to leave out. "a:b" in column 2 becomes two sound
                // names.
                if (excelReader.GetDouble(0) >= 0)
                {
                    WinSounds.Add(new WinSound()
                    {
                        MinWin = excelReader.GetDouble(0),
                        MaxWin = excelReader.GetDouble(1),
                        SoundNames = excelReader.GetString(2).Split(new char[] { ':' })
                    });
                }
            }
        }

        /// <summary>
        /// Reads mystery symbol rows after a header. Column 0 names the mystery symbol and the
        /// remaining non-blank cells name its substitutes, all of which must exist in the variant's
        /// symbol set or loading throws.
        /// </summary>
        protected void PopulateMysteryConfig(IExcelDataReader excelReader, int variant)
        {
            List<MysterySymbolConfig> mysteryConfig = new List<MysterySymbolConfig>();
            // Called with the sheet's variant before SymbolVariants.Current is read for validation
            // below.
            SymbolVariants.SetVariant(variant);

            //Ignore Header
            excelReader.Read();

            while(excelReader.Read())
            {
                string symbolName;

                if(excelReader.IsDBNull(0)) continue;

                symbolName = excelReader.GetString(0);

                var symbol = SymbolVariants.Current.FirstOrDefault(s => s.Name == symbolName);
                if(symbol == null)
                {
                    throw new Exception(string.Format("Failed to find mystery symbol named {0} defined in Mystery config", symbolName));
                }

                MysterySymbolConfig newSymbol = new MysterySymbolConfig()
                {
                    SymbolName = symbolName,
                    Substitutes = new List<string>()
                };
                mysteryConfig.Add(newSymbol);

                // Blank cells between substitutes are allowed and skipped. Every non-blank cell
                // must name a known symbol.
                for(int i = 1; i < excelReader.FieldCount; ++i)
                {
                    if(excelReader.IsDBNull(i)) continue;

                    symbolName = excelReader.GetString(i);

                    var substituteSymbol = SymbolVariants.Current.FirstOrDefault(s => s.Name == symbolName);
                    if(substituteSymbol != null)
                    {
                        newSymbol.Substitutes.Add(symbolName);
                    }
                    else
                    {
                        throw new Exception(string.Format("Couldnt find symbol named {0} in Mystery symbol {1} definition", symbolName, newSymbol.SymbolName));
                    }

                }
            }

            // Replaces the whole list, so each Mystery sheet discards what an earlier one loaded.
            MysterySymbolConfigs = mysteryConfig;
        }

        /// <summary>
        /// Reads managed-mode weights after a header. Rows whose first cell is the name of a
        /// ResultType value get down, neutral and up weights from columns 1 to 3.
        /// </summary>
        private void PopulateExperienceTable(IExcelDataReader excelReader)
        {
            SpinResultWeights = new List<SpinResultWeights>();

            Dictionary<string, ResultType> types = new Dictionary<string, ResultType>();
            // The lookup maps names to values by casting 0 through count - 1 to ResultType, so
            // each key is the name of one of those casts.
            Array values = Enum.GetValues(typeof(ResultType));
            for(int i = 0; i < values.Length; ++i)
            {
                types[((ResultType)i).ToString()] = (ResultType)i;
            }

            excelReader.Read(); //Skip header of table.

            while(excelReader.Read())
            {
                // Rows whose name matches no key are ignored without error, and matching is
                // case-sensitive.
                if(types.ContainsKey(excelReader.GetString(0)))
                {
                    SpinResultWeights.Add(new SpinResultWeights()
                    {
                        Type = types[excelReader.GetString(0)],
                        DownWeight = excelReader.GetFloat(1),
                        NeutralWeight = excelReader.GetFloat(2),
                        UpWeight = excelReader.GetFloat(3)
                    });
                }
            }
        }

        /// <summary>
        /// Reads chance, outcome and text rows after a header into one WinMessageConfig per row.
        /// The list becomes the next WinMessageVariants entry.
        /// </summary>
        private void PopulateMessageConfig(IExcelDataReader excelReader, int variant)
        {
            List<WinMessageConfig> messages = new List<WinMessageConfig>();
            // Ignore Header
            excelReader.Read();

            while(excelReader.Read())
            {
                double chance = excelReader.GetDouble(0);
                double outcome = excelReader.GetDouble(1);
                string text = excelReader.GetString(2);

                // The text cell holds alternatives separated by semicolons. "Nice!;Great!" becomes
                // two messages.
                messages.Add(new WinMessageConfig(chance, outcome, text.Split(new char[] { ';' })));
            }

            if(WinMessageVariants.ConfigData.Count != variant) throw new Exception("Variants not in order for Message tab");
            WinMessageVariants.ConfigData.Add(messages);
        }

        /// <summary>
        /// Reads anticipation rows after a header. Each row gives colon-separated symbols, a line
        /// type and optional columns, and builds the matching Anticipation subclass. Every symbol
        /// must exist in the variant's set.
        /// </summary>
        protected void PopulateAnticipationTable(IExcelDataReader excelReader, int variant)
        {
            List<Anticipation> anticipation = new List<Anticipation>();
            SymbolVariants.SetVariant(variant);

            //Ignore Header
            excelReader.Read();

            while(excelReader.Read())
            {
                if(excelReader.IsDBNull(0))
                {
                    continue;
                }
                
                string symbolsRaw = excelReader.GetString(0);
                List<Symbol> symbols = new List<Symbol>();

                if(!string.IsNullOrEmpty(symbolsRaw))
                {
                    string[] symbolNames = symbolsRaw.Split(new char[] { ':' });
                    foreach(string symbolName in symbolNames)
                    {
                        Symbol symbol = SymbolVariants.Current.Find(s => s.Name == symbolName);
                        if(symbol == null)
                        {
                            throw new NullReferenceException("Couldnt find symbol " + symbolName + " defined on the Anticipation tab in the Symbols tab");
                        }
                        symbols.Add(symbol);
                    }

                    // Used when column 4 is absent or blank.
                    int requiredSymbolCount = 2; // default value where VFX is always played.
                    if(excelReader.FieldCount > 4 && !excelReader.IsDBNull(4))
                    {
                        requiredSymbolCount = excelReader.GetInt32(4);
                    }

                    // Optional columns fall back to defaults when the sheet is too narrow or the
                    // cell is blank: count 0, empty sounds and no wild skipping.
                    int anticipationCount = excelReader.FieldCount > 2 && !excelReader.IsDBNull(2) ? excelReader.GetInt32(2) : 0;
                    string hitSound = excelReader.FieldCount > 3 && !excelReader.IsDBNull(3) ? excelReader.GetString(3) : String.Empty;
                    string matchSound = excelReader.FieldCount > 5 && !excelReader.IsDBNull(5) ? excelReader.GetString(5) : String.Empty;
                    bool skipWild = excelReader.FieldCount > 6 && !excelReader.IsDBNull(6) ? excelReader.GetBoolean(6) : false;
                    
                    // A type in column 1 that matches none of these cases drops the row without
                    // error.
                    switch(excelReader.GetString(1))
                    {
                        case "OrderedLine":
                            OrderedLineAnticipation olAnticipation = new OrderedLineAnticipation()
                            {
                                Symbols = symbols,
                                Count = anticipationCount,
                                HitSound = hitSound,
                                RequiredSymbolCountForVFX = requiredSymbolCount,
                                MatchSound = matchSound,
                                SkipWild = skipWild
                            };

                            // An ordered line needs one symbol per counted position. "A:B:C" with
                            // count 3 passes, but count 4 throws.
                            if(olAnticipation.Symbols.Count != olAnticipation.Count)
                            {
                                throw new Exception(
                                    string.Format(
                                    "OrderedLine Anticipation with symbols {0} has {1} symbols but count set as {2}",
                                    String.Join(",", symbols.Select(s => s.Name).ToArray()),
                                    symbols.Count,
                                    olAnticipation.Count)
                                );
                            }

                            anticipation.Add(olAnticipation);

                            break;
                        case "SetLine":
                            anticipation.Add(new SetLineAnticipation()
                            {
                                Symbols = symbols,
                                Count = anticipationCount,
                                HitSound = hitSound,
                                RequiredSymbolCountForVFX = requiredSymbolCount,
                                MatchSound = matchSound,
                                SkipWild = skipWild
                            });
                            break;
                        case "Line":
                            anticipation.Add(new LineAnticipation()
                            {
                                Symbols = symbols,
                                Count = anticipationCount,
                                HitSound = hitSound,
                                RequiredSymbolCountForVFX = requiredSymbolCount,
                                MatchSound = matchSound,
                                SkipWild = skipWild
                            });
                            break;
                        case "Scatter":
                            anticipation.Add(new ScatterAnticipation()
                            {
                                Symbols = symbols,
                                Count = anticipationCount,
                                HitSound = hitSound,
                                RequiredSymbolCountForVFX = requiredSymbolCount,
                                MatchSound = matchSound,
                                SkipWild=skipWild
                            });
                            break;
                        // Super symbol anticipation takes no Count, so column 2 is ignored for
                        // this type.
                        case "SuperSymbol":
                            anticipation.Add(new SuperSymbolAnticipation()
                            {
                                Symbols = symbols,
                                HitSound = hitSound,
                                RequiredSymbolCountForVFX = requiredSymbolCount,
                                MatchSound = matchSound,
                                SkipWild=skipWild
                            });
                            break;
                    }
                }
            }

            if(AnticipationVariant.ConfigData.Count != variant) throw new Exception("Variants not in order for Anticipation tab");
            AnticipationVariant.ConfigData.Add(anticipation);
        }

        /// <summary>
        /// Reads payout rows after a header, builds each payout through CreatePayout and validates
        /// every symbol name it mentions. It also collects the symbol strings of non-credit payouts
        /// into this variant's special symbol list.
        /// </summary>
        private void PopulateRewardTable(IExcelDataReader excelReader, int variant)
        {
            string specialSymbols = string.Empty;
            payouts = new List<Payout>();
            SymbolVariants.SetVariant(variant);

            //Remove header
            excelReader.Read();

            while(excelReader.Read())
            {
                
                //Valid rule for adding a payout

                if (!string.IsNullOrEmpty(excelReader.GetString(0)))
                {
                    // Columns 5 to 7 are optional. Narrower sheets give a non-fixed payout, the
                    // "default" payline set and a cap of -1.
                    bool fixedPayout = excelReader.FieldCount > 5 ? excelReader.GetBoolean(5) : false;
                    string paylineSet = excelReader.FieldCount > 6 ? excelReader.GetString(6) : null;
                    // A blank cap cell also gives -1.
                    int cap = excelReader.FieldCount > 7 && excelReader.IsDBNull(7) == false ? excelReader.GetInt32(7) : -1;

                    // An empty payline set cell becomes "default", the same as a missing column.
                    if(string.IsNullOrEmpty(paylineSet)) paylineSet = "default";

                    var payout = CreatePayout(excelReader.GetString(0),
                        excelReader.GetString(1),
                        this.MachineCategory,
                        excelReader.GetInt32(2),
                        excelReader.GetString(3),
                        excelReader.GetDouble(4),
                        fixedPayout,
                        variant,
                        paylineSet,
                        cap
                        );
                    if(payout == null)
                    {
                        throw new Exception(string.Format("Unknown reward payout Type \"{0}\"", excelReader.GetString(1)));
                    }

                    String symbolsRaw = excelReader.GetString(0);
                    if(!string.IsNullOrEmpty(symbolsRaw))
                    {
                        String[] allPayoutSymbols = symbolsRaw.Split(new char[] { ':' });

                        foreach(String symbolName in allPayoutSymbols)
                        {
                            var testSymbol = SymbolVariants.Current.Find(s => s.Name == symbolName);
                            if(testSymbol == null)
                            {
                                throw new NullReferenceException("Couldnt find symbol " + symbolName + " defined on the Reward tab for machine " + Name);
                            }
                        }
                    }

                    // Payouts of any reward type other than "Credits" add their symbol string.
                    // Rows "Scatter" and "Bonus:Wild" build "Scatter:Bonus:Wild", which splits
                    // into three special symbols.
                    if(excelReader.GetString(3) != "Credits")
                    {
                        if(specialSymbols.Length > 0)
                        {
                            specialSymbols += ":";
                        }
                        specialSymbols += excelReader.GetString(0);
                    }

                    payouts.Add(payout);
                }
            }

            // Payouts and special symbols are appended as a pair, so their ConfigData indexes stay
            // aligned. Only the payout count is checked against the variant.
            if(PayoutVariants.ConfigData.Count != variant) throw new Exception("Variants not in order for Payout tab");
            PayoutVariants.ConfigData.Add(payouts);
            // With no non-credit rows, splitting the empty string gives a list holding one empty
            // string.
            SpecialSymbolVariants.ConfigData.Add(specialSymbols.Split(new char[] { ':' }).ToList());
        }

        /// <summary>
        /// Builds a payout subclass from one reward row's values. The type string picks the class,
        /// the symbol string is resolved against the variant's symbols, and the result is keyed and
        /// validated. An unrecognised type returns null, which PopulateRewardTable turns into an
        /// exception.
        /// </summary>
        protected Payout CreatePayout(string symbol, string type, string category, int count, string rewardType, double amount, bool fixedPayout, int variant, string paylineSet = "default", int cap = -1)
        {
            Payout payout = null;

            // Called with the variant before any SymbolVariants.Current lookup below, including
            // calls made from outside PopulateRewardTable.
            SymbolVariants.SetVariant(variant);
            
            // Line, DynamicScatter and IndependantScatter resolve a single named symbol. The
            // set-based types hand the raw, possibly colon-separated, string to PopulateSet.
            switch(type)
            {
                case "Line":
                    payout = new LinePayout()
                    {
                        Symbol = SymbolVariants.Current.Find(s => s.Name == symbol),
                        Type = type,
                        Count = count,
                        RewardType = rewardType,
                        Amount = amount,
                        MachineCategory = category,
                        FixedPayout = fixedPayout,
                        PaylineSet = paylineSet,
                        Cap = cap
                    };
                    break;
                case "SetLine":
                    SetLinePayout setLinePayout = new SetLinePayout()
                    {
                        Type = type,
                        Count = count,
                        RewardType = rewardType,
                        Amount = amount,
                        MachineCategory = category,
                        FixedPayout = fixedPayout,
                        PaylineSet = paylineSet,
                        Cap = cap
                    };

                    setLinePayout.PopulateSet(symbol, SymbolVariants.Current);

                    payout = setLinePayout;
                    break;
                case "OrderedLine":
                    OrderedLinePayout orderedLinePayout = new OrderedLinePayout()
                    {
                        Type = type,
                        Count = count,
                        RewardType = rewardType,
                        Amount = amount,
                        MachineCategory = category,
                        FixedPayout = fixedPayout,
                        PaylineSet = paylineSet,
                        Cap = cap
                    };

                    orderedLinePayout.PopulateSet(symbol, SymbolVariants.Current);
                    payout = orderedLinePayout;
                    break;
                case "UnorderedLine":
                    payout = new UnorderedLinePayout()
                    {
                        Type = type,
                        Count = count,
                        RewardType = rewardType,
                        Amount = amount,
                        MachineCategory = category,
                        FixedPayout = fixedPayout,
                        PaylineSet = paylineSet,
                        Cap = cap
                    };
                    // An unordered line takes a set only when the string holds a colon. Otherwise
                    // the single named symbol is used.
                    if (symbol.Contains(":"))
                    {
                        (payout as UnorderedLinePayout).PopulateSet(symbol, SymbolVariants.Current);
                    }
                    else
                    {
                        payout.Symbol = SymbolVariants.Current.Find(s => s.Name == symbol);
                    }
                    break;
                case "Scatter":
                    payout = new ScatterPayout()
                    {
                        Type = type,
                        Count = count,
                        RewardType = rewardType,
                        Amount = amount,
                        FixedPayout = fixedPayout,
                        MachineCategory = category,
                        PaylineSet = paylineSet,
                        Cap = cap
                    };
                    ((ScatterPayout)payout).PopulateSet(symbol, SymbolVariants.Current);
                    break;
                case "ConcurrentScatter":
                    payout = new ConcurrentScatterPayout()
                    {
                        Type = type,
                        Count = count,
                        RewardType = rewardType,
                        Amount = amount,
                        FixedPayout = fixedPayout,
                        MachineCategory = category,
                        PaylineSet = paylineSet,
                        Cap = cap
                    };
                    ((ConcurrentScatterPayout)payout).PopulateSet(symbol, SymbolVariants.Current);
                    break;
                case "DynamicScatter":
                    payout = new DynamicScatterPayout()
                    {
                        Symbol = SymbolVariants.Current.Find(s => s.Name == symbol),
                        Type = type,
                        Count = count,
                        RewardType = rewardType,
                        Amount = amount,
                        FixedPayout = fixedPayout,
                        MachineName = Name,
                        MachineCategory=category,
                        PaylineSet = paylineSet,
                        Cap = cap
                    };
                    ((DynamicScatterPayout)payout).PopulateSet(symbol, SymbolVariants.Current);
                    break;
                case "IndependantScatter":
                    payout = new IndependantScatterPayout()
                    {
                        Symbol = SymbolVariants.Current.Find(s => s.Name == symbol),
                        Type = type,
                        Count = count,
                        RewardType = rewardType,
                        Amount = amount,
                        MachineCategory=category,
                        PaylineSet = paylineSet,
                        FixedPayout = fixedPayout,
                        Cap = cap
                    };
                    break;
            }

            if(payout != null)
            {
                payout.StaticPayout = false;
                // The key combines symbol string, type and count, such as "Wild:Line:5". Two rows
                // with the same three values get the same key.
                payout.Key = symbol + ":" + type + ":" + count;
                payout.Validate();
            }

            return payout;
        }

        /// <summary>
        /// Reads one seed per row with no header row. A first cell of "IGNORE" leaves the variant's
        /// seed list empty.
        /// </summary>
        protected void PopulateSeedConfig(IExcelDataReader excelReader, int variant)
        {

            List<uint> seedConfig = new List<uint>();
                       
            excelReader.Read();

            // The first row is either the IGNORE marker or the first seed, so it is not skipped as
            // a header.
            if(excelReader.GetString(0) != "IGNORE")
            {
                // Seeds are read as 64-bit values and cast to uint. In the default unchecked
                // context, only the low 32 bits are kept.
                seedConfig.Add((uint)excelReader.GetInt64(0));
                while(excelReader.Read())
                {
                    if(excelReader.IsDBNull(0)) continue;

                    seedConfig.Add((uint)excelReader.GetInt64(0));
                }
            }

            // The Seeds variant must arrive in order, or loading throws.
            if(SeedConfigVariants.ConfigData.Count != variant) throw new Exception("Seeds tab not in order");
            SeedConfigVariants.ConfigData.Add(seedConfig);
        }

        /// <summary>
        /// Reads payline blocks and stores every parsed line as the next PaylineVariants entry.
        /// Each block is VisibleSymbolsPerReel rows long, its first row carries the line number in
        /// column 0, and columns 1 to ReelCount mark that row on each reel. Lines are then grouped
        /// by their first row on reel 0, and each group is numbered into buckets.
        /// </summary>
        private void PopulatePaylines(IExcelDataReader excelReader, int variant)
        {
            List<Payline> allTheLines = new List<Payline>();
            Dictionary<int, List<Payline>> keyedPaylines = new Dictionary<int, List<Payline>>();
            // Records lines already filed under a reel-0 row, so a line marking several rows on
            // reel 0 is keyed only by the first of them.
            HashSet<Payline> probablySupersets = new HashSet<Payline>();

            while(excelReader.Read())
            {
                // Rows with a number of 0 or less are passed over. A positive number starts a
                // block and is used as the Payline index.
                int paylineCount = excelReader.GetInt32(0);
                if(paylineCount > 0) // Ignore nonlinking headers
                {
                    //Header for a single payline. has the unique pay for that payline.
                    Payline p = new Payline(paylineCount, ReelCount, VisibleSymbolsPerReel);

                    // The header row is also row 0 of the block. After the last row, one extra
                    // Read moves past the block, so the outer loop's Read then skips the row
                    // following each block.
                    for(int row = 0; row < VisibleSymbolsPerReel; row++)
                    {
                        // for each reel
                        for(int reel = 0; reel < ReelCount; reel++)
                        {
                            // A positive cell puts this row of this reel on the line. A value of
                            // -1 instead marks the position disabled, and 0 does neither.
                            if(excelReader.GetInt32(reel + 1) > 0)
                            {
                                // Use the first position to key the set.
                                if(reel == 0 && !probablySupersets.Contains(p))
                                {
                                    // Groups are keyed by the row index on reel 0 and created the
                                    // first time that row is seen.
                                    if(!keyedPaylines.ContainsKey(row))
                                    {
                                        keyedPaylines.Add(row, new List<Payline>());
                                    }

                                    List<Payline> keyedLines = keyedPaylines[row];
                                    keyedLines.Add(p);
                                    probablySupersets.Add(p);
                                }

                                // Set the slot's mask value as true.
                                p.Mask[reel][row] = true;
                            }
                            else if(excelReader.GetInt32(reel + 1) == -1) // Utilize a no pay, -1 value to set this step's value as disabled
                            {
                                // A disabled position is recorded separately from the line's mask.
                                p.DisabledMask[reel][row] = true;
                            }
                        }

                        // Go on to the next row.
                        excelReader.Read();
                    }

                    // Lines keep the order of their blocks in the sheet, whatever their numbers.
                    allTheLines.Add(p);
                }
            }

            // Numbers the lines in each reel-0 row group separately. Rows with no lines starting
            // there are skipped.
            for(int row = 0; row < VisibleSymbolsPerReel; row++)
            {
                if(!keyedPaylines.ContainsKey(row)) continue;

                int index = 0;
                List<Payline> keyedLines = keyedPaylines[row];
                keyedLines.Sort((a, b) => a.Index - b.Index);
                // Give all of our keyed lines a weight
                foreach(Payline p in keyedLines)
                {
                    p.BucketIndex = index;
                    index++;
                }

                // Make sure all keyed lines know how many choices there are
                foreach(Payline p in keyedLines)
                {
                    // Here MaxBucketIndex is the group's size, so the three lines above all get 3.
                    p.MaxBucketIndex = index;
                }
            }

            // The PayLines variant must arrive in order, or loading throws.
            if(PaylineVariants.ConfigData.Count != variant) throw new Exception("Variants not in order for Payline tab");
            PaylineVariants.ConfigData.Add(allTheLines);
        }

        /// <summary>
        /// Collects column 0 of every row as a hex colour string. There is no header row, so the
        /// first row is a colour too.
        /// </summary>
        protected List<string> LoadPaylineColors(IExcelDataReader excelReader)
        {
            List<string> hexValues = new List<string>();
            while(excelReader.Read())
            {
                hexValues.Add(excelReader.GetString(0));
            }
            return hexValues;
        }

        /// <summary>
        /// Reads paytable entries after a header: type, symbol name, image and text, plus optional
        /// experiment and variant columns. The symbol is looked up in the Current symbol set.
        /// </summary>
        private void PopulatePaytableLayout(IExcelDataReader excelReader)
        {
            PaytableLayout = new List<PaytableEntry>();

            //Remove header
            excelReader.Read();

            var symbols = SymbolVariants.Current;
            
            while(excelReader.Read())
            {
                var symbolName = excelReader.GetString(1);

                Symbol symbol = null;
                if (!string.IsNullOrEmpty(symbolName))
                {
                    symbol = symbols.Find(s => s.Name == symbolName);
                }

                string experiment = null;
                // Experiment and variant are read only when the sheet is wide enough. Otherwise
                // they stay null and 0.
                if(excelReader.FieldCount>4)
                {
                    experiment = excelReader.GetString(4);
                }

                int variant = 0;
                if(excelReader.FieldCount > 5)
                {
                    variant = excelReader.GetInt32(5);
                }

                PaytableLayout.Add(new PaytableEntry()
                {
                    Type   = excelReader.GetString(0),
                    Symbol = symbol,
                    Image  = excelReader.GetString(2),
                    Text   = excelReader.GetString(3),
                    Experiment = experiment,
                    Variant = variant
                });
            }
        }

        /// <summary>
        /// Builds one weighted layout per reel and stores it as the next LayoutVariants entry, with
        /// the tall symbol names found alongside it in TallSymbolVariants. Each reel uses three
        /// columns per row, for base weight, lucky weight and symbol name.
        /// </summary>
        private void PopulateReelLayout(IExcelDataReader excelReader, int variant)
        {
            var machineLayout = new WeightedMachineLayout();

            //Add reel layouts to the weights.
            for(var i = 0; i < ReelCount; i++)
            {
                machineLayout.Add(new WeightedReelLayout());
            }

            var symbols = SymbolVariants.Current;
            // Variant 0 reads SymbolVariants.Current. A higher variant reads its own symbol set
            // when that set was loaded, and otherwise falls back to Current.
            if(variant > 0 && variant < SymbolVariants.ConfigData.Count)
            {
                symbols = SymbolVariants.ConfigData[variant];
            }

            List<string> talls = new List<string>();
            //Remove header
            excelReader.Read();

            while(excelReader.Read())
            {
                for(var i = 0; i < ReelCount; i++)
                {
                    // Reel i reads columns 3i, 3i + 1 and 3i + 2. A cell whose weight is not
                    // positive adds nothing to that reel.
                    if(excelReader.GetInt32(i * 3) > 0 && !String.IsNullOrEmpty(excelReader.GetString((i * 3) + 1)))
                    {
                        int baseWeight = excelReader.GetInt32((i * 3));
                        int luckyWeight = excelReader.GetInt32((i * 3) + 1);
                        string symbolName = excelReader.GetString((i * 3) + 2);
                        string shiftType = null;
                        int subPiecePosition = 0;
                        int totalPieces = 0;

                        // A colon-separated name marks one piece of a tall symbol.
                        // "Tower:2:3:Down" gives name Tower, piece 2 of 3 and shift type Down,
                        // while a piece without a fourth part has no shift type.
                        if(symbolName.Contains(":"))
                        {
                            var data = symbolName.Split(':');
                            symbolName = data[0];
                            subPiecePosition = System.Convert.ToInt32(data[1]);
                            totalPieces = System.Convert.ToInt32(data[2]);
                            if(data.Length > 3)
                            {                                
                                shiftType = data[3];
                            }
                            talls.Add(symbolName);
                        }

                        // Names not found in the chosen symbol set are dropped without error.
                        var symbol = symbols.Find(s => s.Name == symbolName);                       
                        if(symbol != null)
                        {
                            machineLayout[i].Add(new WeightedSymbol()
                            {
                                Symbol = symbol,
                                BaseWeight = baseWeight,
                                LuckyWeight = luckyWeight,
                                SubPiecePosition = subPiecePosition,
                                TotalPieces = totalPieces,
                                ShiftType = shiftType
                            });
                        }
                    }
                }
            }

            // The layout and tall lists are appended as a pair, so both share the variant index.
            // Only the layout count is checked.
            if(LayoutVariants.ConfigData.Count != variant) throw new Exception("Reel tab variants are not in order");
            LayoutVariants.ConfigData.Add(machineLayout);
            TallSymbolVariants.ConfigData.Add(talls);
        }

        /// <summary>
        /// Reads one Symbol per row after a header. The row holds fixed columns 0 to 7 and optional
        /// columns 8 to 18 with defaults, and the list becomes the next SymbolVariants entry. Every
        /// later sheet that names symbols resolves names against these lists.
        /// </summary>
        protected void PopulateSymbols(IExcelDataReader excelReader, int variant)
        {
            List<Symbol> symbols = new List<Symbol>();

            //Remove header
            excelReader.Read();

            while(excelReader.Read())
            {
                double multiplier    = 1;
                // The multiplier stays 1 unless column 8 holds a positive value, so 0 or a
                // negative number also gives 1.
                if (excelReader.FieldCount > 8 && excelReader.GetDouble(8) > 0)
                {
                    multiplier = excelReader.GetDouble(8);
                }

                double holdWeight    = 0;
                if (excelReader.FieldCount > 9 && excelReader.GetDouble(9) >= 0)
                {
                    holdWeight = excelReader.GetDouble(9);
                }

                bool connected = false;
                if(excelReader.FieldCount > 10 && excelReader.GetBoolean(10))
                {
                    connected = true;
                }

                int respinCount      = 0;
                if (excelReader.FieldCount > 11 && excelReader.GetInt32(11) >= 0)
                {
                    respinCount = excelReader.GetInt32(11);
                }

                string respinAnimation  = string.Empty;
                if (excelReader.FieldCount > 12 && excelReader.GetString(12) != null)
                {
                    respinAnimation = excelReader.GetString(12);
                }
                
                int respinCurve     = 0;
                if (excelReader.FieldCount > 13 && excelReader.GetInt32(13) >= 0)
                {
                    respinCurve = excelReader.GetInt32(13);
                }

                string stickyRespinTrigger = string.Empty;
                if(excelReader.FieldCount > 14)
                {
                    stickyRespinTrigger = excelReader.GetString(14);
                }

                string animation = string.Empty;
                if(excelReader.FieldCount > 15)
                {
                    animation = excelReader.GetString(15) ?? animation;
                }

                // The animation scale and Z scale keep their defaults of 0.04 and 0.005 unless the
                // sheet gives a positive value.
                float animationScale = 0.04f;
                if(excelReader.FieldCount > 16)
                {
                    float scale = excelReader.GetFloat(16);
                    if(scale > 0)
                    {
                        animationScale = scale;
                    }
                }

                float animationScaleZ = 0.005f;
                if(excelReader.FieldCount > 17)
                {
                    float zScale = excelReader.GetFloat(17);
                    if(zScale > 0)
                    {
                        animationScaleZ = zScale;
                    }
                }

                string symbolReplacement = string.Empty;
                if (excelReader.FieldCount > 18)
                {
                    symbolReplacement = excelReader.GetString(18) ?? symbolReplacement;
                }

                // Check to see if this config has a match animation that needs to be grabbed from a config 
                string matchAnimationRaw = excelReader.GetString(4);
                string matchAnimation = null;
                string matchAnimationType = null;
                // Column 4 may carry an animation type after a colon. "Glow:Loop" gives animation
                // Glow and type Loop, plain "Glow" leaves the type null, and a blank cell gives an
                // empty animation.
                if(matchAnimationRaw != null && matchAnimationRaw.Contains(':'))
                {
                    string[] data = matchAnimationRaw.Split(':');
                    matchAnimation = data[0];
                    matchAnimationType = data[1];
                }
                else
                {
                    if(matchAnimationRaw == null || matchAnimationRaw == string.Empty)
                    {
                        matchAnimation = string.Empty;
                    }
                    else
                    {
                        matchAnimation = matchAnimationRaw;
                    }
                    
                }

                // Columns 0 to 3 and 5 to 7 map directly to name, type, art, match sound, hit
                // sound and the two anticipation fields. The parsed optional values fill the rest.
                symbols.Add(new Symbol()
                {
                    Name                    = excelReader.GetString(0),
                    Type                    = excelReader.GetString(1),
                    ArtAsset                = excelReader.GetString(2),
                    MatchSound              = excelReader.GetString(3),
                    MatchAnimation          = matchAnimation,
                    MatchAnimationType      = matchAnimationType,
                    HitSound                = excelReader.GetString(5),
                    AnticipationSound       = excelReader.GetString(6),
                    AnticipationAnimation   = excelReader.GetString(7),
                    Multiplier              = multiplier,
                    SyncHiddenWeight        = holdWeight,
                    ConnectedSymbol         = connected,
                    RespinCount             = respinCount,
                    RespinAnimation         = respinAnimation,
                    RespinCurve             = respinCurve,
                    StickyRespinTrigger     = stickyRespinTrigger,
                    Animation               = animation,
                    AnimationScale          = animationScale,
                    AnimationScaleZ         = animationScaleZ,
                    StickyWildReplacement   = symbolReplacement
                });
            }

            // The Symbols variant must arrive in order, because every other loader finds a
            // variant's symbols by its ConfigData index.
            if(SymbolVariants.ConfigData.Count != variant) throw new Exception("Symbol tabs are not in order");
            SymbolVariants.ConfigData.Add(symbols);
        }

        /// <summary>
        /// Reads a header and then rows keyed by column 0. Two keys are special: "UpgradeCosts"
        /// fills SymbolUpgradeCosts and "UnlockCost" sets BonusUnlockCost, and every other key
        /// stores all of its remaining cells as levels.
        /// </summary>
        private void PopulateSymbolLevelConfig(IExcelDataReader excelReader)
        {           
            SymbolLevels = new Dictionary<string,List<double>>();
            SymbolUpgradeCosts = new List<int>();
            excelReader.Read();  // skip header row

            while (excelReader.Read())
            {
                string id = excelReader.GetString(0);

                // Special case: Upgrade cost.
                if (id == "UpgradeCosts")
                {
                    // Costs are read as doubles and cast to int, so 2.9 becomes 2.
                    for(int i=1; i<excelReader.FieldCount; i++)
                    {
                        SymbolUpgradeCosts.Add((int)excelReader.GetDouble(i));
                    }
                    continue;
                }

                // Special case, don't include metadata.
                if (id == "UnlockCost")
                {
                    // Only column 1 of this row is used.
                    BonusUnlockCost = (int)excelReader.GetDouble(1);
                    continue;
                }

                // Takes every column to the right of the key, so the level list is as long as the
                // sheet is wide.
                var levels = new List<double>();
                for (int i=1; i<excelReader.FieldCount; i++)
                {
                    levels.Add(excelReader.GetDouble(i));
                }

                SymbolLevels[id] = levels;
            }
        }

        /// <summary>
        /// Reads hype rows after a header: colon-separated symbols, line type, count, hype type,
        /// landing threshold, weight, win and loss chances, wild flag, duration and hit sound. Each
        /// row builds the subclass its line type names, and the symbols must exist in the variant's
        /// set.
        /// </summary>
        protected void PopulateHypeConfig(IExcelDataReader excelReader, int variant)
        {
            List<Hype> hype = new List<Hype>();
            SymbolVariants.SetVariant(variant);

            //Ignore Header
            excelReader.Read();

            while(excelReader.Read())
            {
                if(excelReader.IsDBNull(0))
                {
                    continue;
                }

                string symbolsRaw = excelReader.GetString(0);
                List<Symbol> symbols = new List<Symbol>();

                if(!string.IsNullOrEmpty(symbolsRaw))
                {
                    string[] symbolNames = symbolsRaw.Split(new char[] { ':' });
                    foreach(string symbolName in symbolNames)
                    {
                        Symbol symbol = SymbolVariants.Current.Find(s => s.Name == symbolName);
                        if(symbol == null)
                        {
                            throw new NullReferenceException("Couldnt find symbol " + symbolName + " defined on the Hype tab");
                        }
                        symbols.Add(symbol);
                    }

                    // Line types are matched case-sensitively. Each branch reads the same eleven
                    // columns.
                    if (excelReader.GetString(1) == "OrderedLine"){
                        OrderedLineHype olHype = new OrderedLineHype()
                        {
                            Symbols = symbols,
                            LineType = excelReader.GetString(1),
                            Count = excelReader.GetInt32(2),
                            HypeType = excelReader.GetString(3),
                            NumSymbolsLandedBeforeHypeWinStarts = excelReader.GetInt32(4),
                            Weight = excelReader.GetInt32(5),
                            HypeChanceOnWin = excelReader.GetDouble(6),
                            HypeChanceOnLoss = excelReader.GetDouble(7),
                            IsWildCombinable = excelReader.GetBoolean(8),
                            HypeSeconds = excelReader.GetFloat(9),
                            HitSound = excelReader.GetString(10)
                        };

                        // An ordered line needs exactly Count symbols, in the same way as the
                        // Anticipation sheet.
                        if (olHype.Symbols.Count != olHype.Count)
                        {
                            throw new Exception(
                                string.Format(
                                    "OrderedLine Hype with symbols {0} has {1} symbols but count set as {2}",
                                    String.Join(",", symbols.Select(s => s.Name).ToArray()),
                                    symbols.Count,
                                    olHype.Count)
                            );
                        }

                        hype.Add(olHype);
                    }
                    else if (excelReader.GetString(1) == "SetLine")
                    {
                        hype.Add(new SetLineHype()
                        {
                            Symbols = symbols,
                            LineType = excelReader.GetString(1),
                            Count = excelReader.GetInt32(2),
                            HypeType = excelReader.GetString(3),
                            NumSymbolsLandedBeforeHypeWinStarts = excelReader.GetInt32(4),
                            Weight = excelReader.GetInt32(5),
                            HypeChanceOnWin = excelReader.GetDouble(6),
                            HypeChanceOnLoss = excelReader.GetDouble(7),
                            IsWildCombinable = excelReader.GetBoolean(8),
                            HypeSeconds = excelReader.GetFloat(9),
                            HitSound = excelReader.GetString(10)
                        });
                    }
                    else if (excelReader.GetString(1) == "Line")
                    {
                        hype.Add(new LineHype()
                        {
                            Symbols = symbols,
                            LineType = excelReader.GetString(1),
                            Count = excelReader.GetInt32(2),
                            HypeType = excelReader.GetString(3),
                            NumSymbolsLandedBeforeHypeWinStarts = excelReader.GetInt32(4),
                            Weight = excelReader.GetInt32(5),
                            HypeChanceOnWin = excelReader.GetDouble(6),
                            HypeChanceOnLoss = excelReader.GetDouble(7),
                            IsWildCombinable = excelReader.GetBoolean(8),
                            HypeSeconds = excelReader.GetFloat(9),
                            HitSound = excelReader.GetString(10)
                        });
                    }
                    else if (excelReader.GetString(1) == "Scatter")
                    {
                        hype.Add(new ScatterHype()
                        {
                            Symbols = symbols,
                            LineType = excelReader.GetString(1),
                            Count = excelReader.GetInt32(2),
                            HypeType = excelReader.GetString(3),
                            NumSymbolsLandedBeforeHypeWinStarts = excelReader.GetInt32(4),
                            Weight = excelReader.GetInt32(5),
                            HypeChanceOnWin = excelReader.GetDouble(6),
                            HypeChanceOnLoss = excelReader.GetDouble(7),
                            IsWildCombinable = excelReader.GetBoolean(8),
                            HypeSeconds = excelReader.GetFloat(9),
                            HitSound = excelReader.GetString(10)
                        });
                    }
                    else if (!excelReader.IsDBNull(1)) // 1 is the only required input, so skip the row without it.
                    {
                        // Reached only when column 1 holds text matching no known type. A blank
                        // column 1 skips the row instead.
                        throw new Exception("Line type is not recognized. Please check spelling and casing.");
                    }
                }
            }

            // The Hype variant must arrive in order, or loading throws.
            if(HypeVariant.ConfigData.Count != variant) throw new Exception("Variants not in order for Hype tab");
            HypeVariant.ConfigData.Add(hype);
        }

        /// <summary>
        /// Reads one symbol per row after a header, with a visual effect resource in column 1 and a
        /// sound resource in column 2. The symbol must exist in the variant's set.
        /// </summary>
        protected void PopulateFlushConfig(IExcelDataReader excelReader, int variant)
        {
            List<FlushVFXConfig> flushes = new List<FlushVFXConfig>();
            SymbolVariants.SetVariant(variant);

            //Ignore Header
            excelReader.Read();

            while(excelReader.Read())
            {
                if(excelReader.IsDBNull(0))
                {
                    continue;
                }

                string symbolNameRaw = excelReader.GetString(0);

                if(!string.IsNullOrEmpty(symbolNameRaw))
                {
                    Symbol symbol = SymbolVariants.Current.Find(s => s.Name == symbolNameRaw);
                    if(symbol == null)
                    {
                        throw new NullReferenceException("Couldnt find symbol " + symbolNameRaw + " defined on the FlushVFX tab.  Multi symbols per line not supported.");
                    }

                    string vfxResource = excelReader.GetString(1);
                    string sfxResource = excelReader.GetString(2);

                    // The resolved Symbol object is stored, not just its name.
                    FlushVFXConfig config = new FlushVFXConfig(symbol, vfxResource, sfxResource);

                    flushes.Add(config);
                }
            }

            if(FlushVFXConfigVariant.ConfigData.Count != variant) throw new Exception("Variants not in order for FlushVFX tab");
            FlushVFXConfigVariant.ConfigData.Add(flushes);
        }

        /// <summary>
        /// Reads progression rows after a header: symbol, stage, goal, spin progress, symbol-land
        /// progress, goal multiplier and trophy count, followed by that many trophy pairs. The
        /// symbol is checked against the variant's set, but the config stores its name.
        /// </summary>
        protected void PopulateMachineProgressionConfig(IExcelDataReader excelReader, int variant)
        {
            List<MachineProgressionConfig> configs = new List<MachineProgressionConfig>();
            SymbolVariants.SetVariant(variant);

            //Ignore Header
            excelReader.Read();

            while(excelReader.Read())
            {
                if(excelReader.IsDBNull(0))
                {
                    continue;
                }

                string symbolNameRaw = excelReader.GetString(0);

                if(!string.IsNullOrEmpty(symbolNameRaw))
                {
                    Symbol symbol = SymbolVariants.Current.Find(s => s.Name == symbolNameRaw);
                    if(symbol == null)
                    {
                        throw new NullReferenceException("Couldnt find symbol " + symbolNameRaw + " defined on the MachineProgression tab.");
                    }

                    int stage = excelReader.GetInt32(1);
                    float goal = excelReader.GetFloat(2);
                    float spinProgress = excelReader.GetFloat(3);
                    float symbolLandProgress = excelReader.GetFloat(4);
                    float goalMultiplier = excelReader.GetFloat(5);
                    int trophyCount = excelReader.GetInt32(6);

                    List<float> trophyDistribution = new List<float>();
                    List<float> trophyMultipliers = new List<float>();

                    // Trophy pairs start at column 7, so trophy i uses columns 2i + 7 and 2i + 8.
                    // A count of 2 reads columns 7 and 8, then 9 and 10, and a blank cell in any
                    // pair throws.
                    for (int i = 0; i < trophyCount; i++)
                    {
                        // The first cell of each pair is a location and the second a multiplier,
                        // in that order.
                        int trophyLocationIndex = i*2 + 7;
                        int trophyMultiplierIndex = trophyLocationIndex + 1;

                        if (excelReader.IsDBNull(trophyLocationIndex) || excelReader.IsDBNull(trophyMultiplierIndex))
                        {
                            throw new NullReferenceException("You've specified " + trophyCount + "# of trophies but there needs to be a trophy location % and a trophy multiplier after each one, in that order.");
                        }
                        trophyDistribution.Add(excelReader.GetFloat(trophyLocationIndex));
                        trophyMultipliers.Add(excelReader.GetFloat(trophyMultiplierIndex));
                    }

                    // Distributions and multipliers are passed as parallel lists of the same
                    // length.
                    MachineProgressionConfig config = new MachineProgressionConfig(symbolNameRaw, stage, goal, spinProgress, symbolLandProgress, goalMultiplier, trophyDistribution,trophyMultipliers);

                    configs.Add(config);
                }
            }

            if(MachineProgressionConfigVariant.ConfigData.Count != variant) throw new Exception("Variants not in order for MachineProgression tab");
            MachineProgressionConfigVariant.ConfigData.Add(configs);
        }

        /// <summary>
        /// Reads a headerless sheet in which every run of VisibleSymbolsPerReel rows is one chain
        /// layout. The cell in column c of row r goes to Grid[c][r], and each Chains sheet replaces
        /// ChainConfigs, so the last one read wins.
        /// </summary>
        protected void PopulateChainConfig(IExcelDataReader excelReader, int variant)
        {
            ChainConfigs = new List<ChainLayout>();
            ChainLayout currentLink = null;
            int currentRow = 0;

            while(excelReader.Read())
            {
                // A new layout is started at the first row of each block.
                if (currentLink == null) currentLink = new ChainLayout(ReelCount, VisibleSymbolsPerReel);

                // Loops over every column of the sheet. The sheet must therefore be no wider than
                // ReelCount, or the grid index fails.
                for (int reel = 0; reel < excelReader.FieldCount; reel++)
                {
                    currentLink.Grid[reel][currentRow] = excelReader.GetInt32(reel);
                }

                // After the block's last row the layout is stored and the row counter resets.
                // Trailing rows that do not fill a block are never stored.
                currentRow++;

                // Load all layouts in a single file.
                if (currentRow >= VisibleSymbolsPerReel)
                {
                    // TotalChainCount is copied from CurrentChainCount as it stands once the whole
                    // grid is filled.
                    currentLink.TotalChainCount = currentLink.CurrentChainCount;
                    this.ChainConfigs.Add(currentLink);
                    currentLink = null;
                    currentRow = 0;
                }
            }
        } // PopulateChainConfig

        /// <summary>
        /// Reads jackpot rows after a header: machine name, trigger threshold, enabled flag and
        /// jackpot count, followed by that many frequency-and-multiplier pairs. The list becomes
        /// the next MultiScatterJackpotConfigVariant entry.
        /// </summary>
        protected void PopulateMultiScatterJackpot(IExcelDataReader excelReader, int variant)
        {
            List<MultiScatterJackpotConfig> configs = new List<MultiScatterJackpotConfig>();

            //Ignore Header
            excelReader.Read();

            while(excelReader.Read())
            {
                if(excelReader.IsDBNull(0)) continue;

                string machineName = excelReader.GetString(0);

                double triggerThreshhold = excelReader.GetDouble(1);

                bool enabled = excelReader.GetBoolean(2);

                int numJacks = excelReader.GetInt32(3);

                List<double> jackMultis = new List<double>();
                List<int> jackFrequency = new List<int>();

                // Pairs start at column 4. A count of 3 reads columns 4 and 5, 6 and 7, then 8 and
                // 9, and a blank cell in any pair throws.
                for(int i = 0; i < numJacks; i++)
                {
                    int frequencyIndex = i * 2 + 4;
                    int multiplierIndex = i * 2 + 5;

                    if(excelReader.IsDBNull(frequencyIndex) || excelReader.IsDBNull(multiplierIndex))
                    {
                        throw new NullReferenceException("You've specified " + numJacks + "# of jackpots but there needs to be a jackpots count and a jackpot multiplier after each one, in that order.");
                    }
                    jackFrequency.Add(excelReader.GetInt32(frequencyIndex));
                    jackMultis.Add(excelReader.GetDouble(multiplierIndex));
                }
                configs.Add(new MultiScatterJackpotConfig(machineName, triggerThreshhold, enabled, jackMultis,jackFrequency));
            }

            if(MultiScatterJackpotConfigVariant.ConfigData.Count != variant) throw new Exception("Variants not in order for MultiScatterJackpotConfigVariant tab");
            MultiScatterJackpotConfigVariant.ConfigData.Add(configs);
        }

        /// <summary>
        /// Returns the first config whose MachineName equals the argument, or null when the current
        /// list is null or has no match.
        /// </summary>
        public MultiScatterJackpotConfig GetMultiScatterJackpotConfigForMachine(string machineName)
        {
            if(this.MultiScatterJackpotConfigs == null) return null;

            return this.MultiScatterJackpotConfigs.Find(conf => conf.MachineName == machineName);
        }

        /// <summary>
        /// Reads racing rows after a header. Each non-blank row supplies nineteen fixed columns, 0
        /// to 18, that map one-to-one onto a RacingConfig, and the list becomes the next
        /// RacingConfigVariant entry.
        /// </summary>
        protected void PopulateRacing(IExcelDataReader excelReader, int variant)
        {
            List<RacingConfig> configs = new List<RacingConfig>();
            SymbolVariants.SetVariant(variant);

            //Remove header
            excelReader.Read();

            while(excelReader.Read())
            {
                if (excelReader.IsDBNull(0)) continue;
                    
                // None of these columns is optional. A sheet narrower than nineteen columns fails
                // on the missing reads.
                int contenders          = excelReader.GetInt32(0);
                int moveMin             = excelReader.GetInt32(1);
                int moveMax             = excelReader.GetInt32(2);
                int maxSeperationDistance = excelReader.GetInt32(3);
                int bigWinMinBoost      = excelReader.GetInt32(4);
                int bigWinMaxBoost      = excelReader.GetInt32(5);
                int smallRewardMin      = excelReader.GetInt32(6);
                int smallRewardMax      = excelReader.GetInt32(7);
                float smallRewardFreq   = excelReader.GetFloat(8);
                int mediumRewardMin     = excelReader.GetInt32(9);
                int mediumRewardMax     = excelReader.GetInt32(10);
                float mediumRewardFreq  = excelReader.GetFloat(11);
                int firstPlace          = excelReader.GetInt32(12);
                int secondPlace         = excelReader.GetInt32(13);
                int thirdPlace          = excelReader.GetInt32(14);
                int placementVariance   = excelReader.GetInt32(15);
                float finishLineDist    = excelReader.GetFloat(16);
                bool allowOverlap       = excelReader.GetBoolean(17);
                int leastSpinsBeforeShowingRewardCollect   = excelReader.GetInt32(18);

                RacingConfig racingConfig = new RacingConfig
                {
                    Contenders = contenders,
                    MoveMin = moveMin,
                    MoveMax = moveMax,
                    MaxSeperationDistance = maxSeperationDistance,
                    BigWinMinBoost = bigWinMinBoost,
                    BigWinMaxBoost = bigWinMaxBoost,
                    SmallRewardMin = smallRewardMin,
                    SmallRewardMax = smallRewardMax,
                    SmallRewardFrequency = smallRewardFreq,
                    MediumRewardMin = mediumRewardMin,
                    MediumlRewardMax = mediumRewardMax,
                    MediumRewardFrequency = mediumRewardFreq,
                    FirstPlace = firstPlace,
                    SecondPlace = secondPlace,
                    ThirdPlace = thirdPlace,
                    PlacementVariance = placementVariance,
                    FinishLineDistance = finishLineDist,
                    AllowRewardOverlap = allowOverlap,
                    LeastSpinsBeforeShowingRewardCollect = leastSpinsBeforeShowingRewardCollect
                };

                configs.Add(racingConfig);

            }
            if(RacingConfigVariant.ConfigData.Count != variant) throw new Exception("Variants not in order for Racing tab");
            RacingConfigVariant.ConfigData.Add(configs);
        }

        /// <summary>
        /// Reads locked-reel rows after a header: colon-separated trigger symbols, type, count,
        /// free flag, comma-separated reel numbers, end condition and spin range, followed by
        /// optional columns 8 to 11. The list becomes the next LockedReelsVariant entry.
        /// </summary>
        protected void PopulateLockedReels(IExcelDataReader excelReader, int variant)
        {
            List<LockedReelsConfig> configs = new List<LockedReelsConfig>();
            SymbolVariants.SetVariant(variant);

            //Remove header
            excelReader.Read();

            while(excelReader.Read())
            {
                if(excelReader.IsDBNull(0))
                {
                    continue;
                }

                string symbolsRaw = excelReader.GetString(0);

                if(!string.IsNullOrEmpty(symbolsRaw))
                {
                    string[] symbolNames = symbolsRaw.Split(new char[] { ':' });
                    foreach(string symbolName in symbolNames)
                    {
                        Symbol symbol = SymbolVariants.Current.Find(s => s.Name == symbolName);
                        // Every trigger name must exist in the variant's set, except "*", which is
                        // accepted as is. The config keeps the raw names, not Symbol objects.
                        if(symbol == null && symbolName != "*")
                        {
                            throw new NullReferenceException("Couldnt find symbol " + symbolName + " in the LockedReels machine config tab.");
                        }
                    }

                    string type = excelReader.GetString(1);
                    int count   = excelReader.GetInt32(2);
                    bool isFree = excelReader.GetBoolean(3);

                    // "1,3" becomes the list 1 and 3. Numbers are kept as written, and a
                    // non-numeric entry makes int.Parse throw.
                    string reelsToLockRaw = excelReader.GetString(4);
                    string[] reelNumbers = reelsToLockRaw.Split(new char[] { ',' });
                    List<int> reelsToLock = new List<int>();
                    foreach(string reelNumber in reelNumbers)
                    {
                        reelsToLock.Add(int.Parse(reelNumber));
                    }

                    // The end condition is stored in lower case, so the sheet's casing does not
                    // matter.
                    string endCondition = excelReader.GetString(5).ToLower();
                    int spinMin = excelReader.GetInt32(6);
                    int spinMax = excelReader.GetInt32(7);

                    string endConditionMeta = string.Empty;
                    if (excelReader.FieldCount>8)
                    {
                        endConditionMeta = excelReader.GetString(8);
                    }

                    bool multiplierConfigEnabled = false; 
                    if (excelReader.FieldCount>9)
                    {
                        multiplierConfigEnabled = excelReader.GetBoolean(9);
                    }

                    // Narrower sheets get an empty end-condition meta value, no multiplier config,
                    // a spin delay of -1 and big wins disabled.
                    float spinDelay = -1f;
                    if (excelReader.FieldCount>10)
                    {
                        spinDelay = excelReader.GetFloat(10);
                    }

                    bool bigWinEnabled = false;
                    if (excelReader.FieldCount>11)
                    {
                        bigWinEnabled = excelReader.GetBoolean(11);
                    }

                    configs.Add(new LockedReelsConfig()
                    {
                        TriggerSymbolNames = symbolNames,
                        Type = type,
                        Count = count,
                        IsFree = isFree,
                        ReelsToLock = reelsToLock,
                        EndCondition = endCondition,
                        SpinMin=spinMin,
                        SpinMax=spinMax,
                        EndConditionMeta = endConditionMeta,
                        MultiplierConfigEnabled = multiplierConfigEnabled,
                        SpinDelay = spinDelay,
                        BigWinEnabled = bigWinEnabled
                    });
                }
            }

            if(LockedReelsVariant.ConfigData.Count != variant) throw new Exception("Variants not in order for LockedReels tab");
            LockedReelsVariant.ConfigData.Add(configs);
        }

        /// <summary>
        /// Reads spin number, minimum multiplier and maximum multiplier rows after a header. The
        /// list becomes the next LockedReelsMultiplierConfigsVariant entry.
        /// </summary>
        protected void PopulateLockedReelsMultiplier(IExcelDataReader excelReader, int variant)
        {
            List<LockedReelsMultiplierConfig> configs = new List<LockedReelsMultiplierConfig>();
            SymbolVariants.SetVariant(variant);

            //Remove header
            excelReader.Read();

            while (excelReader.Read())
            {
                if (excelReader.IsDBNull(0))
                {
                    continue;
                }
                
                int spinNum = excelReader.GetInt32(0);
                int multiplierMin = excelReader.GetInt32(1);
                int multiplierMax = excelReader.GetInt32(2);
                configs.Add(new LockedReelsMultiplierConfig()
                {
                    SpinNum = spinNum,
                    MultiplierMin = multiplierMin,
                    MultiplierMax = multiplierMax,
                });
                
            }

            if (LockedReelsMultiplierConfigsVariant.ConfigData.Count != variant) throw new Exception("Variants not in order for LockedReelsMultiplier tab");
            LockedReelsMultiplierConfigsVariant.ConfigData.Add(configs);
        }

        /// <summary>
        /// Reads progressive rows after a header: level, scalable flag, reset value, cap value, and
        /// minimum and maximum time, with an optional minimum bet. Rows are appended to
        /// ScalingProgressives.
        /// </summary>
        protected void PopulateProgressives(IExcelDataReader excelReader) {

            //Remove header
            excelReader.Read();

            while (excelReader.Read())
            {
                if (excelReader.IsDBNull(0))
                {
                    continue;
                }

                var level = excelReader.GetInt32(0);
                var scalable = excelReader.GetBoolean(1);
                var reset = excelReader.GetFloat(2);
                var cap = excelReader.GetFloat(3);
                var minTime = excelReader.GetFloat(4);
                var maxTime = excelReader.GetFloat(5);
                // Without column 6, the minimum bet is 0.
                float minBet = excelReader.FieldCount > 6 ? excelReader.GetFloat(6) : 0f;

                ScalingProgressives.Add(new ScalingProgressive() {
                    Level = level,
                    Scalable = scalable,
                    ResetValue = reset,
                    CapValue = cap,
                    MinTime = minTime,
                    MaxTime = maxTime,
                    MinBet = minBet
                });
            }
        }

        /// <summary>
        /// Returns the first sound whose range accepts this win at this bet, searching in sheet
        /// order. WinSounds must be loaded and non-empty.
        /// </summary>
        public string GetWinSound(double win, double betAmount)
        {
            WinSound winSound = WinSounds.Find(s => s.WithinRange(win, betAmount));
            if(winSound != null)
            {
                return winSound.SoundName;
            }

            // When no range matches, the last entry in the Sounds sheet is used.
            return WinSounds[WinSounds.Count - 1].SoundName;
        }

        /// <summary>
        /// True only when BalanceType is exactly "Managed".
        /// </summary>
        public bool IsManaged()
        {
            return BalanceType == "Managed";
        }
    }

}   // namespace Engine
