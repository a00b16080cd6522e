/*
 * Feedback prompt with OK and Close buttons. OK raises OnOKButton and Close logs an email-feedback
 * cancel and raises OnClose; both then close the dialog. Start fills the text from the game
 * strings and commits it to the mesh.
 */
using System;
using UnityEngine;

// Dialog to gather feedback from user and send to us.
public class RateAppFeedback : DialogView
{
    public tk2dUIItem CloseButton;
    public tk2dUIItem OKButton;

    public event Action OnOKButton;

    public event Action OnClose;

    public tk2dTextMesh TextContent;
    
    void Start()
    {
        this.CloseButton.OnClick += CloseButton_OnClick;
        this.OKButton.OnClick += OKButton_OnClick;

        TextContent.text = GameStringsUtil.GetString("RateAppFeedbackText");
        TextContent.Commit();
    }
    
    private void OKButton_OnClick()
    {
        // OK logs nothing here, so any logging for acceptance is left to subscribers.
        if (OnOKButton != null)
        {
            OnOKButton();
        }
        
        Close();
    }
    
    private void CloseButton_OnClick()
    {
        StatsManager.Instance.LogEvent("emailFeedbackRequestDialogCancel", StatsManager.Instance.BuildPlayerStateStats());
        
        if (OnClose != null)
        {
            OnClose();
        }

        Close();
    }
}
