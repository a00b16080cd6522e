/*
 * Review-request prompt with two text meshes filled from game strings at Start. OK raises
 * OnOKButton and Close logs a review-request cancel, then raises OnClose. Both paths end by
 * closing the dialog.
 */
using System;
using UnityEngine;

// Request to rate app. Only seen if all conditions are met.
public class RateAppRequest : DialogView
{
    public tk2dUIItem CloseButton;
    public tk2dUIItem OKButton;

    public event Action OnOKButton;

    public event Action OnClose;

    public tk2dTextMesh TextContent1;
    public tk2dTextMesh TextContent2;
    
    void Start()
    {
        CloseButton.OnClick += CloseButton_OnClick;
        OKButton.OnClick += OKButton_OnClick;

        TextContent1.text = GameStringsUtil.GetString("RateAppRequestText1");
        // Each mesh is committed right after its text is set, so both are applied in the same
        // Start.
        TextContent1.Commit();
        
        TextContent2.text = GameStringsUtil.GetString("RateAppRequestText2");
        TextContent2.Commit();
    }
    
    private void OKButton_OnClick()
    {
        if (OnOKButton != null)
        {
            OnOKButton();
        }
        
        Close();
    }
    
    private void CloseButton_OnClick()
    {
        // Only the close path logs a stats event. The OK path only raises OnOKButton.
        StatsManager.Instance.LogEvent("reviewRequestDialogCancel", StatsManager.Instance.BuildPlayerStateStats());
        
        if (OnClose != null)
        {
            OnClose();
        }
        
        Close();
    }
}
