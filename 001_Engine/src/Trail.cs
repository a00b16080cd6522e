using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// The steps of a machine's trail (its Trail sheet): step i grants FreeSpinsPerItem[i] free
    /// spins and multiplies wins by MultiplierPerItem[i].
    /// </summary>
    public class Trail
    {
        public int NumItems { get; set; }
        public List<int> FreeSpinsPerItem { get; set; }
        public List<int> MultiplierPerItem { get; set; }

        public Trail()
        {
            FreeSpinsPerItem = new List<int>();
            MultiplierPerItem = new List<int>();
        }
    }
}
