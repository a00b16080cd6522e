using Engine;

/// <summary>
/// When the rate-app dialog may show and what a review earns (RateAppDialogV2 and its five-star
/// fork); a key/value sheet.
/// </summary>
public class RateAppConfig : BaseConfig
{
    public int Days { get; set; }
    public int UserLevel { get; set; }
    public int SessionDaysDelayToShowAgain { get; set; }
    public double BigWinMultiplier { get; set; }
    public double CreditReviewReward { get; set; }
    public string Url { get; set; }
    public string ThankYouMsgTitle { get; set; }
    public string ThankYouMsgBody { get; set; }
}
