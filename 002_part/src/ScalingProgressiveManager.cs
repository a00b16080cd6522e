using System.Collections.Generic;
using Engine;

/// <summary>
/// The scaling progressives of one machine, by level. Each starts at its reset value and, while
/// the player bets at least its MinBet, grows to its cap (the reset value plus CapValue) over a
/// time drawn between its MinTime and MaxTime seconds. One that doesn't scale keeps its reset
/// value.
/// </summary>
public class ScalingProgressiveManager
{
    private readonly Dictionary<int, ScalingProgressive> progressives = new Dictionary<int, ScalingProgressive>();
    private readonly Dictionary<int, double> values = new Dictionary<int, double>();
    private readonly Dictionary<int, float> growTimes = new Dictionary<int, float>();

    public ScalingProgressiveManager(List<ScalingProgressive> progressives)
    {
        foreach (ScalingProgressive progressive in progressives)
        {
            this.progressives[progressive.Level] = progressive;
            this.values[progressive.Level] = progressive.ResetValue;
            this.growTimes[progressive.Level] = UnityEngine.Random.Range(progressive.MinTime, progressive.MaxTime);
        }
    }

    public double GetProgressiveValue(int level)
    {
        return this.values[level];
    }

    /// <summary>
    /// Grows the progressives by what seconds of play at this bet add.
    /// </summary>
    public void Grow(float seconds, double bet)
    {
        foreach (ScalingProgressive progressive in this.progressives.Values)
        {
            if (!progressive.Scalable || bet < progressive.MinBet)
            {
                continue;
            }
            double cap = progressive.ResetValue + progressive.CapValue;
            double step = this.growTimes[progressive.Level] > 0 ? progressive.CapValue * seconds / this.growTimes[progressive.Level] : progressive.CapValue;
            this.values[progressive.Level] = System.Math.Min(cap, this.values[progressive.Level] + step);
        }
    }
}
