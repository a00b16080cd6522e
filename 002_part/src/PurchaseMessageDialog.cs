/*
 * Shows purchase status text through one Show method. Show activates the object, counts the
 * display, remembers the package id and toggles the close and support buttons. ShowWaiting,
 * ShowSuccess and ShowError are preset calls to Show. ShowError switches to the longer text and
 * the support button once this would be the third display or later. The support button opens a
 * support email carrying the remembered package, the current UTC time and the local time zone
 * name.
 */
using System;
using UnityEngine;

/// <summary>
/// Show a status message to the player after they purchase (or attempt to purchase) gold.
/// </summary>
public class PurchaseMessageDialog : MonoBehaviour
{
    public const string DefaultWaitingText = "Waiting for purchase data...";
    public const string DefaultSuccessText = "Purchase Successful! Good luck!";
    public const string DefaultErrorText = "We were unable to process your order at this time. Please check your internet connection or try again in 30 minutes.";
    /// <summary>
    /// Same as DefaultErrorText with an added support sentence. It is used only when the support
    /// button is shown.
    /// </summary>
    public const string DefaultError2Text = "We were unable to process your order at this time. Please check your internet connection or try again in 30 minutes.  For additional support, please contact customer service.";

    public tk2dUIItem CustomerSupportButton;
    public tk2dUIItem CloseButton;
    public tk2dTextMesh Text;

    /// <summary>
    /// Times that this dialog has been shown.  This is used to track if we should display different text.
    /// </summary>
    public int TimesShown { get; private set; }

    /// <summary>
    /// Set by every Show call, so it is null after a success or waiting display.
    /// </summary>
    private string SelectedPackage { get; set; }

    // Use this for initialization
    void Start()
    {
        if (this.CloseButton != null)
        {
            this.CloseButton.OnClick += this.CloseButton_OnClick;
        }

        if (this.CustomerSupportButton != null)
        {
            CustomerSupportButton.OnClick += this.CustomerSupportButton_OnClick;
        }
    }

    private void CloseButton_OnClick()
    {
        this.gameObject.SetActive(false);
    }

    public void Show(string text, string packageId, bool showCloseButton, bool showCustomerSupportButton)
    {
        this.gameObject.SetActive(true);

        // Counts every kind of display and is never reset here. After ShowWaiting (count 1), a
        // first ShowError gets 1+1=2, so it uses the short text. A second ShowError gets 2+1=3, so
        // it uses the long text with support.
        this.TimesShown++;
        this.SelectedPackage = packageId;

        if (this.Text != null)
        {
            this.Text.text = text;
        }

        if (this.CloseButton != null)
        {
            // The waiting display passes false here, so the player cannot dismiss it with the
            // close button.
            this.CloseButton.gameObject.SetActive(showCloseButton);
        }

        if (this.CustomerSupportButton != null)
        {
            this.CustomerSupportButton.gameObject.SetActive(showCustomerSupportButton);
        }
    }

    public void ShowSuccess()
    {
        this.Show(PurchaseMessageDialog.DefaultSuccessText, null, true, false);
    }

    public void ShowWaiting()
    {
        this.Show(PurchaseMessageDialog.DefaultWaitingText, null, false, false);
    }

    public void ShowError(string packageId)
    {
        // From the third display onward, counting this one (Show counts it after this check),
        // the longer text and the support button appear.
        bool isAdvancedError = this.TimesShown + 1 >= 3;

        string errorText = isAdvancedError
                                    ? DefaultError2Text
                                    : DefaultErrorText;

        this.Show(errorText, packageId, true, isAdvancedError);
    }

    private void CustomerSupportButton_OnClick()
    {
        // The payload records the package from the most recent Show call, not from the display on
        // which support was clicked.
        try
        {
            UserManager.Instance.InvokeSupportEmail("PaymentFailure", new PurchaseFailedPayload()
            {
                PackageName = this.SelectedPackage,
                PurchaseTime = DateTime.UtcNow,
                TimeZone = TimeZone.CurrentTimeZone.StandardName
            });
        }
        catch
        {
            // Any exception in the first attempt, whether from reading the time zone name or from
            // the send itself, leads to this second send with an empty time zone. An exception
            // thrown here is not caught.
            UserManager.Instance.InvokeSupportEmail("PaymentFailure", new PurchaseFailedPayload()
            {
                PackageName = this.SelectedPackage,
                PurchaseTime = DateTime.UtcNow,
                TimeZone = string.Empty
            });
        }
    }
}
