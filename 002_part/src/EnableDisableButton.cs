using UnityEngine;

/// <summary>
/// Shows a button's enabled or disabled look: one of two child objects.
/// </summary>
public class EnableDisableButton : MonoBehaviour
{
    public GameObject EnabledState;
    public GameObject DisabledState;

    public void ToggleButtonState(bool enabled)
    {
        this.EnabledState.SetActive(enabled);
        this.DisabledState.SetActive(!enabled);
    }
}
