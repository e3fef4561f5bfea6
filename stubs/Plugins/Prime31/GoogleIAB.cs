// Stands in for Prime31's Google Play in-app billing plugin (GoogleIAB, GoogleIABManager). There is
// no store on this machine: billing answers as supported, the inventory lists no products, and a
// purchase answers unpaid. Only a test's own call (PayNextPurchaseForTest) makes a purchase go
// through. Answers come at once, on the caller's thread.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store's answers, as events.
/// </summary>
public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string, int> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;

    internal static void RaiseBillingSupported()
    {
        if (billingSupportedEvent != null) billingSupportedEvent();
    }

    internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus);
    }

    internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
    {
        if (purchaseCompleteAwaitingVerificationEvent != null) purchaseCompleteAwaitingVerificationEvent(purchase.originalJson, purchase.signature);
        if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
    }

    internal static void RaisePurchaseFailed(string error, int response)
    {
        if (purchaseFailedEvent != null) purchaseFailedEvent(error, response);
    }

    internal static void RaiseConsumeSucceeded(GooglePurchase purchase)
    {
        if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase);
    }

    internal static void RaiseConsumeFailed(string error)
    {
        if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error);
    }
}

/// <summary>
/// The calls into the store.
/// </summary>
public static class GoogleIAB
{
    /// <summary>Google Play's response code for a general error.</summary>
    private const int ResponseError = 6;

    private static bool logging;
    private static int orderCount;
    private static readonly List<GooglePurchase> owned = new List<GooglePurchase>();
    private static readonly List<string> paidByTest = new List<string>();

    public static void init(string publicKey)
    {
        Log("init");
        GoogleIABManager.RaiseBillingSupported();
    }

    public static void enableLogging(bool shouldEnable)
    {
        logging = shouldEnable;
    }

    /// <summary>
    /// Answers the owned purchases of the asked products; the store lists no products.
    /// </summary>
    public static void queryInventory(string[] skus)
    {
        Log("queryInventory " + string.Join(",", skus));
        var purchases = owned.FindAll(p => Array.IndexOf(skus, p.productId) >= 0);
        GoogleIABManager.RaiseQueryInventorySucceeded(purchases, new List<GoogleSkuInfo>());
    }

    /// <summary>
    /// Answers unpaid, unless a test has paid for this product beforehand.
    /// </summary>
    public static void purchaseProduct(string sku, string developerPayload)
    {
        Log("purchaseProduct " + sku);
        if (!paidByTest.Remove(sku))
        {
            GoogleIABManager.RaisePurchaseFailed("Unpaid: no payment can be made on this machine", ResponseError);
            return;
        }

        orderCount++;
        var purchase = new GooglePurchase();
        purchase.productId = sku;
        purchase.orderId = "test-order-" + orderCount;
        purchase.purchaseToken = Guid.NewGuid().ToString("N");
        purchase.developerPayload = developerPayload;
        purchase.packageName = string.Empty;
        purchase.signature = string.Empty;
        purchase.purchaseState = GooglePurchaseState.Purchased;
        purchase.originalJson = string.Format("{{\"orderId\":\"{0}\",\"productId\":\"{1}\",\"purchaseToken\":\"{2}\",\"purchaseState\":{3},\"developerPayload\":\"{4}\"}}",
            purchase.orderId, purchase.productId, purchase.purchaseToken, (int)purchase.purchaseState, developerPayload);
        owned.Add(purchase);
        GoogleIABManager.RaisePurchaseSucceeded(purchase);
    }

    /// <summary>
    /// Consumes the first owned purchase of the product; fails when none is owned.
    /// </summary>
    public static void consumeProduct(string sku)
    {
        Log("consumeProduct " + sku);
        var purchase = owned.Find(p => p.productId == sku);
        if (purchase == null)
        {
            GoogleIABManager.RaiseConsumeFailed("Item not owned: " + sku);
            return;
        }
        owned.Remove(purchase);
        GoogleIABManager.RaiseConsumeSucceeded(purchase);
    }

    /// <summary>
    /// For tests only: the next purchase of this product goes through as paid.
    /// </summary>
    public static void PayNextPurchaseForTest(string sku)
    {
        paidByTest.Add(sku);
    }

    private static void Log(string message)
    {
        if (logging)
        {
            Debug.Log("GoogleIAB: " + message);
        }
    }
}
