namespace ZallaTix
{
    /// <summary>
    /// The classic machines' bar, whose spin button is an image showing the spin state.
    /// </summary>
    public class ClassicMachineSpecificUI : SlotMachineUI
    {
        public StateButton SpinImageButton;

        public override void SetSpinButtonState(StateButtonState? state, string label)
        {
            base.SetSpinButtonState(state, label);
            if (state.HasValue)
            {
                this.SpinImageButton.State = state.Value;
            }
        }
    }
}
