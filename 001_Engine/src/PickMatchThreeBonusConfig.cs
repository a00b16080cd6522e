/*
 * Holds the weighted results for the pick-match-three bonus, read from either a parsed list of
 * dictionaries or a binary Excel workbook. The dictionary path always sets `ScaleResult` and
 * supplies defaults for a missing asset or win. The stream path walks every sheet, sending
 * "Machine" to the base populator and "Results" to `PopulateResults`; other sheets are ignored.
 * Only the dictionary constructor sets `RewardRequiredPicks`; if the stream has no "Results"
 * sheet, `PossibleResults` stays null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Engine
{
  public class PickMatchThreeBonusConfig : BonusBaseConfig
  {
    public Int32 RewardRequiredPicks { get; set; }

    private List<PickRandomResult> results;

    public List<PickRandomResult> PossibleResults { get { return results; } }

    public PickMatchThreeBonusConfig(Int32 requiredPicks, List<Object> resultsConfig)
    {
      results = new List<PickRandomResult>();
      RewardRequiredPicks = requiredPicks;

      // Each entry must be a `Dictionary<String, Object>` with "Multiplier" and "Weight" keys, or
      // the cast or the lookup throws.
      foreach (Dictionary<String, Object> result in resultsConfig)
      {
        PickRandomResult parsedResult = new PickRandomResult();
        parsedResult.Multiplier = Convert.ToInt32(result["Multiplier"]);
        // Always true on this path, so every win here scales by the bet.
        parsedResult.ScaleResult = true;
        parsedResult.Weight = Convert.ToInt32(result["Weight"]);

        // A missing Asset becomes an empty string. A missing UnscaledWin wins nothing: no credits.
        parsedResult.Asset = result.ContainsKey("Asset") ? result["Asset"] as String : string.Empty;

        if (result.ContainsKey("UnscaledWin"))
        {
          var resourceConfig = result["UnscaledWin"] as Dictionary<String, Object>;
          // The nested dictionary must carry "ResourceName" and "Amount".
          var resource = new Resource { Name = resourceConfig["ResourceName"] as String, Count = Convert.ToDouble(resourceConfig["Amount"]) };
          parsedResult.UnscaledWin = resource;          
        }
        else
        {
          parsedResult.UnscaledWin = new Resource { Name = "Credits", Count = 0 };
        }

        results.Add(parsedResult);
      }
    }

    public PickMatchThreeBonusConfig(Stream fileStream)
    {
      using (Excel.IExcelDataReader excelReader = Excel.ExcelReaderFactory.CreateBinaryReader(fileStream))
      {
        // do-while handles the first sheet before `NextResult` moves to the next.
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
        } while (excelReader.NextResult());
      }
    }

    void PopulateResults(Excel.IExcelDataReader excelReader)
    {
      results = new List<PickRandomResult>();
      // Skips the header row. The columns are name, count, scale flag, weight, asset and
      // multiplier.
      excelReader.Read();

      while (excelReader.Read())
      {
        results.Add(new PickRandomResult
        {
          UnscaledWin = new Resource { Name = excelReader.GetString(0), Count = excelReader.GetDouble(1) },
          ScaleResult = excelReader.GetBoolean(2),
          Weight = excelReader.GetFloat(3),
          Asset = excelReader.GetString(4),
          Multiplier = excelReader.GetInt32(5)
        });
      }
    }
  }
}
