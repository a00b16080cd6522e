using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// One row of a machine's MachineProgression sheet: a stage of the progression meter. Landing
    /// SymbolName moves it by SymbolLandProgress each, a spin without one by SpinProgress; the
    /// stage ends at Goal. Trophy i sits at TrophySpawnLocation[i] (a fraction of the goal) and
    /// pays TrophyMultiplier[i] times the average bet, the goal GoalMultiplier times.
    /// </summary>
    public class MachineProgressionConfig
    {
        public string SymbolName { get; set; }
        public int Stage { get; set; }
        public float Goal { get; set; }
        public float SpinProgress { get; set; }
        public float SymbolLandProgress { get; set; }
        public float GoalMultiplier { get; set; }
        public List<float> TrophySpawnLocation { get; set; }
        public List<float> TrophyMultiplier { get; set; }

        public MachineProgressionConfig(string symbolName, int stage, float goal, float spinProgress, float symbolLandProgress, float goalMultiplier, List<float> trophySpawnLocation, List<float> trophyMultiplier)
        {
            SymbolName = symbolName;
            Stage = stage;
            Goal = goal;
            SpinProgress = spinProgress;
            SymbolLandProgress = symbolLandProgress;
            GoalMultiplier = goalMultiplier;
            TrophySpawnLocation = trophySpawnLocation;
            TrophyMultiplier = trophyMultiplier;
        }
    }
}
