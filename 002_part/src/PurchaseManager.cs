/// <summary>
/// The last purchase and the coupon active for it. The purchase comes from the app store, which
/// is not here: nothing in the client marks a purchase as made.
/// </summary>
public class PurchaseManager
{
    public PurchasePackage LastPurchasedPackage { get; set; }

    /// <summary>
    /// The credits the last purchased package granted, before the coupon.
    /// </summary>
    public double LastPurchasedPackageCredits { get; set; }

    public PurchaseProtection PurchaseProtection { get; set; }

    /// <summary>
    /// The share the active coupon adds to a grant: 0.5 makes 1,000 credits 1,500. Zero when no
    /// coupon is active.
    /// </summary>
    public double CouponBonus { get; set; }

    public double GetCreditsAfterAppliedCoupon(double credits)
    {
        return credits * (1 + this.CouponBonus);
    }
}

/// <summary>
/// The protection offered with a purchase: PurchaseProtectionAmount is the share of the granted
/// credits given again as protection (0.1 gives 1,000 on 10,000).
/// </summary>
public class PurchaseProtection
{
    public double PurchaseProtectionAmount { get; set; }
}
