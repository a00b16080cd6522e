using System.IO;
using Excel;

namespace Engine
{
    /// <summary>
    /// The bonus that only spends one of its bet resource: all it has is its Machine sheet.
    /// </summary>
    public class ConsumeOneConfig : BonusBaseConfig
    {
        public ConsumeOneConfig(Stream fileStream)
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
    }

    /// <summary>
    /// The timed pick bonus: all it has is its Machine sheet.
    /// </summary>
    public class TimedPickConfig : BonusBaseConfig
    {
        public TimedPickConfig(Stream fileStream)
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
    }

    /// <summary>
    /// The pick-N bonus: all it has is its Machine sheet.
    /// </summary>
    public class PickNConfig : BonusBaseConfig
    {
        public PickNConfig(Stream fileStream)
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
    }

    /// <summary>
    /// The wheel spun before free spins: all it has is its Machine sheet.
    /// </summary>
    public class PreFSWheelConfig : BonusBaseConfig
    {
        public PreFSWheelConfig(Stream fileStream)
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
    }

    /// <summary>
    /// The memory wheel bonus: all it has is its Machine sheet.
    /// </summary>
    public class SimpleMemoryWheelConfig : BonusBaseConfig
    {
        public static SimpleMemoryWheelConfig FromFile(Stream fileStream)
        {
            var config = new SimpleMemoryWheelConfig();
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    if (excelReader.Name == "Machine")
                    {
                        config.PopulateMachineConfig(excelReader);
                    }
                }
                while (excelReader.NextResult());
            }
            return config;
        }
    }
}
