// Stand-in for the Google Play billing plug-in (global names, as the plug-in has them). It answers
// unpaid: a purchase is refused and logged, and nothing is bought. Only a test's own call to
// AnswerPaidInTests makes it answer paid. Answers and events come on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GooglePurchase
{
    public string productId;
}

public class GoogleSkuInfo
{
    public string productId;
    public string title;
}

public static class GoogleIAB
{
    static bool paid;
    static readonly List<GooglePurchase> held = new List<GooglePurchase>();

    // For tests only: from this call on, purchases are answered as paid.
    public static void AnswerPaidInTests()
    {
        paid = true;
    }

    public static void init(string publicKey)
    {
        Debug.Log("billing: started with key " + publicKey);
    }

    public static void queryInventory(string[] skus)
    {
        var purchases = held.ToList();
        var details = skus.Select(s => new GoogleSkuInfo { productId = s, title = s }).ToList();
        Engine.Post(() => GoogleIABManager.InventoryFound(purchases, details));
    }

    public static void purchaseProduct(string sku)
    {
        if (!paid)
        {
            Debug.Log("billing: the purchase of " + sku + " was not paid");
            return;
        }
        var purchase = new GooglePurchase { productId = sku };
        held.Add(purchase);
        Engine.Post(() => GoogleIABManager.Purchased(purchase));
    }

    public static void consumeProduct(string sku)
    {
        var purchase = held.FirstOrDefault(p => p.productId == sku);
        if (purchase == null)
        {
            Engine.Post(() => GoogleIABManager.ConsumeFailed("The item " + sku + " is not owned"));
            return;
        }
        held.Remove(purchase);
        Engine.Post(() => GoogleIABManager.Consumed(purchase));
    }
}

public static class GoogleIABManager
{
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void InventoryFound(List<GooglePurchase> purchases, List<GoogleSkuInfo> details)
    {
        if (queryInventorySucceededEvent != null)
            queryInventorySucceededEvent(purchases, details);
    }

    internal static void Purchased(GooglePurchase purchase)
    {
        if (purchaseSucceededEvent != null)
            purchaseSucceededEvent(purchase);
    }

    internal static void Consumed(GooglePurchase purchase)
    {
        if (consumePurchaseSucceededEvent != null)
            consumePurchaseSucceededEvent(purchase);
    }

    internal static void ConsumeFailed(string error)
    {
        if (consumePurchaseFailedEvent != null)
            consumePurchaseFailedEvent(error);
    }
}
