using UnityEngine;
using ZallaTix;

/// <summary>
/// Back to the machine view's bar: the spin button shows, ready to spin.
/// </summary>
public class ShowBetButtonStateOperation : Operation
{
    private readonly SimpleMachineFeature feature;

    public ShowBetButtonStateOperation(SimpleMachineFeature feature)
    {
        this.feature = feature;
    }

    public override void Execute(MonoBehaviour owner)
    {
        SlotMachineUI ui = this.feature.Root.UI.CurrentSlotMachineUI;
        ui.BottomUIOverride.SpinButton.gameObject.SetActive(true);
        ui.SetSpinButtonState(StateButtonState.SpinState, GameStringsUtil.GetString("SPIN"));
        Complete();
    }
}
