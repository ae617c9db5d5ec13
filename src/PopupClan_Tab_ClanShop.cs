/*
 * Shows the clan shop tab: a scroll list of items bought with dedication points, plus a refresh
 * button for the clan master that spends clan dedication. ShowMe refetches the product list only
 * on the first show, or when the player's dedication has changed since the last fetch. The scroll
 * panel stays at alpha 0 until a list arrives. Both the list and refresh replies read the
 * "products" array into itemsData and pass it to InfiniteScroll.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;


[Serializable]
public class PopupClan_Tab_ClanShop : PopupClan_BaseTab
{
	public UILabel lblDonate;
	public UIButton btnRenew;
	public UIButton btnHelp;
	public Transform scrollView;

	public List<ClanItemData> itemsData;

	/// <summary>
	/// Data về vật phẩm trong shop bang
	/// Bao gồm: id vật phẩm, giá vàng, số lượng cho phép, số lượng đã mua
	/// </summary>
	public class ClanItemData
	{
		[JsonProperty("product_id")]
		public string product_id;

		[JsonProperty("item")]
		public ItemScript item;

		[JsonProperty("price")]
		public int price;

		[JsonProperty("count_buy")]
		public int count_buy;

		[JsonProperty("limit")]
		public int limit;

		/// <summary>
		/// For example, a limit of 3 with 1 bought gives 2. The result is negative if count_buy
		/// exceeds limit.
		/// </summary>
		public int remain
		{
			get
			{
				return limit - count_buy;
			}
		}
	}
	/// <summary>
	/// check xem đã có số data cần load vào scroll chưa
	/// hay là đã nhập đủ dedication point
	/// -> nếu chưa thì load scroll
	/// -> nếu có rồi thì ko load
	/// </summary>
	int latestDonate;

	public void ShowMe(PopupClanController controller)
	{
		if(controller != null){
			this.controller = controller;
		}

		Show();

		// The list is hidden first and made visible again either when a reply arrives or right
		// away when cached data is reused.
		scrollView.GetComponent<UIPanel>().alpha = 0f;

		if(itemsData != null){
			//shop clan data da khoi tao truoc do
			if(latestDonate != GameManager.playerUser.player.dedicate) {
				latestDonate = GameManager.playerUser.player.dedicate;
				this.controller.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanShopList, onShopRequestSuccess));

				lblDonate.text = GameManager.playerUser.player.dedicate + "[*chb]";
			}else {
				scrollView.GetComponent<UIPanel>().alpha = 1f;
			}

		}else{
			latestDonate = GameManager.playerUser.player.dedicate;
			this.controller.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanShopList, onShopRequestSuccess));
			
			lblDonate.text = GameManager.playerUser.player.dedicate + "[*chb]";
		}

		// Only the clan master sees the renew button. The donate label's parent moves left to make
		// room for it.
		var isMaster = this.controller.selectedClan.master_id.Equals(GameManager.playerUser.player.id);

		lblDonate.transform.parent.localPosition = isMaster ? new Vector3(-134.5f, -221, 0) : new Vector3(-25, -221, 0);
		btnRenew.gameObject.SetActive(isMaster);
	}

	/// <summary>
	/// Khi request danh sách shop bang thành công 
	/// </summary>
	private void onShopRequestSuccess(string result)
	{
		var _data = new JSONObject(result).GetField("products");

		itemsData = MzConverter.JsonToObject<List<ClanItemData>>(_data.Print(false));

		refreshScrollView();

		scrollView.GetComponent<UIPanel>().alpha = 1f;
	}

	public void refreshScrollView()
	{
		scrollView.GetComponent<InfiniteScroll>().LoadInfiniteScroll(itemsData);
	}

	public override void OnRunFirstTime ()
	{
		EventDelegate.Set(btnRenew.onClick, onBtnRenewClick);

		lblDonate.transform.parent.GetComponent<UILabel>().text = GameText.LBL_REWARDCLANPOINT + ":";

		SetChildText(btnRenew.transform, GameText.MENUPU_GUILD_REFRESH);
	}

	#region btnRenew callbacks
	private void onBtnRenewClick()
	{
		// The clan's dedicate must reach the refresh price. Otherwise a message states the amount
		// needed and no request is made.
		if(controller.selectedClan.dedicate < GameManager.gameData.prices.clan.refresh_shop) {
			SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.MENUPU_GUILD_FUNDS_NOTENOUGH_NEEDMORE +" "+ GameManager.gameData.prices.clan.refresh_shop +" "+ GameText.MENUPU_GUILD_DEDICATION_POINT +".");
			return;
		}

		SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.MENUPU_GUILD_REFRESH_SHOP + " "+ GameManager.gameData.prices.clan.refresh_shop +" "+ GameText.MENUPU_GUILD_DEDICATION_POINT +".", onRenewConfirmYes);
	}

	private void onRenewConfirmYes()
	{
		scrollView.GetComponent<UIPanel>().alpha = 0f;
		controller.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanShopRefresh, onRequestRefreshSuccess, onRequestRefreshFailure));
	}

	private void onRequestRefreshSuccess(string result)
	{
		// The price is deducted locally only after the server accepts the refresh.
		controller.selectedClan.dedicate -= GameManager.gameData.prices.clan.refresh_shop;

		var _data = new JSONObject(result).GetField("products");
		itemsData = MzConverter.JsonToObject<List<ClanItemData>>(_data.Print(false));
		refreshScrollView();

		scrollView.GetComponent<UIPanel>().alpha = 1f;
	}

	/// <summary>
	/// A failed refresh only restores visibility, so the previous itemsData stays on screen.
	/// </summary>
	private void onRequestRefreshFailure(RequestResult result)
	{
		scrollView.GetComponent<UIPanel>().alpha = 1f;
	}
	#endregion
}
