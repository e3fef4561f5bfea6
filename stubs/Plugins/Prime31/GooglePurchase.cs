// Stands in for Prime31's Google Play in-app billing plugin (GooglePurchase): one purchase as the
// store reports it.
using System.Collections.Generic;

/// <summary>
/// State of a purchase, with Google Play's codes.
/// </summary>
public enum GooglePurchaseState
{
    Purchased = 0
}

public class GooglePurchase
{
    public string productId;
    public string orderId;
    public string purchaseToken;
    public string originalJson;
    public string packageName;
    public string signature;
    public string developerPayload;
    public GooglePurchaseState purchaseState;

    public override string ToString()
    {
        return string.Format("<GooglePurchase> productId: {0}, orderId: {1}, purchaseState: {2}, developerPayload: {3}", productId, orderId, purchaseState, developerPayload);
    }
}
