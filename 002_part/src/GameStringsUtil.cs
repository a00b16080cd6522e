using System.Collections.Generic;
using System.IO;
using Excel;

/// <summary>
/// The game's texts, read from the Strings sheet of the strings workbook (a header row, then
/// Key and Value columns).
/// </summary>
public static class GameStringsUtil
{
    private static Dictionary<string, string> strings = new Dictionary<string, string>();

    public static void Load(Stream stream)
    {
        Dictionary<string, string> loaded = new Dictionary<string, string>();
        using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(stream))
        {
            do
            {
                if (excelReader.Name != "Strings")
                {
                    continue;
                }

                // skip column names
                excelReader.Read();
                while (excelReader.Read())
                {
                    loaded[excelReader.GetString(0)] = excelReader.GetString(1);
                }
            }
            while (excelReader.NextResult());
        }
        strings = loaded;
    }

    /// <summary>
    /// A key with no text shows as the key itself, so a missing string is seen on screen.
    /// </summary>
    public static string GetString(string key)
    {
        string text;
        return strings.TryGetValue(key, out text) ? text : key;
    }
}
