/*
 * Drives the monthly card menu, which sells a normal tier and a higher tier through three payment
 * paths: in-game Gosu coin, Apple in-app or Google in-app. EnableMenu calls Init once to pick the
 * payment type from the server market, check that the products exist and fill the static labels.
 * After that it asks the server for the player's current card. Buy buttons either go through an
 * order id and the SDK payment screen (Gosu) or through the in-app purchase manager, and both
 * paths end by posting the charge with lastTypeSend. The charge response updates _lastData and
 * redraws the active-card group.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonthPaymentManager : MzMenuController
{
    public enum TypeMonthly
	{
		Gosu,
		Apple,
		Google
	}
    private TypeMonthly _type;
	/// <summary>
	/// Setting the type only toggles UI: Gosu objects are shown for Gosu, and the Apple object list
	/// is shown for both Apple and Google.
	/// </summary>
	public TypeMonthly TypePayment
	{
		get{ return _type; }
		set
		{ 
			_type = value;
			for (int i = 0; i < listObjectGosu.Count; i++) {
				if (listObjectGosu[i] != null) {
					listObjectGosu[i].SetActive(_type == TypeMonthly.Gosu);
				}
			}
			for (int i = 0; i < listObjectApple.Count; i++) {
				if (listObjectApple[i] != null) {
					listObjectApple[i].SetActive(_type == TypeMonthly.Apple || _type == TypeMonthly.Google);
				}
			}
		}
	}

	public GameObject ButtonTop;

    public GameObject GroupNone;
    public GameObject GroupActive;

    public GameObject LblCoinAddDailyNormal;
    public GameObject LblCoinAddDailyGod;

    public GameObject LblCoinAddNormal;
    public GameObject LblCoinAddGod;

    public GameObject LblGosuNormal;
    public GameObject LblGosuGod;

    public GameObject LblBenefitNormal;
    public GameObject LblBenefitGod;

    public GameObject Icon;
    public GameObject LblTitle;
    public GameObject LblDayRemain;
    public GameObject LblDetailKnb;
    public GameObject LblBenefit;
    public GameObject LblGosuCoin;

	public GameObject LblPriceAppleNormal;
	public GameObject LblPriceAppleGod;

    string textDetail = GameText.Month_Detail;
    string textBenefit = GameText.Month_Benefit;

	MpResultData _lastData = new MpResultData ();

    /// <summary>
    /// Index 0 of monthly_payment_config is the normal tier and index 1 the higher tier; the price
    /// properties below read amount from these entries.
    /// </summary>
    MonthPaymentData MonthPaymentNormal
    {
        get
        {
            return GameManager.gameData.monthly_payment_config[0];
        }
    }

    MonthPaymentData MonthPaymentGod
    {
        get
        {
            return GameManager.gameData.monthly_payment_config[1];
        }
    }

    int priceGosuNormal
    {
        get{
            return MonthPaymentNormal.amount;
        }
    }

    int priceGosuGod
    {
        get
        {
            return MonthPaymentGod.amount;
        }
    }

	/// <summary>
	/// Filled by CheckingPaymentNormal and CheckingPaymentGod for the Apple and Google markets;
	/// they stay null for Gosu.
	/// </summary>
	InAppData PaymentInAppNormal;
	InAppData PaymentInAppGod;

	protected bool isInit = false;
	/// <summary>
	/// Runs its body only until it succeeds once; isInit is set at the end, so a failed config
	/// check is tried again on the next EnableMenu.
	/// </summary>
	protected void Init()
	{
		//neu chua kiem tra
		if (!isInit) {
			// A market not listed here leaves the setter uncalled, so _type keeps its field
			// default and the object lists are not toggled.
			switch (ServerManager.staticScript.paymentMarket) {
			case ServerManager.VLPaymentMarket.GOSU:
				TypePayment = TypeMonthly.Gosu;
				break;
			case ServerManager.VLPaymentMarket.APPLE:
				TypePayment = TypeMonthly.Apple;
				break;
			case ServerManager.VLPaymentMarket.GOOGLE:
				TypePayment = TypeMonthly.Google;
				break;
			
			}
            // The checks also store the in-app products. Because of short-circuiting, the
            // higher-tier check runs only if the normal one passes. On failure the menu closes and
            // an error message is shown.
            if (!CheckingPaymentNormal() || !CheckingPaymentGod())
            {
                OnBtnCloseClick();
                SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.SYS_MissingPaymentConfig, null);
                return;
            }

            LblCoinAddDailyNormal.GetComponent<UILabel>().text = string.Format(textDetail, MonthPaymentNormal.coin_daily);
            LblCoinAddDailyGod.GetComponent<UILabel>().text = string.Format(textDetail, MonthPaymentGod.coin_daily);

            LblCoinAddNormal.GetComponent<UILabel>().text = MonthPaymentNormal.coin_added.ToString("0");
            LblCoinAddGod.GetComponent<UILabel>().text = MonthPaymentGod.coin_added.ToString("0");

            LblGosuNormal.GetComponent<UILabel>().text = MonthPaymentNormal.amount.ToString("0");
            LblGosuGod.GetComponent<UILabel>().text = MonthPaymentGod.amount.ToString("0");

            LblBenefitNormal.GetComponent<UILabel>().text = string.Format(textBenefit, !string.IsNullOrEmpty(MonthPaymentNormal.benefit) ? MonthPaymentNormal.benefit : GameText.LBL_NONE);
            LblBenefitGod.GetComponent<UILabel>().text = string.Format(textBenefit, !string.IsNullOrEmpty(MonthPaymentGod.benefit) ? MonthPaymentGod.benefit : GameText.LBL_NONE);

			//neu Apple thi khi hien hello se lay gia set vao label gosu
			if (ServerManager.staticScript.paymentMarket == ServerManager.VLPaymentMarket.APPLE) {
				if (PaymentInAppNormal != null) {
					// Apple prices get two decimals and a dollar sign, for example 2.99 becomes
					// "2.99$".
					LblPriceAppleNormal.GetComponent<UILabel> ().text = PaymentInAppNormal.price.ToString ("0.00") + "$";
				}
				if (PaymentInAppGod != null) {
					LblPriceAppleGod.GetComponent<UILabel> ().text = PaymentInAppGod.price.ToString ("0.00") + "$";
				}
			}
            else if (ServerManager.staticScript.paymentMarket == ServerManager.VLPaymentMarket.GOOGLE)
            {
                if (PaymentInAppNormal != null){
                    // Google prices get group separators and a VND suffix, for example 22000
                    // becomes "22,000 VND" with the current culture's separator.
                    LblPriceAppleNormal.GetComponent<UILabel>().text = PaymentInAppNormal.price.ToString("#,0") + " VND";
                }
                if (PaymentInAppGod != null){
                    LblPriceAppleGod.GetComponent<UILabel>().text = PaymentInAppGod.price.ToString("#,0") + " VND";
                }
            }
			isInit = true;
		}
	}

    /// <summary>
    /// For Apple and Google this stores the first product named PackM299 and returns true, or
    /// returns false if there is none. For Gosu it returns true when the monthly config list is
    /// non-empty. Any other market returns false. CheckingPaymentGod does the same with PackM1199.
    /// </summary>
    private bool CheckingPaymentNormal()
    {
        if (ServerManager.staticScript.paymentMarket == ServerManager.VLPaymentMarket.APPLE)
        {
            //neu chua khoi tao bien thi khoi tao
            for (int i = 0; i < GameManager.gameData.inapp_products.Count; i++)
            {
                if (GameManager.gameData.inapp_products[i].name.Equals("PackM299"))
                {
                    PaymentInAppNormal = GameManager.gameData.inapp_products[i];
                    return true;
                }
            }
        }
        else if (ServerManager.staticScript.paymentMarket == ServerManager.VLPaymentMarket.GOOGLE)
        {
            for (int i = 0; i < GameManager.gameData.inapp_products_android.Count; i++)
            {
                if (GameManager.gameData.inapp_products_android[i].name.Equals("PackM299"))
                {
                    PaymentInAppNormal = GameManager.gameData.inapp_products_android[i];
                    return true;
                }
            }
        }
        else if (ServerManager.staticScript.paymentMarket == ServerManager.VLPaymentMarket.GOSU)
        {
            return !MzUtilities.IsNullOrEmpty(GameManager.gameData.monthly_payment_config);
        }
        return false;
    }

    private bool CheckingPaymentGod()
    {
        if (ServerManager.staticScript.paymentMarket == ServerManager.VLPaymentMarket.APPLE)
        {
            //neu chua khoi tao bien thi khoi tao
            for (int i = 0; i < GameManager.gameData.inapp_products.Count; i++)
            {
                if (GameManager.gameData.inapp_products[i].name.Equals("PackM1199"))
                {
                    PaymentInAppGod = GameManager.gameData.inapp_products[i];
                    return true;
                }
            }
        }
        else if (ServerManager.staticScript.paymentMarket == ServerManager.VLPaymentMarket.GOOGLE)
        {
            for (int i = 0; i < GameManager.gameData.inapp_products_android.Count; i++)
            {
                if (GameManager.gameData.inapp_products_android[i].name.Equals("PackM1199"))
                {
                    PaymentInAppGod = GameManager.gameData.inapp_products_android[i];
                    return true;
                }
            }
        }
        else if (ServerManager.staticScript.paymentMarket == ServerManager.VLPaymentMarket.GOSU)
        {
            return !MzUtilities.IsNullOrEmpty(GameManager.gameData.monthly_payment_config);
        }
        return false;
    }

	#region Main
    /// <summary>
    /// Everything after Init runs only once Init has succeeded. It resets the buy group position,
    /// hides ButtonTop, requests the current card view, fetches the Gosu balance on the Gosu path
    /// and makes the listed sprites pixel-perfect.
    /// </summary>
    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);
		Init();
		if (isInit) {
			GroupBuy.localPosition = new Vector3 (0f, 33f, 0f);
			ButtonTop.SetActive (false);
			StartCoroutine (RequestManager.staticScript.RequestGet (GameAPI.UrlMonthPaymentView, OnRequestViewSuccess));
			if (TypePayment == TypeMonthly.Gosu) {
				GetGosuCoin ();
			}
			for (int i = 0; i < listMakePixelPerfect.Count; i++) {
				listMakePixelPerfect [i].GetComponent<UISprite> ().MakePixelPerfect ();
			}
		}
    }
	#endregion

    void OnRequestViewSuccess(string result)
    {
		// The whole response replaces _lastData, including benefit and type, before the view is
		// redrawn.
		MpResultData _result = MzConverter.JsonToObject<MpResultData>(result);
		_lastData = _result;
		ReloadData ();
    }

	private void ReloadData()
	{
		// A day_remain of zero or less shows the empty group; a positive value shows the active
		// group and fills its details.
		GroupNone.SetActive (_lastData.day_remain <= 0);
		GroupActive.SetActive (_lastData.day_remain > 0);
		if (_lastData.day_remain > 0) {
			// Any type other than "NORMAL" picks the higher-tier art. "SPECIAL" gives
			// icon_thethang_chiton and title_tt_chiton, while "NORMAL" gives icon_thethang and
			// title_tt_thuong.
			AtlasManager.LoadSprite (Icon, "icon_thethang" + (!_lastData.type.Equals ("NORMAL") ? "_chiton" : string.Empty));
			AtlasManager.LoadSprite (LblTitle, "title_tt_" + (!_lastData.type.Equals ("NORMAL") ? "chiton" : "thuong"));
			LblTitle.GetComponent<UISprite> ().MakePixelPerfect ();

			// Two-digit padding, so 5 days shows as "05".
			LblDayRemain.GetComponent<UILabel> ().text = _lastData.day_remain.ToString ("00");
			LblDetailKnb.GetComponent<UILabel> ().text = string.Format (textDetail, _lastData.coin_each_day);

			LblBenefit.GetComponent<UILabel> ().text = string.Format (textBenefit, !string.IsNullOrEmpty (_lastData.benefit) ? _lastData.benefit : GameText.LBL_NONE);
		}
	}

    #region Main
	public void OnBtnNapNormalClick()
	{
		if (TypePayment == TypeMonthly.Gosu) {
            if (HomeMenuController.staticScript.CheckingEnoughGosuCoin(priceGosuNormal))
            {
                RequestBuy("NORMAL");
            }
		}
		else if (TypePayment == TypeMonthly.Apple || TypePayment == TypeMonthly.Google) {
            // lastTypeSend must be set before Purchase, because OnPurchaseSuccess posts it as the
            // charge type.
            lastTypeSend = "NORMAL";

            ValtenoInAppPurchaseManager.StaticScript.Purchase (PaymentInAppNormal.name,OnPurchaseSuccess);
		}
	}

	public void OnBtnNapChiTonClick()
	{
		if (TypePayment == TypeMonthly.Gosu) {
            if (HomeMenuController.staticScript.CheckingEnoughGosuCoin(priceGosuGod))
            {
                RequestBuy("SPECIAL");
            }
		} else if (TypePayment == TypeMonthly.Apple || TypePayment == TypeMonthly.Google) {
            lastTypeSend = "SPECIAL";

            ValtenoInAppPurchaseManager.StaticScript.Purchase (PaymentInAppGod.name,OnPurchaseSuccess);
		}
	}

	/// <summary>
	/// Re-runs EnableMenu, which requests a fresh view now that Init is done. It then posts the
	/// charge for lastTypeSend, whose result is handled by OnPaymentSuccess or OnPaymentFail, and
	/// asks the HUD to refresh player info.
	/// </summary>
	private void OnPurchaseSuccess(string result)
	{
		EnableMenu (0);

        JSONObject obj = new JSONObject();
        obj.AddField("type", lastTypeSend);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlMonthPaymentCharge, obj.ToString(), OnPaymentSuccess, OnPaymentFail));

		HudController.staticScript.RequestRefreshPlayerInfo ();
	}

    string lastTypeSend = string.Empty;
    /// <summary>
    /// Stores the tier first so that GosuCoinNeed and the charge post in RequestOrderIdSuccess use
    /// it.
    /// </summary>
    private void RequestBuy(string type)
    {
        lastTypeSend = type;
		StartCoroutine (RequestManager.staticScript.RequestGet (GameAPI.UrlPaymentOrderId, RequestOrderIdSuccess));
    }

	private void RequestOrderIdSuccess(string result)
	{
		JSONObject res = new JSONObject (result);
        int amount = GosuCoinNeed;
        // The payment label embeds the price, for example "Monthly50KNB" for an amount of 50. Only
        // a result code of 1 continues to the charge request, and any other code ends silently.
        SdkControls.It.showPayment(res.GetField("order_id").str, "Monthly" + amount + "KNB", amount, (CODE_ERROS isSuccess) => {
            if (isSuccess.code != 1) return;
            
            JSONObject obj = new JSONObject();
            obj.AddField("type", lastTypeSend);
            StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlMonthPaymentCharge, obj.ToString(), OnPaymentSuccess, OnPaymentFail));
        });
	}

    /// <summary>
    /// Any value other than "NORMAL", including an empty string, selects the higher tier's amount.
    /// </summary>
    private int GosuCoinNeed
    {
        get{
            return lastTypeSend.Equals("NORMAL") ? MonthPaymentNormal.amount : MonthPaymentGod.amount;
        }
    }

    /// <summary>
    /// day_remain comes from the response, while type and coin_each_day are rebuilt locally from
    /// lastTypeSend and the config; benefit keeps its earlier value.
    /// </summary>
    void OnPaymentSuccess(string result)
    {
        MpResultData _data = MzConverter.JsonToObject<MpResultData>(result);

		_lastData.day_remain = _data.day_remain;
		_lastData.type = lastTypeSend;
		_lastData.coin_each_day = !lastTypeSend.Equals("NORMAL") ? MonthPaymentGod.coin_daily : MonthPaymentNormal.coin_daily;

		GameManager.playerUser.SetCoinChange (_data.coin_change, false);
		SystemManager.staticScript.DialogMessage.ShowCoinChangeMessage (_data.coin_change);

        // Only the Gosu path deducts the price locally: a balance of 100 with a normal amount of
        // 30 leaves 70. The in-app paths keep the balance unchanged.
        int GosuCoinLeft = GameManager.playerUser.player.GosuCoin - (TypePayment == TypeMonthly.Gosu ? GosuCoinNeed : 0);

        GameManager.playerUser.player.GosuCoin = GosuCoinLeft;
        LblGosuCoin.GetComponent<UILabel>().text = GosuCoinLeft.ToString();

		ReloadData ();
    }

    void OnPaymentFail(RequestResult e)
    {
        SystemManager.staticScript.DialogMessage.ShowMessage(e.errorMessage.message);
    }

	public void OnBtnCloseClick()
    {
        HomeMenuController.staticScript.OnClickCloseMenu();
    }
	#endregion

	#region More
    private void GetGosuCoin()
    {
        if(SdkControls.It._profile != null)
        {
            StartCoroutine(com.gosu.gosuSDK.GosuSDK.requesGosu(SdkControls.It._profile.UserName, result =>
            {
                HandleGetGosuCoin(result.Balance);
            }));
        }
    }

    private void HandleGetGosuCoin(int coin)
    {
		// A negative balance shows "0" and leaves the stored GosuCoin untouched.
		if (coin < 0) {
			LblGosuCoin.GetComponent<UILabel> ().text = "0";
		} else {
			GameManager.playerUser.player.GosuCoin = coin;
			LblGosuCoin.GetComponent<UILabel> ().text =coin.ToString();
		}
    }

    public void OnClickNapGosuCoin()
    {
        SdkControls.It.shownapThe();
    }
    #endregion

	#region In App
	/// <summary>
	/// These buttons switch only the visible object groups; Init can set the type again on a later
	/// run.
	/// </summary>
	public void OnBtnPurchaseGosuClick()
	{
		TypePayment = TypeMonthly.Gosu;
	}

	public void OnBtnPurchaseAppleClick()
	{
		TypePayment = TypeMonthly.Apple;
	}

	public List<GameObject> listObjectGosu;
	public List<GameObject> listObjectApple;

	public Transform GroupBuy;
	#endregion

	#region more
	public List<GameObject> listMakePixelPerfect;
	#endregion

	/// <summary>
	/// Shape of the view and charge responses; coin_change is filled only by the charge response
	/// used in OnPaymentSuccess.
	/// </summary>
	class MpResultData
	{
		public int day_remain { get; set; }
		public CoinChange coin_change { get; set; }
		//type detail
		public string type { get; set; }
		public int coin_each_day { get; set; }
		public string benefit { get; set; }
	}
}

/// <summary>
/// One tier entry of monthly_payment_config, holding its price, one-time coin, daily coin and
/// benefit text.
/// </summary>
public class MonthPaymentData
{
	public MonthPaymentData() { }

	public int amount { get; set; }
	public int coin_added { get; set; }
	public int coin_daily { get; set; }
	public string benefit { get; set; }
}
