// Replacement for the old `Excel` reader API (binary .xls workbooks) that the engine's configs call.
// It hands the reading on to the ExcelDataReader package and converts between numbers and text
// across the getters, as the callers expect: numeric cells are read with GetInt32/GetFloat and
// numbers as text with GetString. A blank cell is IsDBNull, reads as null from GetString and, as
// the old reader answered it, as the type's MinValue from the number getters: the configs skip a
// blank row by testing its number against zero (BundleConfig reads one before its DBNull check).
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Excel
{
	public enum ReadOption
	{
		Strict,
		Loose
	}

	public interface IExcelDataReader : IDisposable
	{
		string Name { get; }
		int FieldCount { get; }
		bool Read();
		bool NextResult();
		bool IsDBNull(int i);
		string GetString(int i);
		int GetInt32(int i);
		long GetInt64(int i);
		float GetFloat(int i);
		double GetDouble(int i);
		bool GetBoolean(int i);
	}

	public static class ExcelReaderFactory
	{
		static ExcelReaderFactory()
		{
			// .xls workbooks store their text in code pages that .NET only knows once registered.
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}

		public static IExcelDataReader CreateBinaryReader(Stream fileStream)
		{
			return new BinaryExcelReader(ExcelDataReader.ExcelReaderFactory.CreateBinaryReader(fileStream));
		}

		public static IExcelDataReader CreateBinaryReader(Stream fileStream, ReadOption option)
		{
			return CreateBinaryReader(fileStream);
		}
	}

	internal class BinaryExcelReader : IExcelDataReader
	{
		private readonly ExcelDataReader.IExcelDataReader reader;

		public BinaryExcelReader(ExcelDataReader.IExcelDataReader reader)
		{
			this.reader = reader;
		}

		public string Name { get { return reader.Name; } }
		public int FieldCount { get { return reader.FieldCount; } }

		public bool Read() { return reader.Read(); }
		public bool NextResult() { return reader.NextResult(); }
		public void Dispose() { reader.Dispose(); }

		// A column past the sheet's width is as blank as an empty cell.
		private object Value(int i)
		{
			if (i < 0 || i >= reader.FieldCount)
			{
				return null;
			}
			object value = reader.GetValue(i);
			if (value is string text && text.Length == 0)
			{
				return null;
			}
			return value;
		}

		public bool IsDBNull(int i) { return Value(i) == null; }

		public string GetString(int i)
		{
			object value = Value(i);
			return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public double GetDouble(int i)
		{
			object value = Value(i);
			if (value == null)
			{
				return double.MinValue;
			}
			if (value is string text)
			{
				return double.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
			}
			return Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}

		public int GetInt32(int i)
		{
			object value = Value(i);
			if (value == null)
			{
				return int.MinValue;
			}
			return value is string || value is double ? Convert.ToInt32(GetDouble(i)) : Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}

		public long GetInt64(int i)
		{
			object value = Value(i);
			if (value == null)
			{
				return long.MinValue;
			}
			return value is string || value is double ? Convert.ToInt64(GetDouble(i)) : Convert.ToInt64(value, CultureInfo.InvariantCulture);
		}

		public float GetFloat(int i) { return IsDBNull(i) ? float.MinValue : (float)GetDouble(i); }

		public bool GetBoolean(int i)
		{
			object value = Value(i);
			if (value is string text)
			{
				double number;
				return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number != 0 : bool.Parse(text.Trim());
			}
			return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
		}
	}
}
