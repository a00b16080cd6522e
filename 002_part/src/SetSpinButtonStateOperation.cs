using UnityEngine;
using ZallaTix;

/// <summary>
/// Puts the spin button in a state with a label; no state is a passing one, in which the button
/// takes no clicks.
/// </summary>
public class SetSpinButtonStateOperation : Operation
{
    private readonly SimpleMachineFeature feature;
    private readonly StateButtonState? state;
    private readonly string label;

    public SetSpinButtonStateOperation(SimpleMachineFeature feature, StateButtonState? state, string label)
    {
        this.feature = feature;
        this.state = state;
        this.label = label;
    }

    public override void Execute(MonoBehaviour owner)
    {
        this.feature.Root.UI.CurrentSlotMachineUI.SetSpinButtonState(this.state, this.label);
        Complete();
    }
}
