// Stand-in for the Metaps analytics SDK's MetapsAnalyticsScript: tracked actions, purchases and
// spends are written to the log instead of being sent anywhere.
using UnityEngine;

public class MetapsAnalyticsScript : MonoBehaviour
{
    public static void TrackAction(string action)
    {
        Debug.Log("[Metaps] action: " + action);
    }

    public static void TrackPurchase(string productId, double price, string currency)
    {
        Debug.Log("[Metaps] purchase: " + productId + " " + price + " " + currency);
    }

    public static void TrackSpend(string category, string name, int value)
    {
        Debug.Log("[Metaps] spend: " + category + " " + name + " " + value);
    }
}
