/*
 * First step of the rating flow. The player picks a star count, and Submit stays disabled until a
 * star is chosen. Submitting logs the rating and queues a follow-up: the store-review dialog for 4
 * or more stars, or the support-email dialog below that. The dialog's OnClose is handed to the
 * follow-up. Start marks the dialog as shown for this game version and zeroes the
 * RatingSessionDays counter, and ShouldShow reads both of these to decide when the dialog may
 * appear again. Close unhooks the handlers and clears OnClose before the base close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// RateAppDialogV2: This is the initial rating dialog, which asks the player to rate the game and leave a review.
/// It punts the user to one of two different dialogs, based on their rating.

/// RateAppDialogV2FiveStar: The fork from RateAppDialogV2, asking the user to rate the app on the IOS or Google app store.
/// This blurb appears if the user clicked 4 or more Stars.

/// RateAppDialogV2LowStar: The fork from RateAppDialogV2, asking the user to submit an email to support.
/// This blurb appears if the user clicked fewer than 4 Stars. 
public class RateAppDialogV2 : DialogView
{
    public tk2dUIItem SubmitButton;
    public tk2dSlicedSprite SubmitButtonImage;
    public tk2dUIItem CancelButton;
    public tk2dUIItem CloseButton;
    public String Source;
    public List<tk2dUIItem> StarButtons;
    public List<tk2dSprite> StarImages;

    public Action OnClose { get; set; }

    /// <summary>
    /// -1 until a star is picked, then 1-based (first star = 1).
    /// </summary>
    private Int32 SelectedStarRating { get; set; }

    private Double CreditGrant { get; set; }
    
    void Start()
    {
        StatsManager.Instance.LogEvent("rateDialogView", StatsManager.Instance.BuildPlayerStateStats());
        // Zeroing the counter means that, from now on, ShouldShow needs it to pass the configured
        // delay before showing again.
        UserManager.Instance.User.GetResource("RatingSessionDays").Count = 0;
        // The flag name includes the game version, so each new version starts as if the dialog had
        // never been shown.
        UserManager.Instance.User.SetFlag("RateAppDialogShown" + PlatformConstants.GAME_VERSION);
        this.SelectedStarRating = -1;
        this.EnableSubmitButton(false);

        foreach (var button in this.StarButtons)
        {
            button.OnClickUIItem += this.starButton_OnClickUIItem;
        }

        this.SubmitButton.OnClick += this.SubmitButton_OnClick;
        this.CloseButton.OnClick += this.CloseButton_OnClick;

        if (this.CancelButton != null)
        {
            this.CancelButton.OnClick += this.CloseButton_OnClick;
        }

        // -1 leaves every star unlit.
        SetStarImages(-1);
    }
    
    public void Init(String source)
    {
        this.Source = source;

        if (UserManager.Instance.GetExperiment("PivDataPipeline") > 0)
        {
            Dictionary<string, object> data = new Dictionary<string, object>{
                {"domain", Source},
                {"kingdom", "rateAppV2"},
                {"phylum", "open"}
            };

            PivStatManager.Instance.LogEvent("gameplay", "dialog",
                data);
        }
    }

    public static bool ShouldShow(double bigWinMultiplier)
    {
        // Returns false at once when the flow experiment is off or a rating date is already stored
        // for this game version.
        if (UserManager.Instance.GetExperiment("EnableRateAppFlow") == 0 || UserManager.Instance.User.GetDate("LastRatingDate" + PlatformConstants.GAME_VERSION).HasValue)
        {
            return false;
        }
       
        const int DefaultNumDays = 7;
        const int DefaultUserLevel = 12;

        RateAppConfig rateAppConfig = PlatformConstants.GetConfig<RateAppConfig>();
        int numDays = DefaultNumDays;
        int userLevel = DefaultUserLevel;

        // Config values replace both defaults only when Days is positive. UserLevel is then taken
        // as it stands, even when it is 0.
        if (rateAppConfig != null && rateAppConfig.Days > 0)
        {
            numDays = rateAppConfig.Days;
            userLevel = rateAppConfig.UserLevel;
        }

        // A missing install date counts as now, giving 0 days, which fails the check since numDays
        // is at least 1. Whole days are used, so 7.9 days installed counts as 7.
        int daysInstalled = (int)Math.Floor((DateTime.UtcNow - UserManager.Instance.User.Stats.InstallDate.GetValueOrDefault(DateTime.UtcNow)).TotalDays);

        bool shouldShowRating = daysInstalled >= numDays &&
            (UserManager.Instance.User.Level.LevelNum >= userLevel);

        // True means "may show". It stays true the first time, so there is no delay before the
        // first display.
        bool delayDialogDisplayUntilNextSessionDay = true;
        if (UserManager.Instance.User.HasFlag("RateAppDialogShown" + PlatformConstants.GAME_VERSION))
        {
            Engine.Resource ratingSessionDaysCounter = UserManager.Instance.User.GetResource("RatingSessionDays");
            // Without a config the delay and the big-win multiplier below are 0.
            delayDialogDisplayUntilNextSessionDay = ratingSessionDaysCounter.Count > (rateAppConfig?.SessionDaysDelayToShowAgain ?? 0);
        }

        // For example, with SessionDaysDelayToShowAgain 2, a counter of 2 blocks the dialog and 3
        // allows it. The big-win multiplier must also reach the configured minimum.
        return shouldShowRating && bigWinMultiplier >= (rateAppConfig?.BigWinMultiplier ?? 0) && delayDialogDisplayUntilNextSessionDay;
    }
    
    private void starButton_OnClickUIItem(tk2dUIItem starButton)
    {
        // IndexOf returns -1 for a button that is not in StarButtons, and such clicks are ignored.
        int selectedStarIndex = this.StarButtons.IndexOf(starButton);
        if (selectedStarIndex < 0) 
        {
            return;
        }

        this.SelectedStarRating = selectedStarIndex + 1;

        this.SetStarImages(selectedStarIndex);
        this.EnableSubmitButton(true);
    }

    /// <summary>
    /// Lights the stars up to and including selectedStarIndex, and -1 lights none. When the filled
    /// sprite is not found (id 0), the fill is shown by hiding unlit stars instead.
    /// </summary>
    private void SetStarImages(int selectedStarIndex)
    {
        // Walks StarImages on its own indexing, separate from StarButtons. For selectedStarIndex
        // 2, images 0, 1 and 2 are lit.
        for (int i = 0; i < this.StarImages.Count; i++)
        {
            string spriteName = "rateapp_star";
            if (i <= selectedStarIndex)
            {
                spriteName = "rateapp_star_fun";
            }

            if (this.StarImages[i].GetSpriteIdByName(spriteName) != 0)
            {
                this.StarImages[i].SetSprite(spriteName);
            }
            else
            {
                this.StarImages[i].gameObject.SetActive(i <= selectedStarIndex);
            }
        }
    }

    private void CloseButton_OnClick()
    {
        Close();
    }

    private void SubmitButton_OnClick()
    {
        // Guards against a submit with no rating, in case the button fires while still marked
        // disabled.
        if (this.SelectedStarRating < 0)
        {
            return;
        }

        Dictionary<string, object> rateAppFlowStats = StatsManager.Instance.BuildPlayerStateStats();
        rateAppFlowStats["starRating"] = this.SelectedStarRating.ToString();
        
        StatsManager.Instance.LogEvent("rateDialogStarClicked", rateAppFlowStats);

        if (UserManager.Instance.GetExperiment("PivDataPipeline") > 0)
        {
            Dictionary<string, object> data = new Dictionary<string, object>{
                {"domain", Source},
                {"kingdom", "rateAppV2"},
                {"phylum", "submit"},
                {"value1", SelectedStarRating}
            };

            PivStatManager.Instance.LogEvent("gameplay", "dialog",
                data);
        }

        UILogic ui = GameObject.FindObjectOfType<UILogic>();

        // Ratings of 4 and 5 go to the store-review step. Ratings of 1 to 3 go to the
        // support-email step.
        if (this.SelectedStarRating >= 4)
        {
            RateAppDialogV2FiveStar rateAppV2FiveStar = ui.DialogManager.CreateAndQueueDialog<RateAppDialogV2FiveStar>("RateAppDialog_Step2C", false, "DialogPrefabs/");
            // OnClose is copied to the follow-up before Close below sets it to null, so the
            // caller's callback runs when the follow-up closes instead.
            rateAppV2FiveStar.OnClosed = this.OnClose;
        }
        else
        {
             RateAppDialogV2LowStar rateAppV2LowStar = ui.DialogManager.CreateAndQueueDialog<RateAppDialogV2LowStar>("RateAppDialog_Step2B", false, "DialogPrefabs/");
             rateAppV2LowStar.OnClose = this.OnClose;
        }

        // Closing happens after queuing, so the follow-up is already in the dialog manager's
        // queue.
        Close();
    }

    public override void Close()
    {
        foreach (var b in this.StarButtons)
        {
            b.OnClickUIItem -= this.starButton_OnClickUIItem;
        }

        this.SubmitButton.OnClick -= this.SubmitButton_OnClick;
        this.CloseButton.OnClick -= this.CloseButton_OnClick;

        // Cleared so that this dialog never calls OnClose itself. The follow-up holds its own
        // reference.
        this.OnClose = null;

        base.Close();
    }

    private void EnableSubmitButton(bool enabled)
    {
        // Disabling the collider blocks clicks. The sprite swap and the child component show the
        // state.
        BoxCollider collider = this.SubmitButton.GetComponent<BoxCollider>();

        if (collider != null)
        {
            collider.enabled = enabled;
        }

        if (this.SubmitButtonImage != null)
        {
            string spriteName = "ui_button_chrome_green";
            if (!enabled)
            {
                spriteName = "ui_button_chrome_gray";
            }

            this.SubmitButtonImage.SetSprite(spriteName);
        }

        EnableDisableButton disableComponent = this.SubmitButton.GetComponentInChildren<EnableDisableButton>();
        if (disableComponent != null)
        {
            disableComponent.ToggleButtonState(enabled);
        }
    }
}
