using UnityEngine;

/// <summary>
/// The machine screen's bar that shows the player's balance.
/// </summary>
public class SlotMachineUI : MonoBehaviour
{
    public tk2dTextMesh CreditsDisplay;

    public void UpdateCredits(double credits)
    {
        this.CreditsDisplay.text = Util.CreditFormat(credits, false, false);
        this.CreditsDisplay.Commit();
    }
}
