/*
 * Shows clan messages in an infinite scroll, lets the clan master write a new message, and lets
 * the master or elders act on join requests. ShowMe closes the compose box and resizes the scroll
 * view whenever the write button's visibility changes. It then reuses listClanMessage or fetches
 * it, so a sent message is reloaded by clearing that list and calling ShowMe again. Clicking a
 * join-request message stores it in tempFocusMsg for the view and accept actions. Accepting a join
 * clears the members tab cache and removes the matching request locally.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PopupClan_Tab_ClanMessages : PopupClan_BaseTab
{
	public Transform scrollView;
	public PopupClanMessageItem sampleItemPrefab;

	public UIButton btnWriteMsg;

	public Transform ctnMessage;
	public UILabel lblMsgTitle;
	public UIButton btnCloseMsg;
	public UIInput infMsgContent;
	public UIInput infMsgTitle;
	public UIButton btnSendMsg;
	
	[HideInInspector]
	public List<ClanMessageScript> listClanMessage;

	ClanMessageScript tempFocusMsg;//Use for popup option from clan masters

	public void ShowMe(PopupClanController controller)
	{
		this.controller = controller;
		onBtnCloseMsgClick();
		bool isMaster = controller.selectedClan.master_id.Equals(GameManager.playerUser.player.id);
		// The layout changes only when the write button's visibility flips. Without the button,
		// the list moves from y 2.5 down to -25 and its panel grows from 395 to 455 high.
		if(btnWriteMsg.gameObject.activeSelf != isMaster)
		{
			btnWriteMsg.gameObject.SetActive(isMaster);
			scrollView.localPosition = Vector3.up * (isMaster ? 2.5f : -25);
			scrollView.GetComponent<UIPanel>().SetRect(0, 0, 775, isMaster ? 395 : 455);
			// Resetting clipOffset moves the scroll back to its start after the resize.
			scrollView.GetComponent<UIPanel>().clipOffset = Vector2.zero;
		}

		if(listClanMessage != null)
		{
			base.Show();
			scrollView.GetComponent<InfiniteScroll>().LoadInfiniteScroll(listClanMessage, onScrollUpdateObj);
		}else
			controller.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanMessage, onRequestSuccess));
	}

	public override void OnRunFirstTime ()
	{
		SetChildText(btnWriteMsg.transform, GameText.MENUPU_GUILD_SEND_MESSAGE);
		SetChildText(btnSendMsg.transform, GameText.MENUPU_SEND);

		EventDelegate.Set(btnWriteMsg.onClick, onBtnWriteMsgClick);
		EventDelegate.Set(btnSendMsg.onClick, onBtnSendMsgClick);
		EventDelegate.Set(btnCloseMsg.onClick, onBtnCloseMsgClick);

		lblMsgTitle.text = GameText.MENUPU_GUILD_SEND_MESSAGE;
		infMsgContent.defaultText = GameText.MENUPU_GUILD_BODY_MESSAGE;
		infMsgTitle.defaultText = GameText.MENUPU_GUILD_HEADER;
	}

	#region write new message

	void onBtnWriteMsgClick()
	{
		// While the compose box is open, the list is faded to alpha 0 rather than deactivated;
		// closing the box restores alpha 1.
		scrollView.GetComponent<UIPanel>().alpha = 0;
		ctnMessage.gameObject.SetActive(true);
		infMsgTitle.value = string.Empty;
		infMsgContent.value = string.Empty;
	}

	void onBtnCloseMsgClick()
	{
		ctnMessage.gameObject.SetActive(false);
		scrollView.GetComponent<UIPanel>().alpha = 1;
	}

	void onBtnSendMsgClick()
	{
		// Title and body must both be non-empty. Each missing field shows its own message, and
		// nothing is sent.
		if(string.IsNullOrEmpty(infMsgTitle.value))
		{
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_GUILD_HEADER_REQUIRE);
			return;
		}
		if(string.IsNullOrEmpty(infMsgContent.value))
		{
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_GUILD_BODY_REQUIRE);
			return;
		}
		// send message text.
		JSONObject json = new JSONObject();
		json.AddField("title", infMsgTitle.value);
		json.AddField("content", infMsgContent.value);
		controller.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlClanWriteMessage, json.Print(false), onSendRequestSuccess));
	}

	void onSendRequestSuccess(string result)
	{
		// Dropping the cache makes ShowMe fetch the list again, so the new message appears.
		listClanMessage = null;
		ShowMe(controller);
	}
	
	#endregion

	void onRequestSuccess(string result)
	{
		JSONObject json = new JSONObject(result);
		// The reply is an object whose messages field holds the array, and only that field is
		// converted.
		listClanMessage = MzConverter.JsonToObject<List<ClanMessageScript>>(json.GetField("messages").ToString());
		
		base.Show();
		scrollView.GetComponent<InfiniteScroll>().LoadInfiniteScroll(listClanMessage, onScrollUpdateObj);
	}

	void onScrollUpdateObj(GameObject obj)
	{
		EventDelegate.Set(obj.GetComponent<UIButton>().onClick, delegate() {onMsgClick(obj);});
	}

	public void onMsgClick(GameObject obj)
	{
		tempFocusMsg = obj.GetComponent<PopupClanMessageItem>().message;
		// Only the master or an elder gets a menu, and only for join-request messages; any other
		// click just records tempFocusMsg.
		if(controller.selectedClan.master_id.Equals(GameManager.playerUser.player.id) ||
		   controller.selectedClan.elders.IndexOf(GameManager.playerUser.player.id) >= 0) //Master or Elder
		{
			if(tempFocusMsg.message_type.Equals(ClanMessageScript.ClanMessageType.JOIN_CLAN.ToString()))
			{
				List<string> guildNames = new List<string>();
				List<PopupQuickButtonController.OnClickButtonGroup> actions = new List<PopupQuickButtonController.OnClickButtonGroup>();
				guildNames.Add(GameText.MENUPU_GUILD_WATCH_INFO);
				actions.Add(onPopupMenuViewClick);

				guildNames.Add(GameText.MENUPU_GUILD_AGREE);
				actions.Add(onPopupMenuAcceptClick);
				PopupMenuController.staticScript.PopupQuick.ShowGroupButton(guildNames, actions);
				Vector3 tempMousePos = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("NGUI")).ScreenToWorldPoint(Input.mousePosition + Vector3.right * 10);
				PopupMenuController.staticScript.PopupQuick.SetPosition(tempMousePos);
			}
		}
	}
	void onPopupMenuViewClick()
	{
		HomeMenuController.staticScript.ViewOtherPlayerInfo(tempFocusMsg.sender_id, controller.ClosePopup);
	}

	void onPopupMenuAcceptClick()
	{
		JSONObject json = new JSONObject();
		json.AddField("clan_id", controller.selectedClan.clan_id);
		json.AddField("player_id", tempFocusMsg.sender_id);
		
		controller.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlClanJoin,
		                                                                   json.Print(false),
		                                                                   onRequestAcceptJoinSuccess));
	}

	void onRequestAcceptJoinSuccess(string result)
	{
		// Clearing the members cache makes the members tab refetch, so the new member appears
		// there next time.
		controller.panelClanDetails.tabClanMembers.membersData = null;
		// The loop stops at the first request matching type, clan and sender, so further requests
		// from the same sender stay in the list.
		for(int i = 0; i < listClanMessage.Count; i++)
		{
			if(listClanMessage[i].messageType == ClanMessageScript.ClanMessageType.JOIN_CLAN &&
			   listClanMessage[i].clan_id.Equals(controller.selectedClan.clan_id) &&
			   listClanMessage[i].sender_id.Equals(tempFocusMsg.sender_id))
			{
				listClanMessage.RemoveAt(i);
				break;
			}
		}
		scrollView.GetComponent<InfiniteScroll>().LoadInfiniteScroll(listClanMessage, onScrollUpdateObj);
	}
}
