/*
 * Shows one progressive jackpot value for a named machine in a text mesh. Start puts the text
 * "NULL" in place, and each FixedUpdate looks up the machine's ScalingProgressiveManager, reads
 * the value for ID and writes it through Util.CreditFormat with the two rounding flags and no
 * decimals.
 */
using UnityEngine;

public class SingleProgMeterUpdater : MonoBehaviour
{
    //==============================
    // Public variables
    //==============================
    public int ID;
    /// <summary>
    /// The default "NULL" acts as a marker: FixedUpdate throws until a real name is set.
    /// </summary>
    public string MachineName = "NULL";
    public tk2dTextMesh TextAsset; // Drag TextAsset here
    public bool RoundToThousand; // Round to thousand
    public bool RoundToMillion; // Round to million

    private void Start()
    {
        TextAsset.text = "NULL";
    }

    private void Update()
    {
    }

    //==============================
    // Handle the per-frame behaviours
    //==============================
    private void FixedUpdate()
    {
        if (MachineName == "NULL")
        {
            throw new System.Exception("In ProgUpdater for the current machine:FixedUpdate() - MachineName is \" NULL\"");
        }
        if (TextAsset == null)
        {
            throw new System.Exception("In ProgUpdater for the current machine:FixedUpdate() - TextAsset is  null");
        }

        // Looked up on every fixed step; when no manager exists, the text keeps its last value.
        ScalingProgressiveManager manager = PersistedLogicManager.Instance.GetScalingProgManagerForMachine(MachineName);
        if(manager != null)
        {
            TextAsset.text = Util.CreditFormat(manager.GetProgressiveValue(ID), RoundToThousand, RoundToMillion, Util.DecimalFormat.NoDecimals, false);
        }
    }
}
