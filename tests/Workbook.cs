using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Tests
{
	/// <summary>
	/// Builds the .xls workbooks the engine's configs read, one sheet per name with its rows of
	/// cells (a string, a number, a bool, or null for a blank cell).
	/// </summary>
	public class Workbook
	{
		private readonly List<KeyValuePair<string, object[][]>> sheets = new List<KeyValuePair<string, object[][]>>();

		public Workbook Sheet(string name, params object[][] rows)
		{
			sheets.Add(new KeyValuePair<string, object[][]>(name, rows));
			return this;
		}

		public static object[] Row(params object[] cells)
		{
			return cells;
		}

		public MemoryStream ToStream()
		{
			var workbook = new HSSFWorkbook();
			foreach (var sheet in sheets)
			{
				ISheet target = workbook.CreateSheet(sheet.Key);
				for (int r = 0; r < sheet.Value.Length; r++)
				{
					IRow row = target.CreateRow(r);
					for (int c = 0; c < sheet.Value[r].Length; c++)
					{
						object value = sheet.Value[r][c];
						if (value == null)
						{
							continue;
						}
						ICell cell = row.CreateCell(c);
						if (value is string text)
						{
							cell.SetCellValue(text);
						}
						else if (value is bool flag)
						{
							cell.SetCellValue(flag);
						}
						else
						{
							cell.SetCellValue(System.Convert.ToDouble(value));
						}
					}
				}
			}
			var stream = new MemoryStream();
			workbook.Write(stream, true);
			stream.Position = 0;
			return stream;
		}

		public string ToFile(string path)
		{
			using (var stream = ToStream())
			{
				File.WriteAllBytes(path, stream.ToArray());
			}
			return path;
		}
	}
}
