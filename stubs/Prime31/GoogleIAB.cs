// Stand-in for the Prime31 Google Play billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo) and Prime31.Utils. There is no Play store here: billing answers that it is not
// supported, inventory queries and purchases fail, nothing is ever paid. Only a test may complete a
// purchase, through GoogleIABTestHooks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class GooglePurchase
{
    public string productId;
    public string originalJson;
    public string signature;

    public override string ToString()
    {
        return "<GooglePurchase> productId: " + productId;
    }
}

public class GoogleSkuInfo
{
    public string productId;
    public string price;
    public string priceCurrencyCode;

    public override string ToString()
    {
        return "<GoogleSkuInfo> productId: " + productId + ", price: " + price + " " + priceCurrencyCode;
    }
}

public class GoogleIABManager : MonoBehaviour
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string, int> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal const string Unavailable = "Billing service unavailable on this device.";
    internal const int ResponseBillingUnavailable = 3;

    internal static void RaiseBillingNotSupported(string error)
    {
        if (billingNotSupportedEvent != null) billingNotSupportedEvent(error);
    }

    internal static void RaiseQueryInventoryFailed(string error)
    {
        if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(error);
    }

    internal static void RaisePurchaseFailed(string error, int response)
    {
        if (purchaseFailedEvent != null) purchaseFailedEvent(error, response);
    }

    internal static void RaiseConsumeFailed(string error)
    {
        if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error);
    }

    internal static void RaisePurchaseCompleted(GooglePurchase purchase)
    {
        if (purchaseCompleteAwaitingVerificationEvent != null) purchaseCompleteAwaitingVerificationEvent(purchase.originalJson, purchase.signature);
        if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
    }
}

public static class GoogleIAB
{
    public static void init(string publicKey)
    {
        GoogleIABManager.RaiseBillingNotSupported(GoogleIABManager.Unavailable);
    }

    public static void unbindService() { }

    public static void queryInventory(string[] skus)
    {
        GoogleIABManager.RaiseQueryInventoryFailed(GoogleIABManager.Unavailable);
    }

    public static void purchaseProduct(string sku)
    {
        GoogleIABManager.RaisePurchaseFailed(GoogleIABManager.Unavailable, GoogleIABManager.ResponseBillingUnavailable);
    }

    public static void consumeProduct(string sku)
    {
        GoogleIABManager.RaiseConsumeFailed(GoogleIABManager.Unavailable);
    }
}

// FOR TESTS ONLY: nothing in the game or the player calls this. A test calls it to act as the
// store approving a purchase; the store then reports it as awaiting verification and succeeded.
public static class GoogleIABTestHooks
{
    public static void CompletePurchase(string productId, string purchaseData, string signature)
    {
        GooglePurchase purchase = new GooglePurchase();
        purchase.productId = productId;
        purchase.originalJson = purchaseData;
        purchase.signature = signature;
        GoogleIABManager.RaisePurchaseCompleted(purchase);
    }
}

namespace Prime31
{
    public static class Utils
    {
        // Logs an object; a list is logged item by item.
        public static void logObject(object obj)
        {
            IEnumerable list = obj as IEnumerable;
            if (list == null || obj is string)
            {
                Debug.Log(obj);
                return;
            }
            StringBuilder sb = new StringBuilder();
            foreach (object item in list)
            {
                sb.AppendLine(item == null ? "null" : item.ToString());
            }
            Debug.Log(sb.ToString());
        }
    }
}

namespace P31RestKit
{
    // Nothing of this namespace is called; this type lets "using P31RestKit;" resolve.
    public static class NamespaceDoc { }
}
