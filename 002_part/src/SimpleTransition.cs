using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A change of screen on the machine screen, such as "ExitBonus" from a bonus back to the machine
/// view: From hides, To shows, the spin button shows or not, and it takes Duration seconds.
/// </summary>
public class SimpleTransition : MonoBehaviour
{
    public SimpleMachineRoot Root;
    public GameObject From;
    public GameObject To;
    public float Duration;

    public void Play(bool showSpinButton, Action onDone)
    {
        StartCoroutine(this.Run(showSpinButton, onDone));
    }

    private IEnumerator Run(bool showSpinButton, Action onDone)
    {
        this.Root.UI.CurrentSlotMachineUI.BottomUIOverride.SpinButton.gameObject.SetActive(showSpinButton);
        this.From.SetActive(false);
        this.To.SetActive(true);
        yield return new WaitForSeconds(this.Duration);
        onDone();
    }
}
