using System.Collections.Generic;
using Engine;
using UnityEngine;

/// <summary>
/// One reel of a machine view: the sprites of its visible rows, top to bottom, under its symbol
/// holder.
/// </summary>
public class SimpleReelView : MonoBehaviour
{
    public GameObject SymbolHolder;
    public List<tk2dSprite> Symbols;

    public int VisibleSymbolHeight
    {
        get { return this.Symbols.Count; }
    }

    public tk2dSprite GetSymbolAtIndex(int row)
    {
        return this.Symbols[row];
    }

    /// <summary>
    /// Each row shows its symbol's sprite, by the symbol's name.
    /// </summary>
    public void ShowSymbols(ReelSymbols symbols)
    {
        for (int row = 0; row < this.Symbols.Count; row++)
        {
            this.Symbols[row].SetSprite(symbols[row].Name);
        }
    }
}
