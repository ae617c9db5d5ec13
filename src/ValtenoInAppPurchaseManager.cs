/*
 * Runs Android in-app purchases through the billing manager and confirms them with the game
 * server. Awake publishes the instance in StaticScript, and Start connects billing if it isn't
 * already set up. Purchase remembers the product and callback, then starts the purchase flow. On a
 * successful flow the purchase JSON is Base64-encoded and posted to the server. The server's reply
 * is passed to the callback and reported as a payment analytics event, priced from the game's
 * product data.
 */
using UnityEngine;
using System.Collections.Generic;

public class ValtenoInAppPurchaseManager : MonoBehaviour
{
    public delegate void OnPurchaseSuccess(string json);

    public static ValtenoInAppPurchaseManager StaticScript;

    /// <summary>
    /// Caller's callback from the most recent Purchase; a later call replaces it.
    /// </summary>
    private OnPurchaseSuccess _success;

    public bool isInit;
    private bool isAddEvent;
    private bool isSandBox;
    /// <summary>
    /// Product passed to the last Purchase, later matched against product names for the analytics
    /// event.
    /// </summary>
    private string productBuy = string.Empty;

    void Awake()
    {
        StaticScript = this;
    }

    void OnConnectFinished(UM_BillingConnectionResult result) {
        // The handler removes itself after the first connection result, so it runs once per
        // InitData.
        UM_InAppPurchaseManager.OnBillingConnectFinishedAction -= OnConnectFinished;
    }

    #region Public Methods
    // Use this for initialization
    void Start()
    {
        InitData();
    }

    public void InitData()
    {
        if(!UM_InAppPurchaseManager.Instance.IsInited)
        {
            UM_InAppPurchaseManager.OnBillingConnectFinishedAction += OnConnectFinished;
            UM_InAppPurchaseManager.Instance.Init();
        }
    }

    void OnPurchaseFlowFinishedAction (UM_PurchaseResult result){
        // The handler removes itself because Purchase adds it on each call; otherwise handlers
        // would pile up and fire several times. A failed flow posts nothing and never calls
        // _success.
        UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction -= OnPurchaseFlowFinishedAction;
        if(result.isSuccess) {
            DebugManager.staticScript.DebugLog(result.Google_PurchaseInfo.signature);
            DebugManager.staticScript.DebugLog(result.Google_PurchaseInfo.originalJson);
            JSONObject js = new JSONObject();
            js.AddField("receipt_data", MzUtilities.Base64Encode(result.Google_PurchaseInfo.originalJson));
            string str = js.ToString();
            // All whitespace is stripped from the request body. Base64 output has none, so only
            // the JSON formatting is removed.
            str = str.Replace(" ", string.Empty);
            str = str.Replace("\n", string.Empty);
            str = str.Replace("\r", string.Empty);
            str = str.Replace("\t", string.Empty);
            StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlInAppPurchaseAndroid, str, OnRequestInAppSuccess));
        }

    }

    void OnRequestInAppSuccess(string result) {
        if(_success != null) {
            _success(result);
        }
        
        // If no product's name equals productBuy, this empty instance is used, so the event
        // reports price 0 and null name and id.
        InAppData item = new InAppData();
        for (int i = 0; i < GameManager.gameData.inapp_products_android.Count; i++) {
            if(GameManager.gameData.inapp_products_android[i].name.Equals(productBuy)) {
                item = GameManager.gameData.inapp_products_android[i];
                break;
            }
        }
        
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add("AFEventParamPrice", item.price.ToString()); //Giá sản phẩm
        eventValue.Add("AFEventParamContentType ", item.name); //Tên sản phẩm
        eventValue.Add("AFEventParamContentId", item.product_id);  //ProductID
        // The currency is fixed to VND whatever the product.
        eventValue.Add("AFEventParamCurrency ", "VND"); //Loại tiền tệ
        eventValue.Add("AFEventParamQuantity ", "1"); //Số lượng
        
        AppsFlyer.trackRichEvent("af_add_payment_info", eventValue);   
    }

    public void Purchase(string productId, OnPurchaseSuccess onSuccess)
    {
        productBuy = productId;
        DebugManager.staticScript.DebugLog("Purchase " + productId);
        // The handler is subscribed before the purchase starts, so it is in place when the flow
        // finishes.
        UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += OnPurchaseFlowFinishedAction;
        UM_InAppPurchaseManager.Instance.Purchase(productId);
        _success = onSuccess;
    }
    #endregion
}

/// <summary>
/// Product entry from the game data; the analytics event uses its name, price and product_id.
/// </summary>
public class InAppData
{
    public string product_id { get; set; }
    public string apple_id { get; set; }
    public string name { get; set; }
    public double price { get; set; }
    public int coin { get; set; }
    public bool consumable { get; set; }
    public int qualityNum { get; set; }
}
