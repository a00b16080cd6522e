using System.Collections.Generic;
using Excel;

/// <summary>
/// The VIP tiers: the VIP points each tier starts at, lowest first. The sheet has a header row,
/// then one row per tier (its name, its points).
/// </summary>
public class VIPConfig
{
    public VIPConfig(IExcelDataReader excelReader)
    {
        this.Tiers = new List<double>();

        // skip column names
        excelReader.Read();
        while (excelReader.Read())
        {
            this.Tiers.Add(excelReader.GetDouble(1));
        }
    }

    public List<double> Tiers { get; set; }
}
