/*
 * Switches a wild multiplier display between an inactive look and an active look. Activate shows
 * the text "x N" at once and swaps to the active state. StartDeactivate runs the Deactivate
 * coroutine, which keeps the text visible for EndDelay seconds, or for SkippedTextDelay when
 * skipped, then restores the inactive state and hides the text. Both Activate and Deactivate throw
 * if any of the three scene references is unassigned.
 */
using System.Collections;
using UnityEngine;

public class RandomWildMultiplierFeatureView : MonoBehaviour
{
    public GameObject InactiveState;
    public GameObject ActiveState;
    public tk2dTextMesh MultiplierTextField;
    public float StartDelay;
    public float EndDelay;
    public int Multiplier;

    /// <summary>
    /// Zero wait when skipped, so the inactive state comes back on the coroutine's first resume.
    /// </summary>
    private const float SkippedTextDelay = 0f;

    public virtual void Activate()
    {
        if (MultiplierTextField == null)
        {
            throw new System.Exception("Please wire up the Multiplier Text Field for the RandomWildMultiplierTextField");
        }
        if (ActiveState == null)
        {
            throw new System.Exception("Please wire up the ActiveState for the RandomWildMultiplierTextField");
        }
        if (InactiveState == null)
        {
            throw new System.Exception("Please wire up the InActiveState for the RandomWildMultiplierTextField");
        }

        MultiplierTextField.gameObject.SetActive(true);
        MultiplierTextField.text = "x " + Multiplier;
        InactiveState.SetActive(false);
        ActiveState.SetActive(true);
    }

    public virtual void StartDeactivate(bool isSkipped)
    {
        // The coroutine runs on this component, so disabling or destroying the component stops the
        // pending restore.
        StartCoroutine(Deactivate(isSkipped));
    }

    public virtual IEnumerator Deactivate(bool isSkipped)
    {
        if (MultiplierTextField == null)
        {
            throw new System.Exception("Please wire up the Multiplier Text Field for the RandomWildMultiplierTextField");
        }
        if (ActiveState == null)
        {
            throw new System.Exception("Please wire up the ActiveState for the RandomWildMultiplierTextField");
        }
        if (InactiveState == null)
        {
            throw new System.Exception("Please wire up the InActiveState for the RandomWildMultiplierTextField");
        }

        // Shown again even if Activate was not called first, so the text is visible during the
        // wait.
        MultiplierTextField.gameObject.SetActive(true);
        MultiplierTextField.text = "x " + Multiplier;

        float textDelay = EndDelay;
        if (isSkipped)
        {
            textDelay = SkippedTextDelay;
        }
        yield return new WaitForSeconds(textDelay);
        InactiveState.SetActive(true);
        ActiveState.SetActive(false);
        MultiplierTextField.gameObject.SetActive(false);
    }
}
