using UnityEngine;

/// <summary>
/// The bottom bar of the machine screen: the spin button with its label, and a balance display of
/// its own.
/// </summary>
public class SlotMachineBottomUI : MonoBehaviour
{
    public tk2dUIItem SpinButton;
    public tk2dTextMesh SpinLabel;
    public tk2dTextMesh CreditsDisplay;
}
