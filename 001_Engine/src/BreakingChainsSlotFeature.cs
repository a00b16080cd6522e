using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// Chains lie on cells of the reel window (the machine's Chains sheet); every winning symbol
    /// that lands on a chained cell breaks one chain there, and the spin's ChainsDisplayMechanic
    /// lists those cells for the view.
    /// </summary>
    public class BreakingChainsSlotFeature : ISlotFeature
    {
        public BreakingChainsSlotFeature(ChainLayout layout)
        {
            Layout = layout;
        }

        /// <summary>
        /// The chains still on the window.
        /// </summary>
        public ChainLayout Layout { get; private set; }

        /// <summary>
        /// The layout saved with the player's progress, else the machine's layout at the params'
        /// index; null when there is neither.
        /// </summary>
        public static ChainLayout GetStartingLayout(SlotConfig config, BreakingChainsSlotFeatureParams featureParams)
        {
            if (featureParams.SavedLayout != null)
            {
                return featureParams.SavedLayout;
            }
            if (config.ChainConfigs != null && featureParams.LayoutIndex >= 0 && featureParams.LayoutIndex < config.ChainConfigs.Count)
            {
                return config.ChainConfigs[featureParams.LayoutIndex];
            }
            return null;
        }

        public void PreSpinUpdate(MachineSymbols visibleSymbols, User user)
        {
        }

        public void PostSpinUpdate(SpinResult spin, User user)
        {
            IEnumerable<SymbolWithPosition> winningCells = spin.Winnings.OfType<WinningLine>().SelectMany(w => w.GetWinningPaylineSymbols())
                .Concat(spin.Winnings.OfType<WinningScatter>().SelectMany(w => w.Symbols));
            ChainsDisplayMechanic broken = new ChainsDisplayMechanic();
            foreach (var cell in winningCells.Select(s => new { s.x, s.y }).Distinct())
            {
                if (cell.x < Layout.Grid.Length && cell.y < Layout.Grid[cell.x].Length && Layout.Grid[cell.x][cell.y] > 0)
                {
                    Layout.Grid[cell.x][cell.y]--;
                    broken.ChainsToBreak.Add(new Point2(cell.x, cell.y));
                }
            }
            if (broken.ChainsToBreak.Count > 0)
            {
                spin.DisplayMechanics.Add(broken);
            }
        }

        public void PostResourceGrantedUpdate(SpinResult spin, User user)
        {
        }
    }

    /// <summary>
    /// Starts a machine's breaking-chains feature: from a saved layout, or the machine's Chains
    /// layout at LayoutIndex.
    /// </summary>
    public class BreakingChainsSlotFeatureParams : ISlotFeatureParams
    {
        public bool IsEnabled { get; set; }
        public ChainLayout SavedLayout { get; set; }
        public int LayoutIndex { get; set; }
    }
}
