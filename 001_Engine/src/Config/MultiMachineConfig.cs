/*
 * Names a multi-machine setup and stores its machines as rows of names, which GetMachineNames
 * flattens into one array.
 */
using System.Collections.Generic;

namespace Engine.Config
{
    public class MultiMachineConfig
    {
        public MultiMachineConfig()
        {
        }

        public string Name { get; set; }

        public List<List<string>> MachineLayout { get; set; }

        public string[] GetMachineNames()
        {
            List<string> names = new List<string>();
            // A null layout gives an empty array. Rows are read top to bottom and left to right,
            // so [[A,B],[C]] yields A, B, C, with duplicates kept.
            if (MachineLayout != null)
            {
                foreach (List<string> row in MachineLayout)
                {
                    foreach (string machine in row)
                    {
                        names.Add(machine);
                    }
                }
            }
            return names.ToArray();
        }
    }
}
