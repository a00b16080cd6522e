/*
 * Follow-up for ratings below 4. The player can send a support email tagged "RateApp" or decline,
 * and each choice is logged to the pipeline when the PivDataPipeline experiment is on. Both
 * buttons end in Close, which unhooks them and runs OnClose once. This dialog sets no rating date.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// Dialog to gather feedback from users who wasn't satisfied by the app. 
/// Feedback is submitted via a support email.
public class RateAppDialogV2LowStar : DialogView
{
    public tk2dUIItem SendEmailButton;
    public tk2dUIItem DeclineButton;
    public Action OnClose;

    void Start()
    {
        // The view event is logged in every case. The pipeline open event is logged only under the
        // experiment.
        StatsManager.Instance.LogEvent("emailFeedbackRequestDialogView", StatsManager.Instance.BuildPlayerStateStats());

        if (UserManager.Instance.GetExperiment("PivDataPipeline") > 0)
        {
            Dictionary<string, object> data = new Dictionary<string, object>{
                {"domain", "rateAppV2"},
                {"kingdom", "rateAppV2LowStar"},
                {"phylum", "open"}
            };

            PivStatManager.Instance.LogEvent("gameplay", "dialog",
                data);
        }

        this.SendEmailButton.OnClick += this.SendEmailButton_OnClick;
        this.DeclineButton.OnClick += this.DeclineButton_OnClick;
    }

    private void DeclineButton_OnClick()
    {
        if (UserManager.Instance.GetExperiment("PivDataPipeline") > 0)
        {
            Dictionary<string, object> data = new Dictionary<string, object>{
                {"domain", "rateAppV2"},
                {"kingdom", "rateAppV2LowStar"},
                {"phylum", "decline"}
            };

            PivStatManager.Instance.LogEvent("gameplay", "dialog",
                data);
        }

        Close();
    }

    private void SendEmailButton_OnClick()
    {
        StatsManager.Instance.LogEvent("emailFeedbackRequestDialogAccept", StatsManager.Instance.BuildPlayerStateStats());

        if (UserManager.Instance.GetExperiment("PivDataPipeline") > 0)
        {
            Dictionary<string, object> data = new Dictionary<string, object>{
                {"domain", "rateAppV2"},
                {"kingdom", "rateAppV2LowStar"},
                {"phylum", "sendEmail"}
            };

            PivStatManager.Instance.LogEvent("gameplay", "dialog",
                data);
        }

        // Sent with a null payload, unlike the payment-failure email, which carries package and
        // time data.
        UserManager.Instance.InvokeSupportEmail("RateApp", null);

        Close();
    }

    public override void Close()
    {
        this.SendEmailButton.OnClick -= SendEmailButton_OnClick;
        this.DeclineButton.OnClick -= DeclineButton_OnClick;

        if (this.OnClose != null)
        {
            // OnClose is the callback passed on from the first rating step. It is set to null
            // after the call, so it runs at most once.
            this.OnClose();
            this.OnClose = null;
        }
        
        base.Close();
    }
}
