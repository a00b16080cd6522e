using System;
using Assets.SlotMachineLogic;
using UnityEngine;

/// <summary>
/// The screen's UI root: the dialog manager and the machine UI that shows the balance.
/// </summary>
public class UILogic : MonoBehaviour
{
    public SlotMachineUI CurrentSlotMachineUI;

    public DialogManager DialogManager { get; set; } = new DialogManager();

    /// <summary>
    /// Shows a plain message dialog (prefab DialogPrefabs/GenericDialog); onClose runs when the
    /// player closes it, by either button.
    /// </summary>
    public void ShowGenericDialog(string title, string body, Action onClose, bool showImmediately, bool showCloseButton)
    {
        GenericDialog dialog = this.DialogManager.CreateAndQueueDialog<GenericDialog>("GenericDialog", showImmediately, "DialogPrefabs/");
        dialog.Init(title, body, onClose, showCloseButton);
    }
}
