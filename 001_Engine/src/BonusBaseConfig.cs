/*
 * Extends MachineConfig with a Name and a UseAnteResource flag, leaving all construction to the
 * base constructor.
 */
using Excel; // also known as ExcelLibrary


namespace Engine
{
    public class BonusBaseConfig : MachineConfig
    {
        public string Name { get; set; }
        public bool UseAnteResource { get; set; }

        public BonusBaseConfig() : base()
        {
        }
    }
}
