/*
 * Grants and shows extra protection credits for the last purchase. The amount is the purchase
 * manager's protection amount multiplied by the package's "Credits" grant, with any coupon
 * applied. Init adds the credits, logs the event and records the inflow. The OK button refreshes
 * the slot machine credit display before closing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the amount of protection gold received on top of the purchased gold.
/// </summary>
public class PurchaseProtectionDialog : DialogView
{
    public tk2dTextMesh Amount;
    public tk2dUIItem OKButton;
    public Action OnClose;

    private Action OnPurchaseComplete;

    // Use this for initialization
    void Start()
    {

    }

    public virtual void Init()
    {
        if (this.OKButton != null)
        {
            // Each call to Init adds one more subscription, so a second Init would run the OK
            // handler twice per click.
            OKButton.OnClick += OKButton_Click;
        }

        int purchasedCredits = PlatformConstants.PurchaseManager.LastPurchasedPackage.Price;
        // For example, a protection amount of 0.1 on a package granting 1000 credits gives 100
        // before the coupon is applied.
        double protectionCredits = PlatformConstants.PurchaseManager.GetCreditsAfterAppliedCoupon(
            PlatformConstants.PurchaseManager.PurchaseProtection.PurchaseProtectionAmount
            * PlatformConstants.PurchaseManager.LastPurchasedPackage.GetGrantValue("Credits"));

        if (this.Amount != null)
        {
            this.Amount.text = Util.CreditFormat(protectionCredits, false, false);
            // The credits are added only when the Amount label is assigned. The logging and inflow
            // tracking below run either way.
            UserManager.Instance.User.Credits += protectionCredits;
        }
        
        StatsManager.Instance.LogEvent("PurchaseProtectionDialogView", new Dictionary<string, object>{
            {"Amount", protectionCredits}
        }, false);
        
        UserManager.Instance.User.Stats.TrackGenericInflow("Credits", "PurchaseProtection", protectionCredits);
    }

    private void OKButton_Click()
    {
        UILogic ui = GameObject.FindObjectOfType<UILogic>();
        // Needs a UILogic in the scene with a current slot machine UI, or this line throws before
        // Close runs.
        ui.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits);

        this.Close();
    }
}
