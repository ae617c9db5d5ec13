// Stand-in for Ultimate Mobile's in-app billing (UM_InAppPurchaseManager and its result types):
// connecting succeeds, and a purchase ends unpaid unless a test has set TestPurchaseSucceeds.
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class UM_InAppPurchaseManager : SA_Singleton<UM_InAppPurchaseManager>
{
    public static event Action<UM_BillingConnectionResult> OnBillingConnectFinishedAction;
    public static event Action<UM_PurchaseResult> OnPurchaseFlowFinishedAction;

    /// <summary>For tests only: when true, a purchase succeeds with a receipt for the product. The
    /// program leaves it false, so every purchase ends unpaid.</summary>
    public static bool TestPurchaseSucceeds;

    public bool IsInited { get; private set; }

    /// <summary>Connects to the store; the result arrives on the next frame.</summary>
    public void Init()
    {
        IsInited = true;
        MainThread.Post(() => OnBillingConnectFinishedAction?.Invoke(new UM_BillingConnectionResult { isSuccess = true }));
    }

    /// <summary>Runs the store's purchase flow for the product of that id; the result arrives on the
    /// next frame.</summary>
    public void Purchase(string productId)
    {
        var result = new UM_PurchaseResult();
        if (TestPurchaseSucceeds)
        {
            UM_InAppProduct product = UltimateMobileSettings.Instance.InAppProducts.Find(p => p.id == productId);
            var receipt = new JObject
            {
                ["orderId"] = "TEST." + Guid.NewGuid().ToString("N"),
                ["productId"] = product != null ? product.AndroidId : productId,
                ["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                ["purchaseState"] = 0
            };
            result.isSuccess = true;
            result.Google_PurchaseInfo = new GooglePurchaseTemplate { originalJson = receipt.ToString(Newtonsoft.Json.Formatting.None), signature = string.Empty };
        }
        MainThread.Post(() => OnPurchaseFlowFinishedAction?.Invoke(result));
    }
}

public class UM_BaseResult
{
    public bool isSuccess;
}

public class UM_BillingConnectionResult : UM_BaseResult
{
}

public class UM_PurchaseResult : UM_BaseResult
{
    public GooglePurchaseTemplate Google_PurchaseInfo;
}

/// <summary>A Google Play purchase: the receipt JSON and its signature.</summary>
public class GooglePurchaseTemplate
{
    public string originalJson;
    public string signature;
}
