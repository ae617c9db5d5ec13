/*
 * Drives the clan popup. Enabling it makes the window transparent and fetches the clan view. If
 * the player has joined a clan, it fills the player's clan fields and opens the clan details tab
 * in a wide window. Otherwise it clears those fields and opens the clan list in a narrow window.
 * Every tab switch hides all four panels and then shows one, passing this controller in. State
 * shared with the panels is clanData, selectedClan and playerClan, plus the clan fields on
 * GameManager.playerUser.player.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PopupClanController : MzMenuController
{
	public UILabel			labelTitle;
	public UIButton			buttonClose;
	public UISprite			sprBackground;
	public PopupClanRanking	popupClanRanking;

	public PopupClan_Panel_ClanList		panelClansView;
	public PopupClan_Panel_CreateClan	panelCreateClan;
	public PopupClan_Panel_ChangeAvatar	panelChangeAvatar;
	public PopupClan_Panel_ClanDetails	panelClanDetails;

	private const int MIN_WIDTH = 721;
	private const int MAX_WIDTH = 920;

	public ClanData clanData;

	/// <summary>
	/// Reads clanData.clans, so it has content only after clanData is assigned, either in
	/// clansDataSuccess or in the not-joined branch of OnGetClanViewSuccess.
	/// </summary>
	public List<ClanDetails> availableClansList { get { return clanData.clans; } }
	/// <summary>
	/// Reads and writes the same player field that SetClanForPlayer sets.
	/// </summary>
	public string playerClanId { get { return GameManager.playerUser.player.clan; } set { GameManager.playerUser.player.clan = value; } }

	/// <summary>
	/// Line breaks in the name and slogan become spaces before they are sent. The request body is
	/// the converter's JSON, re-parsed and printed. The success message later uses the name as it
	/// was passed in, not the cleaned copy.
	/// </summary>
	public void DoneCreateClan(string clan_name, string clan_slogan, ClanType clan_type, int[] avatar, bool approval)
	{
		ClanGenInfo send = new ClanGenInfo();
		send.clan_name = clan_name.RemoveLineBreaksWithSpace();
		send.clan_slogan = clan_slogan.RemoveLineBreaksWithSpace();
		send.clan_type = clan_type;
		send.avatar = avatar;
		send.approval = approval;

		JSONObject json = new JSONObject(MzConverter.ToJson(send));
		string param = json.Print();

		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlClanCreateClan, param, createClanSuccess, createClanFailure));
		templateCreatedClanName = clan_name;
	}

	/// <summary>
	/// A failed create closes the whole clan menu through the home menu controller.
	/// </summary>
	private void createClanFailure(RequestResult result)
	{
		ClosePopup();
	}

	string templateCreatedClanName;
	/// <summary>
	/// The message is built before ReopenMenu runs. That matters because ReopenMenu calls
	/// DisableMenu, which clears templateCreatedClanName.
	/// </summary>
	private void createClanSuccess(string result)
	{
		// re-set selected clan
		if(selectedClan != null) selectedClan = null;

		ClanCreateResult created = MzConverter.JsonToObject<ClanCreateResult>(result);
		// Stores the new clan id locally, then applies the coin change and redraws the HUD.
		playerClanId = created.clan_id;
		GameManager.playerUser.SetCoinChange(created.coin_change, true);
		HudController.staticScript.RefreshHud();

		// Show notification
		SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_GUILD_BECOME_MASTER + " " + templateCreatedClanName);

		// Reopen menu
		ReopenMenu();
	}

	/// <summary>
	/// subMenu is not used. Alpha stays 0 until TabToClansView or TabToClanDetails sets it back to
	/// 1, so the window appears only once the view data has chosen a tab.
	/// </summary>
	public override void EnableMenu(int subMenu = 0)
	{
		base.gameObject.SetActive(true);
		gameObject.GetComponent<UIWidget>().alpha = 0f;

		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanGetView, OnGetClanViewSuccess));
	}

	void OnGetClanViewSuccess(string result)
	{
		ClanData views = MzConverter.JsonToObject<ClanData>(result);
		// A missing clans_id list is replaced with an empty list.
		if(views.clans_id == null) views.clans_id = new List<string>();

		// When join_clan is true, clanData is not assigned; SetInClan reads clans[0] instead. When
		// it is false but a clan id is still stored locally, the server has dropped the player, so
		// the kicked-out message is shown before the local id is cleared.
		if(views.join_clan){
			ResizeWndWidth(true);
			SetInClan(views);
		}else{
			if(!string.IsNullOrEmpty(playerClanId)){
				SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.MENUPU_GUILD_KICKEDOUT);
			}
			GameManager.playerUser.player.clan = null;
			clanData = views;
			SetNewMember();
		}
	}

	public void sendRequestGetListClans()
	{
		// Success goes to clansDataSuccess and then SetNewMember; failure logs the result and
		// closes the popup.
		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanListClans, new RequestResponseSuccess(clansDataSuccess), new RequestResponseFailure(onClanRequestFailure)));
	}

	void onGetPlayerClanSuccess(string result)
	{
		ResizeWndWidth(true);
		ClanData tmp = MzConverter.JsonToObject<ClanData>(result);
		SetInClan(tmp);
	}

	public ClanDetails selectedClan;
	public ClanDetails playerClan;
	/// <summary>
	/// The first entry of tmp.clans becomes both the selected clan and the player's clan. The
	/// position starts as "THANHVIEN", becomes "BANGCHU" when the player id matches master_id, and
	/// the elders check runs last. So a player who is both the master and listed in elders ends up
	/// as "TRUONGLAO".
	/// </summary>
	void SetInClan(ClanData tmp)
	{
		selectedClan = playerClan = tmp.clans[0];
		{
			string position = "THANHVIEN";
			if(GameManager.playerUser.player.id.Equals(selectedClan.master_id))
			{
				position = "BANGCHU";
			}

			if(selectedClan.elders.Exists(x=> x.Equals(GameManager.playerUser.player.id)))
				position = "TRUONGLAO";

			SetClanForPlayer(selectedClan.clan_id, selectedClan.name, position);
			TabToClanDetails();
		}
	}

	/// <summary>
	/// Clears the local clan and falls back to the public clan list.
	/// </summary>
	void onGetPlayerClanFailure(RequestResult result)
	{
		if(!string.IsNullOrEmpty(playerClanId)){
			SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.MENUPU_GUILD_KICKEDOUT);
		}
		GameManager.playerUser.player.clan = null;
		sendRequestGetListClans();
	}

	void SetClanForPlayer(string id, string clanName, string position)
	{
		GameManager.playerUser.player.clan = id;
		GameManager.playerUser.player.clan_name = clanName;
		GameManager.playerUser.player.clan_regency = position;
	}

	/// <summary>
	/// Clearing the stored name here means a later create starts without a stale name.
	/// </summary>
	public override void DisableMenu()
	{
		hideAllTab();
		this.gameObject.SetActive(false);

		templateCreatedClanName = null;
	}
	public override void ReopenMenu()
	{
		// Disabling and then enabling again hides every tab and fetches the clan view anew.
		DisableMenu();
		EnableMenu();
	}

	public void ShowPopup()
	{
		HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.Clan);
	}

	public void ClosePopup()
	{
		HomeMenuController.staticScript.OnClickCloseMenu();
	}

	private void onClanRequestFailure(RequestResult result)
	{
		DebugManager.staticScript.DebugLog("[CLAN] Request failure :\n" + result);
		ClosePopup();
	}

	private void clansDataSuccess(string result)
	{
		clanData = MzConverter.JsonToObject<ClanData>(result);
		SetNewMember();
	}

	void SetNewMember()
	{
		// The three fields are set to empty strings rather than null.
		SetClanForPlayer(string.Empty, string.Empty, string.Empty);
		ResizeWndWidth (false);
		playerClanId = string.Empty;
		TabToClansView();
	}

	void Awake()
	{
		EventDelegate.Set(buttonClose.onClick, ClosePopup);
		// The avatar tables are static. They are filled from the atlas of the change-avatar
		// panel's first linear list only when one of the three is still null.
		if (PopupClanAvatarData.avatarIcon == null || PopupClanAvatarData.avatarBorder == null || PopupClanAvatarData.avatarBackground == null)
		{
			PopupClanAvatarData.detectDataByAvailableAtlas(panelChangeAvatar.linearList[0].itemsAtlas);
		}
	}

	void hideAllTab()
	{
		panelClansView.	Hide();
		panelClanDetails.Hide();
		panelCreateClan.Hide();
		panelChangeAvatar.Hide();
	}

	public void ResizeWndWidth(bool expanded)
	{
		// Expanded gives 920 and collapsed gives 721. The background anchors are reset so the
		// sprite follows the new width.
		gameObject.GetComponent<UIWidget>().width = expanded ? MAX_WIDTH : MIN_WIDTH;
		sprBackground.ResetAndUpdateAnchors();
	}

	public void TabToClansView()
	{
		ResizeWndWidth (false);
		hideAllTab();
		panelClansView.ShowMe(this);
		// This method and TabToClanDetails are the only ones that restore the alpha that
		// EnableMenu set to 0.
		gameObject.GetComponent<UIWidget>().alpha = 1f;
	}

	public void TabToClanDetails()
	{
		ResizeWndWidth (true);
		hideAllTab();
		panelClanDetails.ShowMe(this);
		gameObject.GetComponent<UIWidget>().alpha = 1f;
	}

	public void TabToCreateClan()
	{
		ResizeWndWidth (false);
		hideAllTab();
		panelCreateClan.ShowMe(this);
	}

	public void TabToChangeAvatar()
	{
		// Unlike the other tab switches, this one keeps the current window width.
		hideAllTab();
		panelChangeAvatar.ShowMe(this);
	}

	public void OnClickBtnHelper()
	{
		// Checks the worship, boss and worker sub-tabs in that order. The first visible one picks
		// the help text, and if none is visible the general clan help is shown.
		if (panelClanDetails.tabClanWorship.isVisible) 
		{
			PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType (HelpsDetail.TypeHelp.CLAN_CONGHIEN));
			return;
		}
		if (panelClanDetails.tabClanBoss.isVisible) 
		{
			PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType (HelpsDetail.TypeHelp.CLAN_BOSSBANG));
			return;
		}
		if (panelClanDetails.tabClanWorker.isVisible) 
		{
			PopupMenuController.staticScript.PopupHelper.ShowPopup (GameHelper.GetDesHelperByType (HelpsDetail.TypeHelp.CLAN_PHUONGTHO));
			return;
		}
		PopupMenuController.staticScript.PopupHelper.ShowPopup (GameHelper.GetDesHelperByType (HelpsDetail.TypeHelp.CLAN));

	}

	/// <summary>
	/// Shape of the create-clan response: the new clan id and the coin change to apply.
	/// </summary>
	class ClanCreateResult
	{
		public string clan_id;
		public CoinChange coin_change;
	}
}
