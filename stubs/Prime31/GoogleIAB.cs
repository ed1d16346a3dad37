// Stand-in for the Prime31 Google Play billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo) and Prime31.Utils. The store answers on a later frame, as the plugin's native side
// calls back: billing is there, an inventory query lists the products asked about (no prices: the
// store's price list is not here) with nothing owned, and every purchase fails, so nothing is ever
// paid. Only a test may complete a purchase, through GoogleIABTestHooks.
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

    internal const string Unpaid = "The purchase was not paid.";
    internal const int ResponseUserCanceled = 1;

    private static readonly Queue<Action> s_answers = new Queue<Action>();
    private static GoogleIABManager s_instance;

    /// <summary>Hands the store's answer to the game on the next frame.</summary>
    internal static void Answer(Action answer)
    {
        if (s_instance == null)
        {
            s_answers.Clear();
            GameObject go = new GameObject("GoogleIABManager");
            DontDestroyOnLoad(go);
            s_instance = go.AddComponent<GoogleIABManager>();
        }
        s_answers.Enqueue(answer);
    }

    private void Update()
    {
        while (s_answers.Count > 0)
        {
            s_answers.Dequeue()();
        }
    }

    internal static void RaiseBillingSupported()
    {
        if (billingSupportedEvent != null) billingSupportedEvent();
    }

    internal static void RaiseQueryInventorySucceeded(string[] skus)
    {
        List<GoogleSkuInfo> products = new List<GoogleSkuInfo>();
        foreach (string sku in skus)
        {
            products.Add(new GoogleSkuInfo { productId = sku, price = string.Empty, priceCurrencyCode = string.Empty });
        }
        if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(new List<GooglePurchase>(), products);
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
        GoogleIABManager.Answer(GoogleIABManager.RaiseBillingSupported);
    }

    public static void unbindService() { }

    public static void queryInventory(string[] skus)
    {
        GoogleIABManager.Answer(() => GoogleIABManager.RaiseQueryInventorySucceeded(skus));
    }

    public static void purchaseProduct(string sku)
    {
        GoogleIABManager.Answer(() => GoogleIABManager.RaisePurchaseFailed(GoogleIABManager.Unpaid, GoogleIABManager.ResponseUserCanceled));
    }

    public static void consumeProduct(string sku)
    {
        GoogleIABManager.Answer(() => GoogleIABManager.RaiseConsumeFailed(GoogleIABManager.Unpaid));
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
