using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Excel;

namespace Engine
{
    /// <summary>
    /// Base of the configs read from .xls workbooks: reads a key/value sheet (column A a property
    /// name, column B its value) into the matching public properties, the way UserMod.PopulateData
    /// does, and hands every other key to CheckForSpecialConfigEntry.
    /// </summary>
    public class BaseConfig
    {
        /// <summary>
        /// The keys that matched a property, so a config can tell a value that was set from a default.
        /// </summary>
        protected HashSet<string> ParsedMachineConfigKeys { get; private set; }

        public BaseConfig()
        {
            ParsedMachineConfigKeys = new HashSet<string>();
        }

        public void PopulateMachineConfig(IExcelDataReader excelReader)
        {
            var properties = GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);

            while (excelReader.Read())
            {
                string key = excelReader.GetString(0);
                PropertyInfo propertyInfo = Array.Find(properties, p => p.Name == key && p.CanWrite);
                if (key == null || propertyInfo == null || !SetValue(propertyInfo, excelReader))
                {
                    CheckForSpecialConfigEntry(excelReader);
                    continue;
                }
                ParsedMachineConfigKeys.Add(key);
            }
        }

        /// <summary>
        /// For the configs that hold only what their Machine sheet gives.
        /// </summary>
        protected void PopulateMachineSheet(Stream fileStream)
        {
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    if (excelReader.Name == "Machine")
                    {
                        PopulateMachineConfig(excelReader);
                    }
                }
                while (excelReader.NextResult());
            }
        }

        private bool SetValue(PropertyInfo propertyInfo, IExcelDataReader excelReader)
        {
            object value;
            if (!TryReadCell(excelReader, 1, propertyInfo.PropertyType, out value))
            {
                return false;
            }
            propertyInfo.SetValue(this, value, null);
            return true;
        }

        /// <summary>
        /// Reads a cell as a plain property type (text, a number, a flag or an enum's name); false
        /// for any other type.
        /// </summary>
        internal static bool TryReadCell(IExcelDataReader excelReader, int column, Type type, out object value)
        {
            if (type == typeof(string))
            {
                value = excelReader.GetString(column);
            }
            else if (type == typeof(int))
            {
                value = excelReader.GetInt32(column);
            }
            else if (type == typeof(long))
            {
                value = excelReader.GetInt64(column);
            }
            else if (type == typeof(float))
            {
                value = excelReader.GetFloat(column);
            }
            else if (type == typeof(double))
            {
                value = excelReader.GetDouble(column);
            }
            else if (type == typeof(bool))
            {
                value = excelReader.GetBoolean(column);
            }
            else if (type.IsEnum)
            {
                value = Enum.Parse(type, excelReader.GetString(column), true);
            }
            else
            {
                value = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Called for each key that is not a plain property; configs override it for their own rows.
        /// </summary>
        public virtual void CheckForSpecialConfigEntry(IExcelDataReader excelReader)
        {
        }
    }
}
