/*
 * Each item's click event is subscribed when the operation executes. Each item unsubscribes itself
 * on its first click, and on the count-th click every remaining subscription is dropped. Listeners
 * then hear of the item, and the operation completes. A count of zero completes at once without
 * subscribing.
 */
using System;
using UnityEngine;

/// <summary>
/// Waits for the player to click count of the items, each once; OnItemSelected tells of each.
/// </summary>
public class WaitForSelectionOperation : Operation
{
    private readonly tk2dUIItem[] items;
    private readonly int count;
    private int selected;

    public WaitForSelectionOperation(tk2dUIItem[] items, int count)
    {
        this.items = items;
        this.count = count;
    }

    public event Action<tk2dUIItem> OnItemSelected;

    public override void Execute(MonoBehaviour owner)
    {
        if (this.count == 0)
        {
            Complete();
            return;
        }
        foreach (tk2dUIItem item in this.items)
        {
            item.OnClickUIItem += this.ItemClicked;
        }
    }

    private void ItemClicked(tk2dUIItem item)
    {
        item.OnClickUIItem -= this.ItemClicked;
        this.selected++;
        if (this.selected == this.count)
        {
            foreach (tk2dUIItem other in this.items)
            {
                other.OnClickUIItem -= this.ItemClicked;
            }
        }
        if (this.OnItemSelected != null)
        {
            this.OnItemSelected(item);
        }
        // This check comes after OnItemSelected runs, so a listener sees the last pick before the
        // operation completes.
        if (this.selected == this.count)
        {
            Complete();
        }
    }
}
