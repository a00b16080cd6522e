using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Excel;
using Engine.Config;

namespace Engine
{
    /// <summary>
    /// The game-wide config: player levels, machine levels, achievements, progressive jackpots,
    /// VIP points, tournaments and the managed settings. Each list has its own sheet, named as the
    /// property it fills, whose first row names the item's properties; the ManagedGameConfig sheet
    /// is key/value rows. The host reads it at start and sets Instance, which the user and the
    /// machines read.
    /// </summary>
    public class GameConfig
    {
        public static GameConfig Instance { get; set; }

        public GameConfig()
        {
            Levels = new List<Level>();
            MachineLevels = new List<MachineLevel>();
            Achievements = new List<Achievement>();
            AchievementGroupRewards = new List<AchievementGroupReward>();
            ProgressiveJackpotConfigs = new List<ProgressiveJackpotConfig>();
            VIPPoints = new List<VIPPointsConfig>();
            TournamentConfigs = new List<TournamentConfig>();
            ManagedGameConfig = new ManagedGameConfig();
        }

        public GameConfig(Stream fileStream) : this()
        {
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    switch (excelReader.Name)
                    {
                        case "Levels":
                            Levels = PopulateList<Level>(excelReader);
                            break;
                        case "MachineLevels":
                            MachineLevels = PopulateList<MachineLevel>(excelReader);
                            break;
                        case "Achievements":
                            Achievements = PopulateList<Achievement>(excelReader);
                            break;
                        case "AchievementGroupRewards":
                            AchievementGroupRewards = PopulateList<AchievementGroupReward>(excelReader);
                            break;
                        case "ProgressiveJackpotConfigs":
                            ProgressiveJackpotConfigs = PopulateList<ProgressiveJackpotConfig>(excelReader);
                            break;
                        case "VIPPoints":
                            VIPPoints = PopulateList<VIPPointsConfig>(excelReader);
                            break;
                        case "TournamentConfigs":
                            TournamentConfigs = PopulateList<TournamentConfig>(excelReader);
                            break;
                        case "ManagedGameConfig":
                            ManagedGameConfig.PopulateMachineConfig(excelReader);
                            break;
                    }
                }
                while (excelReader.NextResult());
            }
        }

        /// <summary>
        /// In sheet order, which User.UpdateLevel takes to be by RequiredExp ascending.
        /// </summary>
        public List<Level> Levels { get; set; }

        /// <summary>
        /// In order from level 1, so the entry at a level's number is the next level up. The
        /// per-rarity columns are colon-separated, rarity 1 first.
        /// </summary>
        public List<MachineLevel> MachineLevels { get; set; }

        public List<Achievement> Achievements { get; set; }
        public List<AchievementGroupReward> AchievementGroupRewards { get; set; }
        public List<ProgressiveJackpotConfig> ProgressiveJackpotConfigs { get; set; }
        public List<VIPPointsConfig> VIPPoints { get; set; }
        public List<TournamentConfig> TournamentConfigs { get; set; }
        public ManagedGameConfig ManagedGameConfig { get; set; }

        public static string GetMachineXPResourceKey(string machineName)
        {
            return "MachineXP_" + machineName;
        }

        public Level HighestLevel()
        {
            return Levels.LastOrDefault();
        }

        /// <summary>
        /// The achievements the user has not completed.
        /// </summary>
        public List<Achievement> GetActiveAchievements(User user)
        {
            return Achievements.Where(a => !user.Resources.ContainsKey(a.GetCompletionKey())).ToList();
        }

        public List<Achievement> GetActiveAchievements(User user, int group)
        {
            return GetActiveAchievements(user).Where(a => a.Group == group).ToList();
        }

        /// <summary>
        /// The last level in order whose threshold for the machine's rarity the XP reaches; the
        /// first level when none is reached or the rarity has no threshold.
        /// </summary>
        public MachineLevel GetMachineLevelForXP(double xp, int rarity)
        {
            MachineLevel reached = MachineLevels.FirstOrDefault();
            int rarityIndex = rarity - 1;
            foreach (MachineLevel level in MachineLevels)
            {
                if (rarityIndex < 0 || rarityIndex >= level.RequiredXP.Length || xp < level.RequiredXP[rarityIndex])
                {
                    break;
                }
                reached = level;
            }
            return reached;
        }

        public ProgressiveJackpotConfig GetProgressiveConfigForMachine(string machineName)
        {
            return ProgressiveJackpotConfigs.FirstOrDefault(c => c.Id == machineName);
        }

        public bool HasProgressiveConfigForMachine(string machineName)
        {
            return GetProgressiveConfigForMachine(machineName) != null;
        }

        public TournamentConfig GetTournamentConfigForMachine(string machineName)
        {
            return TournamentConfigs.FirstOrDefault(c => c.MachineName == machineName);
        }

        /// <summary>
        /// One item per row after the header row; a row with a blank first cell is skipped, as is
        /// a column whose header names no property.
        /// </summary>
        private static List<T> PopulateList<T>(IExcelDataReader excelReader) where T : new()
        {
            var items = new List<T>();
            if (!excelReader.Read())
            {
                return items;
            }

            var columns = new PropertyInfo[excelReader.FieldCount];
            for (int i = 0; i < columns.Length; i++)
            {
                string header = excelReader.GetString(i);
                columns[i] = header == null ? null : typeof(T).GetProperty(header.Trim(), BindingFlags.Instance | BindingFlags.Public);
            }

            while (excelReader.Read())
            {
                if (excelReader.IsDBNull(0))
                {
                    continue;
                }
                T item = new T();
                for (int i = 0; i < columns.Length; i++)
                {
                    if (columns[i] != null && columns[i].CanWrite)
                    {
                        columns[i].SetValue(item, ReadCell(excelReader, i, columns[i].PropertyType), null);
                    }
                }
                items.Add(item);
            }
            return items;
        }

        /// <summary>
        /// A blank cell gives the type's empty value (an array has no entries).
        /// </summary>
        private static object ReadCell(IExcelDataReader excelReader, int i, Type type)
        {
            if (type == typeof(double[]))
            {
                string text = excelReader.GetString(i);
                return text == null ? new double[0]
                    : text.Split(':').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            }
            if (excelReader.IsDBNull(i))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            object value;
            return BaseConfig.TryReadCell(excelReader, i, type, out value) ? value : excelReader.GetDouble(i);
        }
    }
}
