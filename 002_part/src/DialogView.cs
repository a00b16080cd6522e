using Assets.SlotMachineLogic;
using UnityEngine;

/// <summary>
/// Base of the game's dialogs. A dialog opened through a DialogManager tells it when it closes, so
/// the next queued dialog can open.
/// </summary>
public class DialogView : MonoBehaviour
{
    public DialogManager Manager { get; set; }

    public virtual void Open()
    {
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// A closed dialog is gone: its GameObject is destroyed, and a new one is made from the prefab
    /// the next time it is shown.
    /// </summary>
    public virtual void Close()
    {
        this.gameObject.SetActive(false);

        if (this.Manager != null)
        {
            this.Manager.DialogClosed(this);
        }

        Destroy(this.gameObject);
    }
}
