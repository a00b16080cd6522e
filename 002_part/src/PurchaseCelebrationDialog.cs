/*
 * Shows what a purchase granted: a credit or resource amount that counts up from zero, plus a
 * VIP-point amount that is shown only when the package grants VIP points. SetData chooses between
 * the credits path and the resource path, switching the matching icons and the spray, and then
 * calls UpdateCredits and UpdateVIP. Those add to running targets and start HOTween tweens that
 * drive the Credits and VIP properties by name. Each property setter rewrites its label, so the
 * text follows the tween frame by frame. Start sets both labels to "+0" before any data arrives.
 */
using System;
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Displays the player's rewards after completing a purchase.
/// </summary>
public class PurchaseCelebrationDialog : MonoBehaviour
{
    public tk2dUIItem CloseButton;
    public tk2dTextMesh CreditsText;
    public tk2dTextMesh VIPText;
    public tk2dTextMesh ResourceNameText;
    public tk2dSprite CreditsIcon;
    public tk2dSprite ResourceIcon;
    public GameObject DooberSpray;

    private Tweener CreditTween;
    /// <summary>
    /// Running total that the credit tween heads toward. UpdateCredits adds to it, and nothing in
    /// this class resets it.
    /// </summary>
    private double targetCredits;
    private double credits;

    private Tweener VIPTween;
    /// <summary>
    /// Running total for the VIP tween, kept in the same way as targetCredits.
    /// </summary>
    private double targetVIP;
    private double vip;

    void Start()
    {
        if (CloseButton != null)
        {
            this.CloseButton.OnClick += () => this.gameObject.SetActive(false);
        }

        this.CreditsText.text = string.Format("+{0:n0}", 0);
        this.VIPText.text = string.Format("+{0:n0} VIP", 0);
    }

    public void SetData(PurchasePackage package)
    {
        // The credit amount comes from the purchase manager's last purchased package rather than
        // from package, with any coupon applied.
        double credits = PlatformConstants.PurchaseManager.GetCreditsAfterAppliedCoupon(
            PlatformConstants.PurchaseManager.LastPurchasedPackageCredits);

        // A result of zero or less means no credits to celebrate, so the dialog shows the
        // configured resource instead.
        if (credits > 0)
        {
            this.UpdateCredits(credits);

            if (this.CreditsIcon != null)
            {
                this.CreditsIcon.gameObject.SetActive(true);
            }

            if (this.ResourceIcon != null)
            {
                this.ResourceIcon.gameObject.SetActive(false);
            }

            // Unique to credits celebration, a coin spray or sparkle accompanies the graphic.
            if (this.DooberSpray != null)
            {
                this.DooberSpray.SetActive(true);
            }
        }
        else
        {
            ResourceConfig rc = PlatformConstants.GetConfig<ResourceConfig>();
            // When no ResourceConfig exists, the labels and icons are left as they were and only
            // the spray is hidden.
            if (rc != null)
            {
                if (this.ResourceNameText != null)
                {
                    // For example, a resource named "gems" gives the label "GEMS ADDED:".
                    this.ResourceNameText.text = rc.ResourceName.ToUpper() + " ADDED:";
                }

                // The resource grant also goes through UpdateCredits, so it is shown in
                // CreditsText with the same "+n" format.
                this.UpdateCredits(PlatformConstants.PurchaseManager.GetCreditsAfterAppliedCoupon(
                    package.GetGrantValue(rc.ResourceName)));

                if (this.CreditsIcon != null)
                {
                    this.CreditsIcon.gameObject.SetActive(false);
                }

                if (this.ResourceIcon != null)
                {
                    this.ResourceIcon.gameObject.SetActive(true);
                }
            }

            if (this.DooberSpray != null)
            {
                this.DooberSpray.SetActive(false);
            }
        }

        // Packages with no VIP grant hide the VIP label entirely instead of showing "+0 VIP".
        if (package.GetGrantValue("VIPPoints") > 0)
        {
            this.VIPText.gameObject.SetActive(true);
            this.UpdateVIP(package.GetGrantValue("VIPPoints"));
        }
        else
        {
            this.VIPText.gameObject.SetActive(false);
        }
    }

    public void UpdateCredits(double amount)
    {
        // Adds rather than replaces, so calls with 100 and then 50 roll the label up to 150.
        this.targetCredits += amount;

        if (this.CreditTween != null)
        {
            // Killing the running tween keeps two tweens from writing Credits at once. The new
            // tween starts from the value already on screen and moves to the new total.
            this.CreditTween.Kill();
            this.CreditTween = null;
        }

        // Roll up the credits.
        this.CreditTween = HOTween.To(this, 2.3f /* duration */, new TweenParms()
            .Prop("Credits", new Holoville.HOTween.Plugins.Core.PlugDouble(this.targetCredits)));
    }

    /// <summary>
    /// HOTween finds this property by the string "Credits", so renaming it breaks the roll-up
    /// without any compile error.
    /// </summary>
    public double Credits
    {
        get
        {
            return this.credits;
        }
        set
        {
            this.credits = value;
            // The n0 format rounds to whole numbers and adds group separators for the current
            // culture, e.g. 1234.6 becomes "+1,235".
            this.CreditsText.text = string.Format("+{0:n0}", this.credits);
        }
    }

    public void UpdateVIP(double amount)
    {
        // Same accumulate, kill and restart pattern as UpdateCredits, applied to the VIP total.
        this.targetVIP += amount;

        if (this.VIPTween != null)
        {
            this.VIPTween.Kill();
            this.VIPTween = null;
        }

        // Roll up the VIP points.
        this.VIPTween = HOTween.To(this, 2.3f /* duration */, new TweenParms()
            .Prop("VIP", new Holoville.HOTween.Plugins.Core.PlugDouble(this.targetVIP)));
    }

    /// <summary>
    /// Tweened by the string "VIP". The setter formats each step as "+n VIP".
    /// </summary>
    public double VIP
    {
        get
        {
            return this.vip;
        }
        set
        {
            this.vip = value;
            this.VIPText.text = string.Format("+{0:n0} VIP", this.vip);
        }
    }
}
