using System.IO;

namespace Engine
{
    /// <summary>
    /// The bonus that only spends one of its bet resource: all it has is its Machine sheet.
    /// </summary>
    public class ConsumeOneConfig : BonusBaseConfig
    {
        public ConsumeOneConfig(Stream fileStream)
        {
            PopulateMachineSheet(fileStream);
        }
    }

    /// <summary>
    /// The timed pick bonus: all it has is its Machine sheet.
    /// </summary>
    public class TimedPickConfig : BonusBaseConfig
    {
        public TimedPickConfig(Stream fileStream)
        {
            PopulateMachineSheet(fileStream);
        }
    }

    /// <summary>
    /// The pick-N bonus: all it has is its Machine sheet.
    /// </summary>
    public class PickNConfig : BonusBaseConfig
    {
        public PickNConfig(Stream fileStream)
        {
            PopulateMachineSheet(fileStream);
        }
    }

    /// <summary>
    /// The wheel spun before free spins: all it has is its Machine sheet.
    /// </summary>
    public class PreFSWheelConfig : BonusBaseConfig
    {
        public PreFSWheelConfig(Stream fileStream)
        {
            PopulateMachineSheet(fileStream);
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
            config.PopulateMachineSheet(fileStream);
            return config;
        }
    }
}
