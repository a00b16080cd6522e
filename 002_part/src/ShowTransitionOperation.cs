using UnityEngine;

/// <summary>
/// Plays a transition; without one there is nothing to play and it is done at once.
/// </summary>
public class ShowTransitionOperation : Operation
{
    private readonly SimpleTransition transition;
    private readonly bool showSpinButton;

    public ShowTransitionOperation(SimpleTransition transition, bool showSpinButton)
    {
        this.transition = transition;
        this.showSpinButton = showSpinButton;
    }

    public override void Execute(MonoBehaviour owner)
    {
        if (this.transition == null)
        {
            Complete();
            return;
        }
        // The transition may hide the owner, which would stop the owner's coroutines.
        this.transition.Play(this.showSpinButton, Complete);
    }
}
