/*
 * Plain data holder for a hidden-reels setup with public fields and no logic; the constructor only
 * creates the three collections, empty.
 */
using System.Collections.Generic;
using Engine.Machine.M59.PrizeWalk;

namespace Engine
{
    public class HiddenReelsData
    {
        public int NumReels;
        public int MaxNumSpins;
        public Dictionary<int, int> ReelSwapDictionary;
        public List<WeightedReelLayout> HiddenReels;
        public List<int> ReelReplacementOrderList;
        public MachineSymbols Results;
        public int Checking;

        /// <summary>
        /// Results stays null and the integer fields stay zero until a caller sets them.
        /// </summary>
        public HiddenReelsData()
        {
            ReelSwapDictionary = new Dictionary<int, int>();
            HiddenReels = new List<WeightedReelLayout>();
            ReelReplacementOrderList = new List<int>();
        }
    }
}
