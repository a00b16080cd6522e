using System;
using System.Collections.Generic;
using System.IO;
using Excel;
using ZallaTix;

/// <summary>
/// The build's version and the platform's configs (RateAppConfig, ResourceConfig, VIPConfig),
/// read from the platform workbook: one sheet per config, named after its class. The RedBlackGamble
/// sheet fills RedBlackGambleFeatureConfigValues (a sheet name can't be that long).
/// </summary>
public static class PlatformConstants
{
    public const string GAME_VERSION = "1.0.0";

    public const string STATS_GAME_VERSION = "1.0.0";

    private static Dictionary<Type, object> configs = new Dictionary<Type, object>();

    public static PurchaseManager PurchaseManager { get; set; } = new PurchaseManager();

    public static void LoadConfigs(Stream stream)
    {
        Dictionary<Type, object> loaded = new Dictionary<Type, object>();
        using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(stream))
        {
            do
            {
                switch (excelReader.Name)
                {
                    case "RateAppConfig":
                        RateAppConfig rateAppConfig = new RateAppConfig();
                        rateAppConfig.PopulateMachineConfig(excelReader);
                        loaded[typeof(RateAppConfig)] = rateAppConfig;
                        break;
                    case "ResourceConfig":
                        ResourceConfig resourceConfig = new ResourceConfig();
                        resourceConfig.PopulateMachineConfig(excelReader);
                        loaded[typeof(ResourceConfig)] = resourceConfig;
                        break;
                    case "VIPConfig":
                        loaded[typeof(VIPConfig)] = new VIPConfig(excelReader);
                        break;
                    case "RedBlackGamble":
                        RedBlackGambleFeatureConfigValues.Populate(excelReader);
                        break;
                }
            }
            while (excelReader.NextResult());
        }
        configs = loaded;
    }

    /// <summary>
    /// Null when the workbook has no sheet for T; the callers check for that.
    /// </summary>
    public static T GetConfig<T>() where T : class
    {
        object config;
        return configs.TryGetValue(typeof(T), out config) ? (T)config : null;
    }
}
