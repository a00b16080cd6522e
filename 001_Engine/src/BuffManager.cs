using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// The user's active buffs. Machines add and remove them directly on ActiveBuffs during
    /// spins, and read the ones that apply to them through the getters here.
    /// </summary>
    public class BuffManager
    {
        public BuffManager()
        {
            ActiveBuffs = new List<Buff>();
        }

        public List<Buff> ActiveBuffs { get; set; }

        /// <summary>
        /// A new list, so callers can remove from ActiveBuffs while they walk it.
        /// </summary>
        public List<Buff> GetValidActiveBuffs(string machineName, string machineType)
        {
            return ActiveBuffs.Where(b => (!b.IsMachineSpecific() || b.TargetMachine == machineName)
                && (!b.IsMachineTypeSpecific() || b.TargetMachineType == machineType)).ToList();
        }

        public LockedReelBuff[] GetLockedReels(string machineName)
        {
            return ActiveBuffs.OfType<LockedReelBuff>()
                .Where(b => !b.IsMachineSpecific() || b.TargetMachine == machineName).ToArray();
        }

        public BuffManager DeepCopy()
        {
            return new BuffManager { ActiveBuffs = ActiveBuffs.Select(b => b.DeepCopy()).ToList() };
        }
    }
}
