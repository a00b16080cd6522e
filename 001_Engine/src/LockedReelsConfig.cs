using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// One row of a machine's LockedReels sheet: Count of the trigger symbols ("*" for any) lock
    /// ReelsToLock for between SpinMin and SpinMax respins, until EndCondition.
    /// </summary>
    public class LockedReelsConfig
    {
        public string[] TriggerSymbolNames { get; set; }
        public string Type { get; set; }
        public int Count { get; set; }
        public bool IsFree { get; set; }
        public List<int> ReelsToLock { get; set; }

        /// <summary>
        /// Lower case, as read.
        /// </summary>
        public string EndCondition { get; set; }
        public string EndConditionMeta { get; set; }
        public int SpinMin { get; set; }
        public int SpinMax { get; set; }
        public bool MultiplierConfigEnabled { get; set; }

        /// <summary>
        /// -1 when the sheet gives none.
        /// </summary>
        public float SpinDelay { get; set; }
        public bool BigWinEnabled { get; set; }
    }

    /// <summary>
    /// One row of a machine's LockedReelsMultiplier sheet: the multiplier range for the SpinNum-th
    /// locked respin.
    /// </summary>
    public class LockedReelsMultiplierConfig
    {
        public int SpinNum { get; set; }
        public int MultiplierMin { get; set; }
        public int MultiplierMax { get; set; }
    }
}
