/*
 * Lists a clan's members and offers per-member actions in a quick popup menu. ShowMe reuses cached
 * membersData or first fetches it from the server. The fetch handler stores the reply, calls
 * RefreshPosition with the selected clan, then shows the tab and loads the infinite scroll.
 * Clicking a row stores that member in focusMember, which every later confirm, request and success
 * handler reads; each success handler clears it after use. Success handlers patch membersData and
 * controller.selectedClan locally instead of refetching, then reload the scroll.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PopupClan_Tab_ClanMembers : PopupClan_BaseTab
{
	public Transform scrollView;
	public PopupClanMemberItem sampleItemPrefab;
	
	[HideInInspector]
	public ClanMembersData membersData;

	ClanMemberDetails focusMember;

	public void ShowMe(PopupClanController controller)
	{
		this.controller = controller;
		
		// Cached data is reused as is. The messages tab sets it to null after accepting a join,
		// which forces a refetch here.
		if(membersData != null)//Already have data
		{
			base.Show();
			RefreshListMember();
		}
		else//Request get data
		{
			JSONObject json = new JSONObject();
			json.AddField("clan_id", controller.selectedClan.clan_id);
			controller.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlClanMemberList,
			                                                                  json.ToString(),
			                                                                  onRequestSuccess));
		}
	}

	void onRequestSuccess(string result)
	{
		membersData = MzConverter.JsonToObject<ClanMembersData>(result);
		// Positions are refreshed against the selected clan before the list is first displayed.
		membersData.RefreshPosition(controller.selectedClan);

		base.Show();
		RefreshListMember();
	}

	void RefreshListMember()
	{
		scrollView.GetComponent<InfiniteScroll>().LoadInfiniteScroll(membersData.clan_members,
		                                                              OnUpdateObject);
	}

	void OnUpdateObject(GameObject obj)
	{
		// EventDelegate.Set replaces any earlier handler, so a reused row always passes its own
		// object and the click reads the member that row currently shows.
		EventDelegate.Set(obj.GetComponent<UIButton>().onClick, delegate() {OnClickMember(obj);});
	}


	public void OnClickMember(GameObject sender)
	{
		focusMember = sender.GetComponent<PopupClanMemberItem>().clanMember;

		// Clicking your own row opens no menu.
		if(focusMember.id.Equals(GameManager.playerUser.player.id))//Same player
		{
			return;
		}

		List<string> guildNames = new List<string>();
		List<PopupQuickButtonController.OnClickButtonGroup> actions = new List<PopupQuickButtonController.OnClickButtonGroup>();

		//Show popup menu
		//Check if player belongs clan&&bang chu/truong lao?
		string clanId = !string.IsNullOrEmpty(controller.playerClanId) ? controller.playerClanId : "???";
		bool isPlayerBelongToThisClan = (controller.selectedClan.clan_id.Equals(clanId));

		// Moderation entries appear only when the viewer's own info exists and they are viewing
		// their own clan. An elder can act only on plain members, while a master gets kick,
		// promote or demote (demote when the target is an elder), and hand-over of mastership.
		if(membersData.myInfo != null && isPlayerBelongToThisClan)
		{
			//Check rank&&member rank
			if(membersData.myInfo.position == ClanDetails.ClanPosition.Elder && focusMember.position == ClanDetails.ClanPosition.Member)
			{
				guildNames = new List<string>(new string[]{GameText.LBL_INFO, GameText.LBL_ADDFRIEND, 
					GameText.MENUPU_GUILD_KICKOUT //Đuổi khỏi bang
				});
				actions = new List<PopupQuickButtonController.OnClickButtonGroup>(new PopupQuickButtonController.OnClickButtonGroup[]{ViewPlayerInfo,
					AddFriend,
					KickMember
				});
			}
			else if(membersData.myInfo.position == ClanDetails.ClanPosition.Master)
			{
				guildNames = new List<string>(new string[]{GameText.LBL_INFO, GameText.LBL_ADDFRIEND, 
					GameText.MENUPU_GUILD_KICKOUT, //Đuổi khỏi bang
					(focusMember.position == ClanDetails.ClanPosition.Elder)?GameText.MENUPU_GUILD_DEMOTE:GameText.MENUPU_GUILD_PROMOTE,//Thăng chức hoặc giáng chức
					"Bang chủ"
				});
				actions = new List<PopupQuickButtonController.OnClickButtonGroup>(new PopupQuickButtonController.OnClickButtonGroup[]{ViewPlayerInfo,
					AddFriend,
					KickMember,
					PromoteMember,
					ChangeMaster
				});
			}
			else{
				guildNames = new List<string>(new string[]{GameText.LBL_INFO, GameText.LBL_ADDFRIEND});
				actions = new List<PopupQuickButtonController.OnClickButtonGroup>(new PopupQuickButtonController.OnClickButtonGroup[]{ViewPlayerInfo,
					AddFriend
				});
			}
		}else{
			guildNames = new List<string>(new string[]{GameText.LBL_INFO, GameText.LBL_ADDFRIEND});
			actions = new List<PopupQuickButtonController.OnClickButtonGroup>(new PopupQuickButtonController.OnClickButtonGroup[]{ViewPlayerInfo,
				AddFriend
			});
		}
		// Add-friend sits at index 1 in every menu built above, so removing index 1 from both
		// lists drops it and keeps names and actions paired.
		if(GameManager.playerUser.friendData.friends != null)
		{
			if(GameManager.playerUser.friendData.friends.FindIndex(delegate(FriendScript x) {return x.friend_id.Equals(focusMember.id);}) >= 0)
			{
				//Remove add friend button if already in my friend list
				guildNames.RemoveAt(1);
				actions.RemoveAt(1);
			}
		}

		PopupMenuController.staticScript.PopupQuick.ShowGroupButton(guildNames, actions);
		// The menu is placed at the pointer, shifted 10 pixels right in screen space, and
		// converted to world space through the NGUI layer camera.
		Vector3 tempMousePos = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("NGUI")).ScreenToWorldPoint(Input.mousePosition + Vector3.right * 10);
		PopupMenuController.staticScript.PopupQuick.SetPosition(tempMousePos);
	}

	void ViewPlayerInfo()
	{
		HomeMenuController.staticScript.ViewOtherPlayerInfo(focusMember.id, controller.ClosePopup);
	}

	void AddFriend()
	{
		HomeMenuController.staticScript.AddFriend(focusMember.id, focusMember.name);
	}

	void PromoteMember()
	{
		SystemManager.staticScript.ConfirmMessage.ShowMessage(
			string.Format(focusMember.position != ClanDetails.ClanPosition.Member ? GameText.ClanDemoteMember : GameText.ClanPromoteMember
			              , focusMember.name)
			, ConfirmPromote);
	}

	void ConfirmPromote()
	{
		JSONObject data = new JSONObject();
		data.AddField("player_id", focusMember.id);
		// The type string sent is the target position: a non-member is sent down to THANHVIEN, and
		// a member is sent up to TRUONGLAO.
		string positionType = focusMember.position != ClanDetails.ClanPosition.Member ? "THANHVIEN" : "TRUONGLAO";
		data.AddField("type", positionType);

		string dataString = data.ToString();

		controller.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlClanPromote,
		                                                                  dataString,
		                                                                  PromoteSucceed));
	}

	void PromoteSucceed(string result)
	{
		if(focusMember.position == ClanDetails.ClanPosition.Member)
		{
			// The clan's elders list is kept in step with the member's position, because the info
			// and messages tabs read elders to grant moderation rights.
			controller.selectedClan.elders.Add(focusMember.id);
			focusMember.position = ClanDetails.ClanPosition.Elder;
		}
		else
		{
			controller.selectedClan.elders.Remove(focusMember.id);
			focusMember.position = ClanDetails.ClanPosition.Member;
		}

		focusMember = null;

		RefreshListMember();
	}

	void KickMember()
	{
		SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.ClanConfirmKickMember
		                                                                    ,focusMember.name)
		                                                      ,ConfirmKickMember);
	}

	void ConfirmKickMember()
	{
		JSONObject json = new JSONObject();
		json.AddField("player_id", focusMember.id);
		string jsonString = json.ToString();
		controller.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlKickMember,
		                                                                   jsonString,
		                                                                   KickMemberSucceed));
	}

	void KickMemberSucceed(string result)
	{
		// The member count is recomputed from the list instead of decremented; 12 rows left after
		// removal gives members = 12.
		membersData.clan_members.Remove(focusMember);
		controller.selectedClan.members = membersData.clan_members.Count;
		focusMember = null;
		
		RefreshListMember();
	}

	void ChangeMaster()
	{
		SystemManager.staticScript.ConfirmMessage.ShowMessage("Bạn có muốn chuyển quyền bang chủ cho " + focusMember.name + " không?"
		                                                      , ConfirmBangChu);
	}

	void ConfirmBangChu()
	{
		JSONObject data = new JSONObject();
		data.AddField("player_id", focusMember.id);
		data.AddField("type", "BANGCHU");
		
		string dataString = data.ToString();
		
		controller.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlClanPromote,
		                                                                  dataString,
		                                                                  NhuongQuyenSucceed));
	}

	void NhuongQuyenSucceed(string result)
	{
		// master_id changes locally and positions are recomputed, and the player's own
		// clan_regency becomes THANHVIEN, the same value sent when demoting.
		controller.selectedClan.master_id = focusMember.id;
		membersData.RefreshPosition(controller.selectedClan);
		GameManager.playerUser.player.clan_regency = "THANHVIEN";
		focusMember = null;
		
		RefreshListMember();
	}
}
