/*
 * Store-review step for high ratings. Start logs the view and caches UILogic. Decline logs and
 * closes. Accept logs, saves the user and opens the configured store URL. It then either shows a
 * thank-you dialog, whose close handler grants the review reward and stamps LastRatingDate, or
 * stamps the date at once. Close unhooks both buttons and runs OnClosed once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// Primary dialog to rate app. Provides user one step to go to the app store and rate the app. 
public class RateAppDialogV2FiveStar : DialogView
{
    public tk2dUIItem DeclineButton;
    public tk2dUIItem AcceptButton;

    public Action OnClosed { get; set; }

    private Double CreditGrant { get; set; }

    private UILogic UI { get; set; }
    
    void Start()
    {
        StatsManager.Instance.LogEvent("reviewRequestDialogView", StatsManager.Instance.BuildPlayerStateStats());

        // Cached for the thank-you dialog and for the credit refresh in its close handler. If it
        // is null, the reward path is skipped.
        this.UI = GameObject.FindObjectOfType<UILogic>();

        if (UserManager.Instance.GetExperiment("PivDataPipeline") > 0)
        {
            Dictionary<string, object> data = new Dictionary<string, object>{
                {"domain", "rateAppV2"},
                {"kingdom", "rateAppV2FiveStar"},
                {"phylum", "open"}
            };

            PivStatManager.Instance.LogEvent("gameplay", "dialog",
                data);
        }

        this.AcceptButton.OnClick += this.AcceptButton_OnClick;
        this.DeclineButton.OnClick += this.DeclineButton_OnClick;
    }

    private void DeclineButton_OnClick()
    {
        if (UserManager.Instance.GetExperiment("PivDataPipeline") > 0)
        {
            Dictionary<string, object> data = new Dictionary<string, object>{
                {"domain", "rateAppV2"},
                {"kingdom", "rateAppV2FiveStar"},
                {"phylum", "decline"}
            };

            PivStatManager.Instance.LogEvent("gameplay", "dialog",
                data);
        }

        Close();
    }

    private void AcceptButton_OnClick()
    {
        StatsManager.Instance.LogEvent("reviewRequestDialogAccept", StatsManager.Instance.BuildPlayerStateStats());

        if (UserManager.Instance.GetExperiment("PivDataPipeline") > 0)
        {
            Dictionary<string, object> data = new Dictionary<string, object>{
                {"domain", "rateAppV2"},
                {"kingdom", "rateAppV2FiveStar"},
                {"phylum", "accept"}
            };

            PivStatManager.Instance.LogEvent("gameplay", "dialog",
                data);
        }

        // Read before the event, so that it carries the config's review reward; the event is logged
        // only when the thank-you dialog below will grant that reward.
        RateAppConfig config = PlatformConstants.GetConfig<RateAppConfig>();
        // Apart from the experiment check, this condition matches the one that shows the thank-you
        // dialog below.
        if (UserManager.Instance.GetExperiment("PivDataPipeline") > 0 && config != null && config.CreditReviewReward > 0 && this.UI != null)
        {
            Dictionary<string, object> data = new Dictionary<string, object>{
                {"domain", "rateAppV2"},
                {"kingdom", "rateAppV2FiveStar"},
                {"value1", config.CreditReviewReward},
                {"value5", UserManager.Instance.User.Credits}
            };

            PivStatManager.Instance.LogEvent("gameplay", "collect_bonus",
                data);
        }

        // The save comes before the rating date and any reward below are set, so those changes are
        // not part of this save.
        UserManager.Instance.Save(true);

        // Without a config there is no URL, no reward and no rating date, so ShouldShow can offer
        // the flow again.
        if (config != null)
        {
            if (!string.IsNullOrEmpty(config.Url))
            {
                Util.OpenURL(config.Url);
            }

            // Kept in a field because the grant happens later, when the thank-you dialog closes.
            this.CreditGrant = config.CreditReviewReward;
            // The reward is granted only through the thank-you dialog's close handler, so without
            // a UI or with a zero reward no credits are added, and the rating date is set here.
            if (this.CreditGrant > 0 && this.UI != null)
            {
                this.UI.ShowGenericDialog(config.ThankYouMsgTitle, config.ThankYouMsgBody,
                    this.CloseThankYouDialogHandler, false, true);
            }
            else
            {
                UserManager.Instance.User.SetDate("LastRatingDate" + PlatformConstants.GAME_VERSION, DateTime.UtcNow);
            }
        }
        // Runs right after the thank-you dialog is requested, so OnClosed fires before the reward
        // is granted.
        Close();
    }

    private void CloseThankYouDialogHandler()
    {
        // The order is grant, then stamp the date, then play the sound, then refresh the on-screen
        // credits through the cached UI.
        UserManager.Instance.User.Credits += this.CreditGrant;
        UserManager.Instance.User.SetDate("LastRatingDate" + PlatformConstants.GAME_VERSION, DateTime.UtcNow);
        SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);
        this.UI.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits);
    }

    public override void Close()
    {
        AcceptButton.OnClick -= this.AcceptButton_OnClick;
        DeclineButton.OnClick -= this.DeclineButton_OnClick;

        if (this.OnClosed != null)
        {
            // Set to null after the call, so a second Close does not run the callback again.
            this.OnClosed();
            this.OnClosed = null;
        }

        base.Close();
    }
}
