using System;

/// <summary>
/// What a PaymentFailure support email reports.
/// </summary>
public class PurchaseFailedPayload
{
    public string PackageName { get; set; }
    public DateTime PurchaseTime { get; set; }
    public string TimeZone { get; set; }
}
