namespace Engine
{
    /// <summary>
    /// Chains laid over the reel window (Grid[reel][row], each cell the chains on that position),
    /// as the Chains sheet gives them; the breaking-chains feature breaks them during spins.
    /// </summary>
    public class ChainLayout
    {
        public int[][] Grid;

        /// <summary>
        /// The chains the layout started with.
        /// </summary>
        public int TotalChainCount;

        public ChainLayout(int reelCount, int rowCount)
        {
            Grid = new int[reelCount][];
            for (int reel = 0; reel < reelCount; reel++)
            {
                Grid[reel] = new int[rowCount];
            }
        }

        /// <summary>
        /// The chains still on the grid.
        /// </summary>
        public int CurrentChainCount
        {
            get
            {
                int count = 0;
                foreach (int[] reel in Grid)
                {
                    foreach (int chains in reel)
                    {
                        count += chains;
                    }
                }
                return count;
            }
        }

        public ChainLayout DeepCopy()
        {
            ChainLayout copy = new ChainLayout(Grid.Length, Grid.Length > 0 ? Grid[0].Length : 0);
            for (int reel = 0; reel < Grid.Length; reel++)
            {
                Grid[reel].CopyTo(copy.Grid[reel], 0);
            }
            copy.TotalChainCount = TotalChainCount;
            return copy;
        }
    }
}
