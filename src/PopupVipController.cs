/*
 * Drives a popup with two panes switched by menuStatus: a recharge pane that lists purchasable
 * packs, and a VIP pane that pages through VIP tiers. InitPopup picks CurrentMethod from the
 * payment market and picks a layout from the vendor. ShowPopup(MenuStatus) then activates the
 * object, requests the sale text and coin balance, switches pane and fills the VIP progress bars.
 * RefreshViewPayment turns the packs for CurrentMethod into scroll rows. A row click reaches
 * OnClickBtnExchange, which either gets an order id and opens the SDK payment or calls the in-app
 * purchase manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupVipController : MzPopupController
{

	public enum MenuStatus
	{
		NapTien ,
		Vip,
	}
	/// <summary>
	/// Shape of the JSON returned by GameAPI.UrlPaymentView; GetPaymentViewSuccess copies both
	/// fields into LblSale and LblSaleDescription.
	/// </summary>
	public class PaymentView
	{
		public string title;
		public string description;
	}
	/// <summary>
	/// Backing field for menuStatus; assign through the property so the panes and VIP labels update
	/// with it.
	/// </summary>
	MenuStatus _menuStatus;
	MenuStatus menuStatus {
		get{ return _menuStatus; }
		// Setting NapTien only swaps which group is active. Setting Vip also resets the viewed
		// tier to 0 and redraws its text and paging buttons, so the VIP pane always opens at VIP0
		// whatever the player's own tier.
		set{
			_menuStatus = value;
			if (_menuStatus == MenuStatus.NapTien) {
				GroupNapTien.SetActive (true);
				GroupVip.SetActive (false);
			} else {
				GroupNapTien.SetActive (false);
				GroupVip.SetActive (true);
				currentVip = 0;
				ShowVipInfo ();
				CheckCondition ();
			}
		}
	}
	public List<PaymentAmount> ListPaymentGosu {
		get{ return GameManager.gameData.payment_amount; }
	}
	public GameObject GroupNapTien;
	public GameObject GroupVip;
	public GameObject LblVip;
	public GameObject LblDescription;
	public GameObject GroupGosuCoin;
	public GameObject BtnNext;
	public GameObject BtnPrev;
	public List<GameObject> listProgressVip;
    public GameObject LblSale;
    public GameObject LblSaleDescription;
	public GameObject LblGosuCoin;
	/// <summary>
	/// Tier shown in the VIP pane; changed only by the menuStatus setter and the Next/Prev
	/// handlers, and kept within 0..vips.Count-1 because CheckCondition hides the button at either
	/// end.
	/// </summary>
	int currentVip;
	int playerVip {
		get{ return GameManager.playerUser.player.vip; }
	}
	/// <summary>
	/// Player tier plus one, not clamped here; GetVipInfo clamps it when it runs past the table.
	/// </summary>
	int nextVip {
		get{ return GameManager.playerUser.player.vip + 1; }
	}
	/// <summary>
	/// Entry whose vip equals the player's own tier; List.Find returns null when none matches.
	/// </summary>
	VipInfo vipInfo {
		get{
			return GameManager.gameData.vips.Find (x => x.vip == GameManager.playerUser.player.vip);
		}
	}
	/// <summary>
	/// Clamps the requested tier to vips.Count-1 before searching by vip number. For example, with
	/// 5 entries a request for tier 7 searches for tier 4, while tiers below Count pass unchanged.
	/// </summary>
	VipInfo GetVipInfo(int vip){
		if (vip >= GameManager.gameData.vips.Count) {
			vip = GameManager.gameData.vips.Count - 1;
		}
		return GameManager.gameData.vips.Find (x => x.vip == vip);
	}
	/// <summary>
	/// True once the player's tier reaches vips.Count-1, e.g. tier 4 with 5 entries; ShowPopup uses
	/// it to skip the progress division.
	/// </summary>
	bool isMaxVip {
		get{ return GameManager.playerUser.player.vip >= GameManager.gameData.vips.Count - 1; }
	}

	public TextAsset cardPaymentData;
	public GameObject GroupVLPayment;
	public GameObject ScrollAppleNp;
	/// <summary>
	/// Selects which pack list RefreshViewPayment builds and which branch OnClickBtnExchange takes;
	/// set by InitPopup and the two tab handlers using the same market mapping.
	/// </summary>
	VLPaymentMethod CurrentMethod = VLPaymentMethod.KnbGosu;

	[Header("CardPayment")]
	public GameObject GroupCardPayment;
	public List<GameObject> listCardItem;
	public GameObject GridCardItem;
    public GameObject TabKnb;
    public GameObject TabNganPhieu;
	List<CardPayment> listCardPayment;
    
	/// <summary>
	/// Resets the tabs to the KNB tab and derives CurrentMethod from the payment market; a market
	/// matching no branch leaves CurrentMethod as it was.
	/// </summary>
	public override void InitPopup()
	{
		base.InitPopup();
        TabKnb.GetComponent<UIToggle>().Set(true);
        TabNganPhieu.GetComponent<UIToggle>().Set(false);
        if (ServerManager.staticScript.paymentMarket == ServerManager.VLPaymentMarket.GOSU)
            CurrentMethod = VLPaymentMethod.KnbGosu;
        else if (ServerManager.staticScript.paymentMarket == ServerManager.VLPaymentMarket.APPLE)
            CurrentMethod = VLPaymentMethod.KnbApple;
        else if (ServerManager.staticScript.paymentMarket == ServerManager.VLPaymentMarket.GOOGLE)
            CurrentMethod = VLPaymentMethod.KnbGG;

        // The vendor chooses between the scrolling pack list and the card grid; a vendor matching
        // neither branch leaves both groups in their previous active state.
        if (ServerManager.staticScript.vendor == ServerManager.VendorPayment.GOSUSDK)
        {
            GroupVLPayment.SetActive (true);
			GroupCardPayment.SetActive (false);
		}
        else if (ServerManager.staticScript.vendor == ServerManager.VendorPayment.GOSUCARD || ServerManager.staticScript.vendor == ServerManager.VendorPayment.APPOTA)
        {
            GroupVLPayment.SetActive (false);
			GroupCardPayment.SetActive (true);
			InitItemCardPayment ();
		}

		// The coin balance group is shown only for the GOSU market.
		GroupGosuCoin.SetActive (ServerManager.staticScript.paymentMarket == ServerManager.VLPaymentMarket.GOSU);
	}
    /// <summary>
    /// Read by ViewItemInfo, which indexes it with a button name parsed as an integer.
    /// </summary>
    List<ItemScript> listItemScriptFirstCharge = new List<ItemScript>();
	/// <summary>
	/// Builds one grid item per CardPayment entry in the JSON, reusing items already in
	/// listCardItem and cloning the first item when there are more entries than items.
	/// </summary>
	void InitItemCardPayment(){
		// The template is named before it is cloned; each item actually used is renamed to its
		// coin value further down.
		listCardItem [0].name = "0";
		listCardPayment = MzConverter.JsonToObject<List<CardPayment>> (cardPaymentData.text);
		for (int i = 0; i < listCardPayment.Count; i++) {
			GameObject goItem = null;
			if (i >= listCardItem.Count) {
				// Clones go under GridCardItem with scale reset to 1 so the grid lays them out
				// like the template. They are appended to listCardItem, so a later call reuses
				// them; items beyond the entry count are left as they are.
				GameObject newItem = Instantiate (listCardItem [0]);
				newItem.transform.parent = GridCardItem.transform;
				newItem.transform.localScale = new Vector3 (1f, 1f, 1f);
				newItem.name = (i + 1).ToString ();
				listCardItem.Add (newItem);
				goItem = newItem;
			} else {
				goItem = listCardItem [i];
			}

			goItem.SetActive (true);
			goItem.name = listCardPayment [i].coin.ToString ();
			AtlasManager.LoadSprite (goItem.transform.Find ("Border").gameObject, Common.StrBorderByQuality (4));
			goItem.transform.Find ("LblCost").GetComponent<UILabel> ().text = "[ffff00]" + listCardPayment [i].coin.ToString ();
			goItem.transform.Find ("BtnExchange/LblMoney").GetComponent<UILabel> ().text = listCardPayment [i].cash;
		}
		// Re-lays out the grid after items were activated and added.
		GridCardItem.GetComponent<UIGrid> ().Reposition ();
	}
    /// <summary>
    /// The object is activated before Init because Init starts coroutines, which Unity cannot run
    /// on an inactive GameObject.
    /// </summary>
    public void ShowPopup (MenuStatus menu) 
	{
		OnShowPopup ();
		gameObject.SetActive (true); 
		Init();
		menuStatus = menu;
		if (menuStatus == MenuStatus.NapTien) {
            RefreshViewPayment();
        }
		// Progress is measured within the current tier. For example, if the current tier needs
		// 100, the next needs 300 and the player has charged 150, then coinNextVip is 200 and
		// current is 50, so the label shows 150 remaining and the slider 0.25.
		int coinNextVip = GetVipInfo (nextVip).coin_require - vipInfo.coin_require;
		int current = GameManager.playerUser.player.coin_charge - vipInfo.coin_require;
		// The clamp keeps the remaining amount from showing negative when charged coins already
		// exceed the next tier's requirement.
		string temp = string.Format ("{0} [ffff00]{1}KNB[-] {2} [00ff00]VIP{3}[-]", GameText.MENUPU_RECHARGE_MORE,
			              Mathf.Clamp (coinNextVip - current, 0, int.MaxValue), GameText.MENUPU_RECHARGE_TONEXTVIP, playerVip + 1);
		// At the top tier GetVipInfo's clamp makes coinNextVip zero. Checking isMaxVip first fills
		// every bar to 1, with both icons on the player's tier, instead of dividing by it.
		if (isMaxVip) {	//Da den VIP cao nhat
			temp = GameText.MENUPU_VIP_HIGHEST;
		}
		for (int i = 0; i < listProgressVip.Count; i++) {
			if (isMaxVip) {
				listProgressVip [i].GetComponent<UISlider> ().value = 1;
				listProgressVip [i].transform.Find ("CurrentVip").GetComponent<UISprite> ().spriteName = Common.StrIconVip (playerVip);
				listProgressVip [i].transform.Find ("NextVip").GetComponent<UISprite> ().spriteName = Common.StrIconVip (playerVip);
				listProgressVip [i].transform.Find ("Label").GetComponent<UILabel> ().text = GameText.MENUPU_VIP_HIGHEST;
			} else {
				listProgressVip [i].GetComponent<UISlider> ().value = (float)current / (float)coinNextVip;
				listProgressVip [i].transform.Find ("CurrentVip").GetComponent<UISprite> ().spriteName = Common.StrIconVip (playerVip);
				listProgressVip [i].transform.Find ("NextVip").GetComponent<UISprite> ().spriteName = Common.StrIconVip (playerVip + 1);
				listProgressVip [i].transform.Find ("Label").GetComponent<UILabel> ().text = temp;
			}
		}
	}

    /// <summary>
    /// InitPopup runs first so CurrentMethod is set before any pane is drawn. Menu 1 opens recharge
    /// and then selects a tab, which rebuilds the list for that tab. Any other value opens recharge
    /// only while turn_payment is positive; otherwise it closes and opens the first-charge screen,
    /// passing 1 or 0 for the tab.
    /// </summary>
    public void ShowPopup(int menu = 0, bool isNganPhieu = false)
    {
        InitPopup();

        if (menu == 1) {
			ShowPopup (MenuStatus.NapTien);
            if (isNganPhieu)
                OnClickBtnNganPhieu();
            else
                OnClickBtnKnb();
        }
		else if (GameManager.playerUser.turn_payment > 0) { //Có phiên mua hàng sever
			ShowPopup (MenuStatus.NapTien);
		}else {
			ClosePopup ();
            HomeMenuController.staticScript.OpenFirstCharge(isNganPhieu ? 1 : 0);
		}
    }

    /// <summary>
    /// Clears the sale labels before the request so old text is not shown until
    /// GetPaymentViewSuccess fills them; also refreshes the coin balance.
    /// </summary>
    void Init(){
        LblSale.GetComponent<UILabel>().text = string.Empty;
        LblSaleDescription.GetComponent<UILabel>().text = string.Empty;
		StartCoroutine (RequestManager.staticScript.RequestGetWithoutLoadingScreen (GameAPI.UrlPaymentView, GetPaymentViewSuccess));
		GetGosuCoin();
    }
    void GetPaymentViewSuccess(string result)
    {
        PaymentView paymentView = MzConverter.JsonToObject<PaymentView>(result);
        LblSale.GetComponent<UILabel>().text = paymentView.title;
        LblSaleDescription.GetComponent<UILabel>().text = paymentView.description;
    }

    /// <summary>
    /// Each branch builds one VLPaymentMethodData per pack for the shared scroll. The GOSU branches
    /// use payment_amount and store the list index as name, so OnClickBtnExchange can index back
    /// into it. The store branches filter the Apple or Android product list by product_id
    /// containing "gem" or "np" and store the product name, which is later passed to Purchase.
    /// </summary>
    void RefreshViewPayment()
    {
		switch (CurrentMethod) {
		case VLPaymentMethod.KnbGosu:
			{
				List<VLPaymentMethodData> modelMethod = new List<VLPaymentMethodData>();
				for(int i = 0; i < ListPaymentGosu.Count; i++)
				{
					VLPaymentMethodData item = new VLPaymentMethodData
					{
						name = i.ToString(),
						price = ListPaymentGosu[i].amount,
						amount = ListPaymentGosu[i].coin,
						method = VLPaymentMethod.KnbGosu
					};
					modelMethod.Add(item);
				}
				ScrollAppleNp.GetComponent<InfiniteScroll>().LoadInfiniteScroll<VLPaymentMethodData>(modelMethod);
			}
			break;
		case VLPaymentMethod.NganPhieuGosu:
			{
				List<VLPaymentMethodData> modelMethod = new List<VLPaymentMethodData>();
				for(int i = 0; i < ListPaymentGosu.Count; i++)
				{
					VLPaymentMethodData item = new VLPaymentMethodData
					{
						name = i.ToString(),
						price = ListPaymentGosu[i].amount,
						amount = ListPaymentGosu[i].coin,
						method = VLPaymentMethod.NganPhieuGosu
					};
					modelMethod.Add(item);
				}
				ScrollAppleNp.GetComponent<InfiniteScroll>().LoadInfiniteScroll<VLPaymentMethodData>(modelMethod);
			}
			break;
		case VLPaymentMethod.KnbApple:
			{
				List<InAppData> modelMethod = GameManager.gameData.inapp_products.FindAll(x => x.product_id.Contains("gem"));
				ScrollAppleNp.GetComponent<InfiniteScroll>().LoadInfiniteScroll<InAppData>(modelMethod);

				List<VLPaymentMethodData> modelScrollData = new List<VLPaymentMethodData>();
				for(int i=0;i<modelMethod.Count;i++)
				{
					VLPaymentMethodData item = new VLPaymentMethodData
					{
						name = modelMethod[i].name,
						price = modelMethod[i].price,
						amount = modelMethod[i].coin,
						method = VLPaymentMethod.KnbApple
					};
					modelScrollData.Add(item);
				}
				ScrollAppleNp.GetComponent<InfiniteScroll>().LoadInfiniteScroll<VLPaymentMethodData>(modelScrollData);
			}
			break;
		case VLPaymentMethod.NganPhieuApple:
			{
				List<InAppData> modelMethod = GameManager.gameData.inapp_products.FindAll(x => x.product_id.Contains("np"));
				ScrollAppleNp.GetComponent<InfiniteScroll>().LoadInfiniteScroll<InAppData>(modelMethod);

				List<VLPaymentMethodData> modelScrollData = new List<VLPaymentMethodData>();
				for(int i=0;i<modelMethod.Count;i++)
				{
					VLPaymentMethodData item = new VLPaymentMethodData
					{
						name = modelMethod[i].name,
						price = modelMethod[i].price,
						amount = modelMethod[i].coin,
						method = VLPaymentMethod.NganPhieuApple
					};
					modelScrollData.Add(item);
				}
				ScrollAppleNp.GetComponent<InfiniteScroll>().LoadInfiniteScroll<VLPaymentMethodData>(modelScrollData);
			}
			break;
		case VLPaymentMethod.KnbGG:
			{
				List<InAppData> modelMethod = GameManager.gameData.inapp_products_android.FindAll(x => x.product_id.Contains("gem"));
				ScrollAppleNp.GetComponent<InfiniteScroll>().LoadInfiniteScroll<InAppData>(modelMethod);

				List<VLPaymentMethodData> modelScrollData = new List<VLPaymentMethodData>();
				for(int i=0;i<modelMethod.Count;i++)
				{
					VLPaymentMethodData item = new VLPaymentMethodData
					{
						name = modelMethod[i].name,
						price = modelMethod[i].price,
						amount = modelMethod[i].coin,
						method = VLPaymentMethod.KnbGG
					};
					modelScrollData.Add(item);
				}
				ScrollAppleNp.GetComponent<InfiniteScroll>().LoadInfiniteScroll<VLPaymentMethodData>(modelScrollData);
			}
			break;
		case VLPaymentMethod.NganPhieuGG:
			{
				List<InAppData> modelMethod = GameManager.gameData.inapp_products_android.FindAll(x => x.product_id.Contains("np"));
				ScrollAppleNp.GetComponent<InfiniteScroll>().LoadInfiniteScroll<InAppData>(modelMethod);

				List<VLPaymentMethodData> modelScrollData = new List<VLPaymentMethodData>();
				for(int i=0;i<modelMethod.Count;i++)
				{
					VLPaymentMethodData item = new VLPaymentMethodData
					{
						name = modelMethod[i].name,
						price = modelMethod[i].price,
						amount = modelMethod[i].coin,
						method = VLPaymentMethod.NganPhieuGG
					};
					modelScrollData.Add(item);
				}
				ScrollAppleNp.GetComponent<InfiniteScroll>().LoadInfiniteScroll<VLPaymentMethodData>(modelScrollData);
			}
			break;
		}
	}

	public override void ClosePopup ()
	{
		base.ClosePopup ();
		gameObject.SetActive (false);
	}

	void OnClickBtnFirstCharge() {
		PopupMenuController.staticScript.PopupReward.ShowPopup(GameManager.playerUser.rewardFirstPurchase, string.Empty, string.Empty);
	}
	/// <summary>
	/// Shows the tier in currentVip; its description comes from GetVipInfo, so a tier past the
	/// table shows the last entry.
	/// </summary>
	void ShowVipInfo(){
		LblVip.GetComponent<UILabel> ().text = string.Format ("{0} [ffff00]VIP{1}", GameText.MENUPU_VIP_SPECIAL, currentVip);
		LblDescription.GetComponent<UILabel> ().text = GetVipInfo (currentVip).description;
	}
	/// <summary>
	/// Hides Next on the last tier and Prev on tier 0, which is what keeps currentVip in range for
	/// the click handlers.
	/// </summary>
	void CheckCondition(){
		BtnNext.SetActive (currentVip < GameManager.gameData.vips.Count - 1);
		BtnPrev.SetActive (currentVip > 0);
	}
	public void OnClickNext(){
		currentVip++;
		ShowVipInfo ();
		CheckCondition ();
	}
	public void OnClickPrev(){
		currentVip--;
		ShowVipInfo ();
		CheckCondition ();
	}
	public void OnClickBtnVip(){
		menuStatus = MenuStatus.Vip;
	}

	public void OnClickBtnBack(){
		menuStatus = MenuStatus.NapTien;
	}
	public void OnClickBtnMuaBac(){
		PopupMenuController.staticScript.PopupBuySilver.ShowPopup ();
	}
    /// <summary>
    /// The object's name must parse as an index into listItemScriptFirstCharge; a null object, a
    /// non-numeric name or an index at or past the count returns without showing anything.
    /// </summary>
    public void ViewItemInfo(GameObject obj)
    {
        int index = -1;
        if (obj == null || !int.TryParse(obj.name, out index))
        {
            return;
        }
        if (index >= listItemScriptFirstCharge.Count)
            return;
        PopupMenuController.staticScript.PopupItemInfo.ShowPopup(listItemScriptFirstCharge[index], PopupItemInfoController.ItemInfoType.DetailInfo);
    }
    /// <summary>
    /// Amount of the GOSU pack last clicked. OnClickBtnExchange sets it before requesting an order
    /// id and the order-id callbacks read it, so they see whatever the latest click stored.
    /// </summary>
    int _packIndex = 0;

	/// <summary>
	/// data.name holds a payment_amount index for the GOSU methods and a store product name for the
	/// Apple and Google ones, as set in RefreshViewPayment.
	/// </summary>
	public void OnClickBtnExchange(GameObject obj){
		string indexString = obj.GetComponent<PopupVipObject> ().data.name;

		switch (CurrentMethod) {
		case VLPaymentMethod.KnbGosu:
			{
				// Without a profile no order is requested and a message is shown instead.
				if(ServerManager.GosuProfile == null)
				{
					SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.MENUPU_PAYMENT_GOSU_CANTCONNECT);
					return;
				}
				int index = MzConverter.SafeConvertStringToInt(indexString);
				_packIndex = ListPaymentGosu[index].amount;
				// The order id is requested only if CheckingEnoughGosuCoin accepts the pack
				// amount.
				if(HomeMenuController.staticScript.CheckingEnoughGosuCoin (_packIndex))
					StartCoroutine (RequestManager.staticScript.RequestGet (GameAPI.UrlPaymentOrderId, RequestOrderIdSuccess));
				break;
			}
		case VLPaymentMethod.NganPhieuGosu:
			{
				if(ServerManager.GosuProfile == null)
				{
					SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.MENUPU_PAYMENT_GOSU_CANTCONNECT);
					return;
				}
				int index = MzConverter.SafeConvertStringToInt(indexString);
				_packIndex = ListPaymentGosu[index].amount;
				if(HomeMenuController.staticScript.CheckingEnoughGosuCoin (_packIndex))
					StartCoroutine (RequestManager.staticScript.RequestGet (GameAPI.UrlPaymentOrderId, RequestOrderIdNganPhieuSuccess));
				break;
			}
		case VLPaymentMethod.KnbApple:
			ValtenoInAppPurchaseManager.StaticScript.Purchase(indexString, OnPurchaseSuccess);
			break;
		case VLPaymentMethod.NganPhieuApple:
			ValtenoInAppPurchaseManager.StaticScript.Purchase(indexString, OnPurchaseSuccess);
			break;
		case VLPaymentMethod.KnbGG:
			ValtenoInAppPurchaseManager.StaticScript.Purchase(indexString, OnPurchaseSuccess);
			break;
		case VLPaymentMethod.NganPhieuGG:
			ValtenoInAppPurchaseManager.StaticScript.Purchase(indexString, OnPurchaseSuccess);
			break;
		}
	}
	public void OnClickNapGosuCoin(){
		SdkControls.It.shownapThe ();
	}
	/// <summary>
	/// Passes the server's order_id, a label of the amount followed by "KNB", and the amount to the
	/// SDK; only response code 1 triggers a player info refresh.
	/// </summary>
	void RequestOrderIdSuccess (string result)
	{
		JSONObject jSON = new JSONObject(result);
		SdkControls.It.showPayment(jSON.GetField("order_id").str, _packIndex + "KNB", _packIndex, delegate(CODE_ERROS response)
		{
			if (response.code == 1)
			{
				DebugManager.staticScript.DebugLog("mua thanh cong");
				HudController.staticScript.RequestRefreshPlayerInfo();
			}
		});
	}
	/// <summary>
	/// Same flow as RequestOrderIdSuccess, with the label suffix "NP".
	/// </summary>
	void RequestOrderIdNganPhieuSuccess (string result)
	{
		JSONObject jSON = new JSONObject(result);
		SdkControls.It.showPayment(jSON.GetField("order_id").str, _packIndex + "NP", _packIndex, delegate(CODE_ERROS response)
		{
			if (response.code == 1)
			{
				DebugManager.staticScript.DebugLog("mua thanh cong");
				HudController.staticScript.RequestRefreshPlayerInfo();
			}
		});
	}
	/// <summary>
	/// Does nothing when SdkControls.It is null; otherwise the balance arrives later through the
	/// coroutine's callback.
	/// </summary>
	void GetGosuCoin(){
		if (SdkControls.It != null)
			StartCoroutine (com.gosu.gosuSDK.GosuSDK.requesGosu (SdkControls.It._profile.UserName, (CODE_PAYMENT result) => {
				HandleGetGosuCoin (result.Balance);
			}));
	}
	/// <summary>
	/// A negative balance shows 0 and leaves the stored GosuCoin unchanged; any other value is
	/// stored on the player and shown.
	/// </summary>
	void HandleGetGosuCoin(int coin){
		if (coin < 0)
			LblGosuCoin.GetComponent<UILabel> ().text = "0";
		else {
			GameManager.playerUser.player.GosuCoin = coin;
			LblGosuCoin.GetComponent<UILabel> ().text = coin.ToString ();
		}
	}
	public void OnClickBtnCardPayment(){
		PopupMenuController.staticScript.PopupPaymentCardAppota.ShowPopup ();
	}
	/// <summary>
	/// ShowPopup with menu 0 opens recharge only while turn_payment is positive; otherwise it goes
	/// to the first-charge screen.
	/// </summary>
	public void OnBtnNapVipClick()
	{
		ShowPopup (0);
	}

	/// <summary>
	/// The store result is parsed as a RewardScript and applied locally at once, then the HUD is
	/// redrawn and a server refresh is requested.
	/// </summary>
	void OnPurchaseSuccess(string result)
	{
		RewardScript reward = MzConverter.JsonToObject<RewardScript> (result);
		GameManager.playerUser.AddReward (reward);
		HudController.staticScript.RefreshHud ();
		HudController.staticScript.RequestRefreshPlayerInfo ();
	}

    /// <summary>
    /// Uses the same market-to-method mapping as InitPopup, picking the Knb variant, then rebuilds
    /// the list.
    /// </summary>
    public void OnClickBtnKnb()
    {
        TabKnb.GetComponent<UIToggle>().Set(true);
        TabNganPhieu.GetComponent<UIToggle>().Set(false);
        if (ServerManager.staticScript.paymentMarket == ServerManager.VLPaymentMarket.GOSU)
            CurrentMethod = VLPaymentMethod.KnbGosu;
        else if (ServerManager.staticScript.paymentMarket == ServerManager.VLPaymentMarket.APPLE)
            CurrentMethod = VLPaymentMethod.KnbApple;
        else if (ServerManager.staticScript.paymentMarket == ServerManager.VLPaymentMarket.GOOGLE)
            CurrentMethod = VLPaymentMethod.KnbGG;
        RefreshViewPayment();
    }

	/// <summary>
	/// Same mapping with the NganPhieu variant, then rebuilds the list.
	/// </summary>
	public void OnClickBtnNganPhieu()
    {
        TabKnb.GetComponent<UIToggle>().Set(false);
        TabNganPhieu.GetComponent<UIToggle>().Set(true);
        if (ServerManager.staticScript.paymentMarket == ServerManager.VLPaymentMarket.GOSU)
            CurrentMethod = VLPaymentMethod.NganPhieuGosu;
        else if (ServerManager.staticScript.paymentMarket == ServerManager.VLPaymentMarket.APPLE)
            CurrentMethod = VLPaymentMethod.NganPhieuApple;
        else if (ServerManager.staticScript.paymentMarket == ServerManager.VLPaymentMarket.GOOGLE)
            CurrentMethod = VLPaymentMethod.NganPhieuGG;

        RefreshViewPayment();
    }
}

/// <summary>
/// One card grid entry from cardPaymentData: coin is shown in LblCost and becomes the item's name,
/// and cash is shown unchanged on the exchange button.
/// </summary>
public class CardPayment{
	public int coin;
	public string cash;
}
