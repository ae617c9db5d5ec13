/*
 * Runs the clan-war tab of a clan popup. It first asks the server for a seven-castle overview,
 * then, when a castle is clicked, asks for that castle's bidding info and draws one of four views
 * picked from server timestamps. ShowMe must run first: it stores the controller, and every
 * request is started as a coroutine on that controller and continues in a success callback. Those
 * callbacks fill listCastleInfo, selectedCastle and currentCastleBiddingInfo, which later bid,
 * cancel and lane clicks read. The classes at the end hold the deserialized replies.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Tab with two modes, a castle list (GroupCastle) and one castle's war detail (GroupWar);
/// CloseViewClanWarDetail and LoadViewSingleCastle switch between them.
/// </summary>
[Serializable]
public class PopupClan_Tab_ClanWar : PopupClan_BaseTab
{
	//Castle Group
	public GameObject GroupCastle;

	public GameObject GroupWar;

	//Castle List
	public List<UIButton> listBtnCastle;

	public UILabel LblRank;

	/// <summary>
	/// Shows the clan's own bid total while bidding, and the winning bid while waiting for battle.
	/// </summary>
	public UILabel LblBiddingKcl;

	/// <summary>
	/// Shows bidding_point, which OnClickBtnBid also uses as the most the player may bid.
	/// </summary>
	public UILabel LblKclRemain;

	public UILabel DesTimeRemain;

	public UILabel LblTimeRemain;

	/// <summary>
	/// Numbered list of the top bidders, built from tops.
	/// </summary>
	public UILabel LblTopBid;

	public UILabel LblMessage;

	/// <summary>
	/// GroupRight always shows the castle owner and GroupLeft the attacker; both need children
	/// named Result, ClanAvatar, BtnDetail and LblInfo, since they are looked up by name with
	/// Transform.Find.
	/// </summary>
	public GameObject GroupRight;

	public GameObject GroupLeft;

	public GameObject GroupFuncDauThau;

	public GameObject GridButton;

	public GameObject ImgVersus;

	public GameObject GroupCongThanh;

	public GameObject TopDauThau;

	/// <summary>
	/// Its UIButton is rebound in LoadViewFighting, and its sprites switch between attacker and
	/// defender art there.
	/// </summary>
	public GameObject BtnWarFight;

	public UIButton BtnBack;

	public UIButton BtnBid;

	public UIButton BtnCancelBid;

	public UIButton BtnResult;

	//Castle Data
	private List<CastleInfo> listCastleInfo;

	/// <summary>
	/// Item definition of the bidding currency, read from clan_config.kcl_id in ShowMe and used to
	/// build the bid popup.
	/// </summary>
	private ItemData kclItemData;

	private ItemScript kclItemScript;

	//Current Selected Castle
	private CastleInfo selectedCastle;

	/// <summary>
	/// Last reply for selectedCastle; its warState chooses the view, and RequestBidSuccess patches
	/// it in place instead of fetching again.
	/// </summary>
	private CastleBiddingInfo currentCastleBiddingInfo;

	/// <summary>
	/// Kept here because JoinBattleLaneSuccess only receives the reply string but must pass the
	/// chosen lane on.
	/// </summary>
	private int selectedLane;

	//Popup Select Lane
	public GameObject PopupSelectLane;

	public List<UIButton> BtnSelectLane;

	public UIButton PopupBtnClose;

	/// <summary>
	/// Binds castle buttons 0 to 6 by index, so listBtnCastle needs at least seven entries. The
	/// controller is stored first because every request later runs as a coroutine on it. NGUI's
	/// EventDelegate.Set replaces a button's handlers, so calling ShowMe again does not stack them.
	/// </summary>
	public void ShowMe(PopupClanController controller)
	{
		this.controller = controller;
		kclItemData = GameManager.gameData.GetItemData(GameManager.gameData.clan_config.kcl_id);
		EventDelegate.Set(listBtnCastle[0].onClick, delegate
		{
			OnClickBtnCastle(0);
		});
		EventDelegate.Set(listBtnCastle[1].onClick, delegate
		{
			OnClickBtnCastle(1);
		});
		EventDelegate.Set(listBtnCastle[2].onClick, delegate
		{
			OnClickBtnCastle(2);
		});
		EventDelegate.Set(listBtnCastle[3].onClick, delegate
		{
			OnClickBtnCastle(3);
		});
		EventDelegate.Set(listBtnCastle[4].onClick, delegate
		{
			OnClickBtnCastle(4);
		});
		EventDelegate.Set(listBtnCastle[5].onClick, delegate
		{
			OnClickBtnCastle(5);
		});
		EventDelegate.Set(listBtnCastle[6].onClick, delegate
		{
			OnClickBtnCastle(6);
		});
		EventDelegate.Set(BtnBack.onClick, CloseViewClanWarDetail);
		EventDelegate.Set(BtnBid.onClick, OnClickBtnBid);
		EventDelegate.Set(BtnCancelBid.onClick, OnClickBtnCancelBid);
		EventDelegate.Set(BtnResult.onClick, OnClickBtnMatchResult);
		// The overview request is only started here, so the castle labels fill in later, when
		// LoadViewSevenCastleSuccess runs.
		InitPopup();
		LoadViewSevenCastle();
		Show();
	}

	private void ReloadView()
	{
	}

	/// <summary>
	/// Binds the lane popup's close button and the three lane buttons to lanes 0, 1 and 2, so
	/// BtnSelectLane needs at least three entries.
	/// </summary>
	private void InitPopup()
	{
		EventDelegate.Set(PopupBtnClose.onClick, delegate
		{
			PopupSelectLane.SetActive(false);
		});
		EventDelegate.Set(BtnSelectLane[0].onClick, delegate
		{
			JoinBattleLane(0);
		});
		EventDelegate.Set(BtnSelectLane[1].onClick, delegate
		{
			JoinBattleLane(1);
		});
		EventDelegate.Set(BtnSelectLane[2].onClick, delegate
		{
			JoinBattleLane(2);
		});
	}

	/// <summary>
	/// Resets to the list view before requesting; it is also how a cancelled bid returns the player
	/// to the castle list.
	/// </summary>
	private void LoadViewSevenCastle()
	{
		CloseViewClanWarDetail();
		controller.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanWarCastleView, LoadViewSevenCastleSuccess));
	}

	/// <summary>
	/// Parses the "castles" array, copies code and prices from the local config entry whose id
	/// equals castle_id, then labels the button whose GameObject name equals that code. Buttons are
	/// matched by name, not by index. The index j only limits how many castles are drawn: with
	/// eight castles and seven buttons, the eighth is skipped. A castle with no config entry keeps
	/// its deserialized code.
	/// </summary>
	private void LoadViewSevenCastleSuccess(string result)
	{
		JSONObject jSONObject = new JSONObject(result);
		listCastleInfo = MzConverter.JsonToObject<List<CastleInfo>>(jSONObject.GetField("castles").ToString());
		for (int i = 0; i < listCastleInfo.Count; i++)
		{
			// The lambda captures i, but Find runs at once, so it reads the current value.
			CastleData castleData = GameManager.gameData.clan_config.castles.Find((CastleData x) => x.id.Equals(listCastleInfo[i].castle_id));
			if (castleData != null)
			{
				listCastleInfo[i].code = castleData.code;
				listCastleInfo[i].price_active = castleData.price_active;
				listCastleInfo[i].price_upgrade = castleData.price_upgrade;
			}
		}
		for (int j = 0; j < listCastleInfo.Count; j++)
		{
			// The negated != is Unity's overloaded null test, which also treats destroyed buttons
			// as null.
			if (j >= listBtnCastle.Count || !(listBtnCastle[j] != null))
			{
				continue;
			}
			UIButton uIButton = listBtnCastle.Find((UIButton x) => x.gameObject.name.Equals(listCastleInfo[j].code));
			if (!(uIButton != null))
			{
				continue;
			}
			// Child 0 must be a UILabel. It shows the owning clan as "- name -". Child 1 is shown
			// only while bidding is open for that castle.
			uIButton.transform.GetChild(0).GetComponent<UILabel>().text = string.Format("- {0} -", listCastleInfo[j].clan_name);
			uIButton.transform.GetChild(1).gameObject.SetActive(listCastleInfo[j].is_bidding);
		}
	}

	/// <summary>
	/// Button names double as castle codes, the same as in LoadViewSevenCastleSuccess.
	/// </summary>
	private void OnClickBtnCastle(int index)
	{
		SelectCastle(listBtnCastle[index].name);
	}

	/// <summary>
	/// Re-requests the castle already open, so selectedCastle must be set.
	/// </summary>
	private void RefreshSelectedCastleView()
	{
		SelectCastle(selectedCastle.code);
	}

	/// <summary>
	/// Relies on the overview reply having filled listCastleInfo. An unknown code only logs an
	/// error and leaves the previous selection in place.
	/// </summary>
	private void SelectCastle(string code)
	{
		CastleInfo castleInfo = listCastleInfo.Find((CastleInfo x) => x.code.Equals(code));
		if (castleInfo == null)
		{
			DebugManager.staticScript.DebugLogError("Missing castle info");
			return;
		}
		// Set before the request is sent, because the title, bid, cancel and lane requests all
		// read selectedCastle.
		selectedCastle = castleInfo;
		JSONObject jSONObject = new JSONObject();
		jSONObject.AddField("castle_id", castleInfo.castle_id);
		string requestData = jSONObject.ToString();
		controller.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlClanWarCastleBiddingView, requestData, SelectCastleSuccess));
	}

	/// <summary>
	/// Syncs the server clock to time_current before drawing, so SetTimeRemain's countdowns compare
	/// against server time and not the device clock.
	/// </summary>
	private void SelectCastleSuccess(string result)
	{
		currentCastleBiddingInfo = MzConverter.JsonToObject<CastleBiddingInfo>(result);
		TimeServerController.StaticScript.SetTimeServer(currentCastleBiddingInfo.time_current);
		LoadViewSingleCastle();
	}

	/// <summary>
	/// Hides the clan tab navigation and titles the panel with the castle name. CommonActiveObject
	/// runs before the state method because it wipes labels and sets the layout that the state
	/// method then fills.
	/// </summary>
	private void LoadViewSingleCastle()
	{
		controller.panelClanDetails.GroupTabNavigate.SetActive(false);
		controller.labelTitle.text = selectedCastle.name;
		GroupCastle.SetActive(false);
		GroupWar.SetActive(true);
		BtnBack.gameObject.SetActive(true);
		CommonActiveObject();
		switch (currentCastleBiddingInfo.warState)
		{
		case CastleBiddingInfo.WarState.Bidding:
			LoadViewBidding();
			break;
		case CastleBiddingInfo.WarState.WaitingForBattle:
			LoadViewWaitingForBattle();
			break;
		case CastleBiddingInfo.WarState.Fighting:
			LoadViewFighting();
			break;
		case CastleBiddingInfo.WarState.End:
			LoadViewEnd();
			break;
		}
	}

	/// <summary>
	/// Blanks every label and hides the state-specific groups so nothing carries over from the
	/// previous state. It leaves the active flags of LblRank, LblBiddingKcl, LblKclRemain, BtnBid
	/// and BtnCancelBid alone; only LoadViewBidding sets those.
	/// </summary>
	private void ClearAllView()
	{
		GroupRight.transform.Find("Result").gameObject.SetActive(false);
		GroupLeft.transform.Find("Result").gameObject.SetActive(false);
		GroupRight.SetActive(false);
		GroupLeft.SetActive(false);
		GroupFuncDauThau.SetActive(false);
		BtnWarFight.SetActive(false);
		TopDauThau.SetActive(false);
		ImgVersus.SetActive(false);
		LblRank.text = string.Empty;
		LblBiddingKcl.text = string.Empty;
		LblKclRemain.text = string.Empty;
		DesTimeRemain.text = string.Empty;
		LblTimeRemain.text = string.Empty;
		LblTopBid.text = string.Empty;
		LblMessage.text = string.Empty;
		BtnResult.gameObject.SetActive(false);
	}

	/// <summary>
	/// Sets the layout for each state. Bidding and WaitingForBattle put the countdown at the right
	/// (x 290) and the message at the lower left. Fighting and End center both and lift
	/// GroupCongThanh by 50. Only End shows the Result images. DesTimeRemain's caption names the
	/// deadline being counted down to.
	/// </summary>
	private void CommonActiveObject()
	{
		ClearAllView();
		switch (currentCastleBiddingInfo.warState)
		{
		case CastleBiddingInfo.WarState.Bidding:
			GroupRight.transform.Find("Result").gameObject.SetActive(false);
			GroupLeft.transform.Find("Result").gameObject.SetActive(false);
			BtnWarFight.SetActive(false);
			TopDauThau.SetActive(true);
			ImgVersus.SetActive(false);
			GroupCongThanh.transform.localPosition = new Vector3(0f, 0f, 0f);
			DesTimeRemain.transform.localPosition = new Vector3(290f, 155f, 0f);
			LblTimeRemain.transform.localPosition = new Vector3(290f, 100f, 0f);
			LblMessage.transform.localPosition = new Vector3(-230f, -200f, 0f);
			DesTimeRemain.text = GameText.ClanWar_TimeRemain_Bidding;
			break;
		case CastleBiddingInfo.WarState.WaitingForBattle:
			GroupRight.transform.Find("Result").gameObject.SetActive(false);
			GroupLeft.transform.Find("Result").gameObject.SetActive(false);
			BtnWarFight.SetActive(false);
			TopDauThau.SetActive(true);
			ImgVersus.SetActive(true);
			GroupCongThanh.transform.localPosition = new Vector3(0f, 0f, 0f);
			DesTimeRemain.transform.localPosition = new Vector3(290f, 155f, 0f);
			LblTimeRemain.transform.localPosition = new Vector3(290f, 100f, 0f);
			LblMessage.transform.localPosition = new Vector3(-230f, -200f, 0f);
			DesTimeRemain.text = GameText.ClanWar_TimeRemain_StartWar;
			break;
		case CastleBiddingInfo.WarState.Fighting:
			GroupRight.transform.Find("Result").gameObject.SetActive(false);
			GroupLeft.transform.Find("Result").gameObject.SetActive(false);
			BtnWarFight.SetActive(true);
			TopDauThau.SetActive(false);
			ImgVersus.SetActive(true);
			GroupCongThanh.transform.localPosition = new Vector3(0f, 50f, 0f);
			DesTimeRemain.transform.localPosition = new Vector3(0f, 170f, 0f);
			LblTimeRemain.transform.localPosition = new Vector3(0f, 115f, 0f);
			LblMessage.transform.localPosition = new Vector3(0f, 0f, 0f);
			DesTimeRemain.text = GameText.ClanWar_TimeRemain_EndWar;
			break;
		case CastleBiddingInfo.WarState.End:
			GroupRight.transform.Find("Result").gameObject.SetActive(true);
			GroupLeft.transform.Find("Result").gameObject.SetActive(true);
			BtnWarFight.SetActive(false);
			TopDauThau.SetActive(false);
			ImgVersus.SetActive(false);
			GroupCongThanh.transform.localPosition = new Vector3(0f, 50f, 0f);
			DesTimeRemain.transform.localPosition = new Vector3(0f, 170f, 0f);
			LblTimeRemain.transform.localPosition = new Vector3(0f, 115f, 0f);
			LblMessage.transform.localPosition = new Vector3(0f, 0f, 0f);
			DesTimeRemain.text = GameText.ClanWar_TimeRemain_NewBidding;
			break;
		}
	}

	/// <summary>
	/// Shows only the owner, on the right. If can_bid is false, a message replaces every bid
	/// control. Otherwise rank and totals appear for everyone, but the bid buttons appear only for
	/// the clan Master. Cancel appears only once bidding is above 0, and the grid is repositioned
	/// after that toggle. A null tops list shows the NoBidder text; an empty list leaves the label
	/// blank. For tops A, B the label reads "1. A\n2. B\n".
	/// </summary>
	private void LoadViewBidding()
	{
		GroupLeft.SetActive(false);
		GroupRight.SetActive(true);
		GroupFuncDauThau.SetActive(false);
		LoadGroupInfoCastle(GroupRight, currentCastleBiddingInfo.owner_castle);
		if (!currentCastleBiddingInfo.can_bid)
		{
			LblMessage.text = GameText.ClanWar_DesOnlyOneBid;
			LblRank.gameObject.SetActive(false);
			LblBiddingKcl.gameObject.SetActive(false);
			LblKclRemain.gameObject.SetActive(false);
			BtnBid.gameObject.SetActive(false);
			BtnCancelBid.gameObject.SetActive(false);
		}
		else
		{
			LblRank.gameObject.SetActive(true);
			LblBiddingKcl.gameObject.SetActive(true);
			LblKclRemain.gameObject.SetActive(true);
			LblRank.text = string.Format(GameText.ClanWar_ClanBiddingRank, currentCastleBiddingInfo.rank);
			LblBiddingKcl.text = string.Format(GameText.ClanWar_ClanBiddingKcl, currentCastleBiddingInfo.bidding);
			LblKclRemain.text = string.Format(GameText.ClanWar_ClanKclRemain, currentCastleBiddingInfo.bidding_point);
			if (GameManager.playerUser.player.clanPosition == ClanDetails.ClanPosition.Master)
			{
				EventDelegate.Set(BtnBid.onClick, OnClickBtnBid);
				LblMessage.text = string.Empty;
				BtnBid.gameObject.SetActive(true);
				BtnBid.transform.GetChild(0).GetComponent<UILabel>().text = GameText.ClanWar_Title_Bid;
				BtnCancelBid.gameObject.SetActive(currentCastleBiddingInfo.bidding > 0);
				BtnCancelBid.transform.GetChild(0).GetComponent<UILabel>().text = GameText.ClanWar_Title_CancelBid;
				GroupFuncDauThau.SetActive(true);
				GridButton.GetComponent<UIGrid>().Reposition();
			}
		}
		SetTimeRemain(currentCastleBiddingInfo.time_end_bidding);
		StringBuilder stringBuilder = new StringBuilder();
		if (currentCastleBiddingInfo.tops != null)
		{
			for (int i = 0; i < currentCastleBiddingInfo.tops.Count; i++)
			{
				stringBuilder.AppendFormat("{0}. {1}\n", (i + 1).ToString(), currentCastleBiddingInfo.tops[i].name);
			}
		}
		else
		{
			stringBuilder.Append(GameText.ClanWar_NoBidder);
		}
		LblTopBid.text = stringBuilder.ToString();
	}

	/// <summary>
	/// Shows the attacker on the left and the owner on the right. The winner line reads the point
	/// of the first tops entry. Each list line adds the bid in green using NGUI colour tags, for
	/// example "1. A - [00ff00]120[-]".
	/// </summary>
	private void LoadViewWaitingForBattle()
	{
		GroupLeft.SetActive(true);
		GroupRight.SetActive(true);
		GroupFuncDauThau.SetActive(false);
		LoadGroupInfoCastle(GroupLeft, currentCastleBiddingInfo.clan_atk);
		LoadGroupInfoCastle(GroupRight, currentCastleBiddingInfo.owner_castle);
		LblBiddingKcl.text = string.Empty;
		LblKclRemain.text = string.Empty;
		if (currentCastleBiddingInfo.clan_atk != null && !MzUtilities.IsNullOrEmpty(currentCastleBiddingInfo.tops))
		{
			LblBiddingKcl.text = string.Format(GameText.ClanWar_BiddingWinner, currentCastleBiddingInfo.clan_atk.name, currentCastleBiddingInfo.tops[0].point);
		}
		else
		{
			LblBiddingKcl.text = GameText.ClanWar_NoBiddingClan;
		}
		SetTimeRemain(currentCastleBiddingInfo.time_start_war);
		StringBuilder stringBuilder = new StringBuilder();
		if (currentCastleBiddingInfo.tops != null)
		{
			for (int i = 0; i < currentCastleBiddingInfo.tops.Count; i++)
			{
				stringBuilder.AppendFormat("{0}. {1} - [00ff00]{2}[-]\n", (i + 1).ToString(), currentCastleBiddingInfo.tops[i].name, currentCastleBiddingInfo.tops[i].point);
			}
		}
		else
		{
			stringBuilder.Append(GameText.ClanWar_NoBidder);
		}
		LblTopBid.text = stringBuilder.ToString();
	}

	/// <summary>
	/// Fills a side panel: full name in yellow, master, and members out of a fixed 50 (23 shows as
	/// "23/50"). A null clan hides the avatar and shows the CastleNone text instead. BtnDetail is
	/// hidden in both branches.
	/// </summary>
	private void LoadGroupInfoCastle(GameObject obj, ClanBiddingInfo clan)
	{
		if (clan != null)
		{
			obj.transform.Find("ClanAvatar").gameObject.SetActive(true);
			obj.transform.Find("ClanAvatar").GetComponent<ClanAvatarObject>().LoadClan(clan);
			obj.transform.Find("BtnDetail").gameObject.SetActive(false);
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendFormat("[ffff00]{0}[-]\n", clan.FullName);
			stringBuilder.AppendFormat("{0}: {1}\n", GameText.CLAN_BANGCHU, clan.master);
			stringBuilder.AppendFormat("{0}: {1}/50\n", GameText.CLAN_THANHVIEN, clan.members);
			obj.transform.Find("LblInfo").GetComponent<UILabel>().text = stringBuilder.ToString();
		}
		else
		{
			obj.transform.Find("ClanAvatar").gameObject.SetActive(false);
			obj.transform.Find("BtnDetail").gameObject.SetActive(false);
			obj.transform.Find("LblInfo").GetComponent<UILabel>().text = GameText.ClanWar_CastleNone;
		}
	}

	private void TimerEnd()
	{
	}

	/// <summary>
	/// Reverses LoadViewSingleCastle, restoring the tab navigation, the title and the castle list,
	/// and also closes the lane popup.
	/// </summary>
	private void CloseViewClanWarDetail()
	{
		controller.panelClanDetails.GroupTabNavigate.SetActive(true);
		controller.labelTitle.text = GameText.MENUPU_GUILD_WAR;
		GroupCastle.SetActive(true);
		GroupWar.SetActive(false);
		BtnBack.gameObject.SetActive(false);
		PopupSelectLane.SetActive(false);
	}

	/// <summary>
	/// Builds a fresh ItemScript from the currency definition just to show it in the using-item
	/// popup, capped at bidding_point. The quantity the player picks goes to RequestBid.
	/// </summary>
	private void OnClickBtnBid()
	{
		kclItemScript = GameManager.playerUser.GetItemByParentId(kclItemData.id);
		ItemScript kcl = new ItemScript(kclItemData);
		PopupUsingItemController.UsingItemPopupInfo usingItemPopupInfo = new PopupUsingItemController.UsingItemPopupInfo();
		usingItemPopupInfo.itemScript = kcl;
		usingItemPopupInfo.title = GameText.ClanWar_Title_Bid;
		usingItemPopupInfo.description = string.Format(GameText.ClanWar_Bid_Des1, kcl.GetItemName);
		usingItemPopupInfo.maxQuantity = currentCastleBiddingInfo.bidding_point;
		usingItemPopupInfo.onSubmitItem = RequestBid;
		PopupMenuController.staticScript.PopupUsingItem.ShowPopup(usingItemPopupInfo);
	}

	/// <summary>
	/// quantity is captured in the closure so the success handler can add it to the local total.
	/// </summary>
	private void RequestBid(int quantity)
	{
		JSONObject jSONObject = new JSONObject();
		jSONObject.AddField("castle_id", selectedCastle.castle_id);
		jSONObject.AddField("quantity", quantity);
		controller.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlClanWarCastleBid, jSONObject.ToString(), delegate(string result)
		{
			RequestBidSuccess(result, quantity);
		}));
	}

	/// <summary>
	/// Patches the current info instead of replacing it. bidding is summed on the client (100 plus
	/// a 30 bid gives 130), and points, tops and rank come from the reply. The timing fields are
	/// kept, so warState and the view layout stay the same.
	/// </summary>
	private void RequestBidSuccess(string result, int quantity)
	{
		CastleBiddingInfo castleBiddingInfo = MzConverter.JsonToObject<CastleBiddingInfo>(result);
		currentCastleBiddingInfo.bidding += quantity;
		currentCastleBiddingInfo.bidding_point = castleBiddingInfo.bidding_point;
		currentCastleBiddingInfo.tops = castleBiddingInfo.tops;
		currentCastleBiddingInfo.rank = castleBiddingInfo.rank;
		LoadViewSingleCastle();
	}

	/// <summary>
	/// The cancel request is sent only if the player confirms the message.
	/// </summary>
	private void OnClickBtnCancelBid()
	{
		SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.ClanWar_ConfirmCancelBid, RequestCancelBid);
	}

	private void RequestCancelBid()
	{
		JSONObject jSONObject = new JSONObject();
		jSONObject.AddField("castle_id", selectedCastle.castle_id);
		controller.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlClanWarCastleCancelBid, jSONObject.ToString(), RequestCancelBidSuccess));
	}

	/// <summary>
	/// Returns to the castle list instead of refreshing the open castle, so the list's bidding
	/// flags reload too.
	/// </summary>
	private void RequestCancelBidSuccess(string result)
	{
		LoadViewSevenCastle();
	}

	/// <summary>
	/// Needs both clans. If either is missing it shows NotEnoughClan and returns before
	/// SetTimeRemain, leaving the countdown blank. A player in the attacking clan gets the
	/// congthanh sprites and one in the owning clan gets the thuthanh sprites. Anyone else has the
	/// button hidden and so cannot join.
	/// </summary>
	private void LoadViewFighting()
	{
		EventDelegate.Set(BtnWarFight.GetComponent<UIButton>().onClick, OnClickJoinWar);
		GroupLeft.SetActive(true);
		GroupRight.SetActive(true);
		LoadGroupInfoCastle(GroupLeft, currentCastleBiddingInfo.clan_atk);
		LoadGroupInfoCastle(GroupRight, currentCastleBiddingInfo.owner_castle);
		bool flag = currentCastleBiddingInfo.clan_atk != null && currentCastleBiddingInfo.owner_castle != null;
		if (!flag)
		{
			LblMessage.text = GameText.ClanWar_Message_NotEnoughClan;
			BtnWarFight.SetActive(false);
			return;
		}
		LblMessage.text = string.Empty;
		SetTimeRemain(currentCastleBiddingInfo.time_end_war);
		if (GameManager.playerUser.player.clan.Equals(currentCastleBiddingInfo.clan_atk.clan_id))
		{
			BtnWarFight.GetComponent<UIButton>().normalSprite = "congthanhchien_bt_congthanh_none";
			BtnWarFight.GetComponent<UIButton>().hoverSprite = "congthanhchien_bt_congthanh_active";
			BtnWarFight.GetComponent<UIButton>().pressedSprite = "congthanhchien_bt_congthanh_active";
			BtnWarFight.GetComponent<UIButton>().disabledSprite = "congthanhchien_bt_congthanh_disable";
		}
		else if (GameManager.playerUser.player.clan.Equals(currentCastleBiddingInfo.owner_castle.clan_id))
		{
			BtnWarFight.GetComponent<UIButton>().normalSprite = "congthanhchien_bt_thuthanh_none";
			BtnWarFight.GetComponent<UIButton>().hoverSprite = "congthanhchien_bt_thuthanh_active";
			BtnWarFight.GetComponent<UIButton>().pressedSprite = "congthanhchien_bt_thuthanh_active";
			BtnWarFight.GetComponent<UIButton>().disabledSprite = "congthanhchien_bt_thuthanh_disable";
		}
		else
		{
			BtnWarFight.SetActive(false);
		}
	}

	/// <summary>
	/// If the target is still ahead of server time, it shows the remainder at once and registers a
	/// "clanWar" timer that redraws it each second. With target 1000 and now 940, 60 seconds go to
	/// the converter. A past or equal target shows "00:00:00" and registers no timer.
	/// </summary>
	private void SetTimeRemain(long _timeTarget)
	{
		if (_timeTarget > TimeServerController.StaticScript.TimestampNow)
		{
			string text = MzConverter.UnixTimeStampToStringRemain(_timeTarget - TimeServerController.StaticScript.TimestampNow);
			LblTimeRemain.text = text;
			TimeServerController.TimerInfo timer = new TimeServerController.TimerInfo();
			timer.timerId = "clanWar";
			timer.timeEnd = _timeTarget;
			timer.CallbackEverySecond = delegate(long now)
			{
				// Each tick uses the now value passed in, not a fresh read of the server clock.
				string text2 = MzConverter.UnixTimeStampToStringRemain(timer.timeEnd - now);
				LblTimeRemain.text = text2;
			};
			timer.CallbackWhenTimerEnds = TimerEnd;
			TimeServerController.StaticScript.AddTimer(timer);
		}
		else
		{
			LblTimeRemain.text = "00:00:00";
		}
	}

	private void OnClickJoinWar()
	{
		ShowPopupSelectLane();
	}

	private void ShowPopupSelectLane()
	{
		PopupSelectLane.SetActive(true);
	}

	/// <summary>
	/// lane is 0, 1 or 2, coming from the buttons bound in InitPopup.
	/// </summary>
	private void JoinBattleLane(int lane)
	{
		selectedLane = lane;
		JSONObject jSONObject = new JSONObject();
		jSONObject.AddField("castle_id", selectedCastle.castle_id);
		jSONObject.AddField("lane", lane);
		controller.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlClanWarJoinLane, jSONObject.ToString(), JoinBattleLaneSuccess));
	}

	/// <summary>
	/// Opens the fight popup with both clans and the remembered lane, then closes the home menu.
	/// </summary>
	private void JoinBattleLaneSuccess(string result)
	{
		ClanWarJoinData info = MzConverter.JsonToObject<ClanWarJoinData>(result);
		PopupMenuController.staticScript.PopupClanWarFighting.ShowPopup(info, currentCastleBiddingInfo.clan_atk, currentCastleBiddingInfo.owner_castle, selectedLane);
		HomeMenuController.staticScript.OnClickCloseMenu();
	}

	/// <summary>
	/// Reads the clans from match_result, not from owner_castle or clan_atk, so match_result must
	/// be present. flag is true only when the attacker's id equals clan_win. With an empty
	/// clan_win, flag stays false and the owner is drawn as winner. The result button needs a
	/// non-empty clan_win and an owner. The countdown runs to time_end_week.
	/// </summary>
	private void LoadViewEnd()
	{
		LblMessage.text = string.Empty;
		SetTimeRemain(currentCastleBiddingInfo.time_end_week);
		GroupRight.SetActive(true);
		GroupLeft.SetActive(true);
		ImgVersus.SetActive(true);
		LoadGroupInfoCastle(GroupRight, currentCastleBiddingInfo.match_result.clan_owner);
		LoadGroupInfoCastle(GroupLeft, currentCastleBiddingInfo.match_result.clan_atk);
		bool flag = false;
		if (!string.IsNullOrEmpty(currentCastleBiddingInfo.match_result.clan_win) && currentCastleBiddingInfo.match_result.clan_atk != null)
		{
			flag = currentCastleBiddingInfo.match_result.clan_atk.clan_id.Equals(currentCastleBiddingInfo.match_result.clan_win);
		}
		bool flag2 = !string.IsNullOrEmpty(currentCastleBiddingInfo.match_result.clan_win) && currentCastleBiddingInfo.match_result.clan_win != null && currentCastleBiddingInfo.match_result.clan_owner != null;
		BtnResult.gameObject.SetActive(flag2);
		AtlasManager.LoadSprite(GroupRight.transform.Find("Result").gameObject, (!flag) ? "pvp_win" : "pvp_lose", true);
		AtlasManager.LoadSprite(GroupLeft.transform.Find("Result").gameObject, (!flag) ? "pvp_lose" : "pvp_win", true);
	}

	/// <summary>
	/// Hands the whole match_result to the result popup.
	/// </summary>
	private void OnClickBtnMatchResult()
	{
		PopupMenuController.staticScript.PopupClanWarResult.ShowPopup(currentCastleBiddingInfo.match_result);
	}
}
/// <summary>
/// castle_id, name, clan_name and is_bidding come from the overview reply. code, price_active and
/// price_upgrade are overwritten from the local config when a matching entry exists.
/// </summary>
public class CastleInfo
{
	public string castle_id { get; set; }

	public string name { get; set; }

	public string clan_name { get; set; }

	public string code { get; set; }

	public int price_active { get; set; }

	public List<int> price_upgrade { get; set; }

	public bool is_bidding { get; set; }
}
/// <summary>
/// Reply for one castle. Its timestamps are compared with time_current, which is also pushed into
/// TimeServerController.
/// </summary>
public class CastleBiddingInfo
{
	public enum WarState
	{
		Bidding,
		WaitingForBattle,
		Fighting,
		End
	}

	public bool can_bid { get; set; }

	public int bidding_point { get; set; }

	public int bidding { get; set; }

	public int rank { get; set; }

	public List<ClanBiddingInfo> tops { get; set; }

	public long time_current { get; set; }

	public long time_end_bidding { get; set; }

	public long time_start_war { get; set; }

	public long time_end_war { get; set; }

	public long time_end_week { get; set; }

	public ClanBiddingInfo owner_castle { get; set; }

	public ClanBiddingInfo clan_atk { get; set; }

	public ClanWarResult match_result { get; set; }

	/// <summary>
	/// Returns the first deadline that time_current has not yet reached, in order. Example: current
	/// 500, bidding ends at 400, war starts at 600, so the state is WaitingForBattle. Once
	/// time_end_week has passed, the state is still End.
	/// </summary>
	public WarState warState
	{
		get
		{
			if (time_current < time_end_bidding)
			{
				return WarState.Bidding;
			}
			if (time_current < time_start_war)
			{
				return WarState.WaitingForBattle;
			}
			if (time_current < time_end_war)
			{
				return WarState.Fighting;
			}
			if (time_current < time_end_week)
			{
				return WarState.End;
			}
			return WarState.End;
		}
	}
}
/// <summary>
/// clan_win is compared with clan_atk.clan_id to choose the win and lose images in LoadViewEnd.
/// </summary>
public class ClanWarResult
{
	public ClanBiddingInfo clan_owner { get; set; }

	public ClanBiddingInfo clan_atk { get; set; }

	public List<int> clan_owner_score { get; set; }

	public List<int> clan_atk_score { get; set; }

	public string clan_win { get; set; }
}
/// <summary>
/// point is the clan's bid amount, shown beside each name in the WaitingForBattle list and used as
/// the winning bid.
/// </summary>
public class ClanBiddingInfo : ClanCommonInfo
{
	public int point { get; set; }
}
