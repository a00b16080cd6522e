/*
 * Records a machine level reached in a spin, with the credits and wheel spins granted for it.
 */
using Engine;
using Engine.Config;

namespace Engine
{
    public class MachineLevelUp
    {
        public MachineLevelUp()
        {
        }

        public MachineLevel Level { get; set; }
        public double GrantedCredits { get; set; }
        public double GrantedWheelSpins { get; set; }
    }
}
