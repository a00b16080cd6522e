using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// The symbols showing on one reel, row by row.
    /// </summary>
    public class ReelSymbols : List<Symbol>
    {
    }

    /// <summary>
    /// The symbols showing in the reel window, a ReelSymbols per reel: [reel][row].
    /// </summary>
    public class MachineSymbols : List<ReelSymbols>
    {
    }
}
