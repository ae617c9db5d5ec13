/*
 * Shows one clan's details inside the clan popup and runs the join, leave, edit, ranking and back
 * actions from there. ShowMe reads controller.selectedClan and controller.playerClanId, picks the
 * visible buttons from the player's relation to that clan, then fills the labels, experience bar
 * and avatar sprites before calling base.Show. OnRunFirstTime wires the button handlers and
 * captions. The handlers post requests through RequestManager, then update controller state such
 * as playerClanId and clanData.clans_id and reopen or refresh the menu. Join and leave success
 * both change playerClanId, which decides the buttons on the next ShowMe.
 */
using UnityEngine;

[System.Serializable]
public class PopupClan_Tab_ClanInfo : PopupClan_BaseTab
{
	public UIButton buttonJoin;
	public UIButton buttonModifier;
	public UIButton buttonBack;
	public UIButton buttonLeave;
	public UIButton buttonRanking;
	public UIButton buttonClansView;
	public UILabel labelName;
	public UILabel labelSlogan;
	public UIProgressBar progressExp;
	public UILabel labelExp;
	public UILabel labelClanType;
	public UILabel textLevel;
	public UILabel labelLevel;
	public UILabel textMaster;
	public UILabel labelMaster;
	public UILabel textMembers;
	public UILabel labelMembers;
	public UILabel textJointype;
	public UILabel labelJointype;
	public UILabel textFund;
	public UILabel labelFund;
	public UILabel labelAvtLvl;
	public UISprite[] avatarClasses;//Class 0-Icon , 1-Background , 2-Border

	public void ShowMe(PopupClanController controller)
	{
		// Returns early while the tab is already visible, so a second call neither rebinds the
		// controller nor redraws the labels; a changed selectedClan is only picked up once the tab
		// has been hidden.
		if(rootContainer.gameObject.activeInHierarchy) return;
		
		this.controller = controller;
		ClanDetails selectedClan = controller.selectedClan;

		// All six buttons start hidden, and the branches below switch on only those that fit the
		// player's relation to the selected clan.
		buttonJoin.gameObject.SetActive(false);
		buttonModifier.gameObject.SetActive(false);
		buttonLeave.gameObject.SetActive(false);
		buttonBack.gameObject.SetActive(false);
		buttonClansView.gameObject.SetActive(false);
		buttonRanking.gameObject.SetActive(false);

		if(!string.IsNullOrEmpty(controller.playerClanId)) //Player already joined guild
		{
			if(controller.playerClanId.Equals(controller.selectedClan.clan_id)) //belongs to this clan
			{
				// Master and elder status come from the selected clan's own master_id and elders
				// list, compared with the logged-in player's id.
				bool isMaster = selectedClan.master_id.Equals(GameManager.playerUser.player.id);
				bool isElder = (selectedClan.elders.IndexOf(GameManager.playerUser.player.id) >= 0);

				buttonClansView.gameObject.SetActive(true);
				buttonRanking.gameObject.SetActive(true);

				// A member sees exactly one of Modify or Leave, never both; ClansView and Ranking
				// are shown either way.
				if(isMaster || isElder)//Owner or Elder can modify
				{
					buttonModifier.gameObject.SetActive(true);
				}
				else
				{
					buttonLeave.gameObject.SetActive(true);
				}
			}
			else//Another guild
			{
				// A player in a different clan can only go back; Join stays hidden.
				buttonBack.gameObject.SetActive(true);
			}
		}
		else //Player didn't join any guild
		{
			// clans_id holds ids of clans the player has already asked to join (see
			// onSendJoinSuccess). Join is shown only when the selected clan is not in it, and is
			// always shown when the list is null.
			if(controller.clanData.clans_id != null)
			{
				buttonJoin.gameObject.SetActive( (controller.clanData.clans_id.FindIndex(delegate(string x) {return x.Equals(controller.selectedClan.clan_id);}) < 0) );
			}
			else
			{
				buttonJoin.gameObject.SetActive(true);
			}

			buttonBack.gameObject.SetActive(true);
		}

		labelClanType.text = (selectedClan.clan_type == ClanType.CHINHPHAI.ToString()) ? GameText.MENUPU_GUILD_LIGHTSIDE : GameText.MENUPU_GUILD_DARKSIDE;
		labelName.text = "[ff00ff]" + selectedClan.name + "[-]";
		labelSlogan.text = "\"" + selectedClan.slogan + "\"";
		// The avatar badge and the level field show the same level.
		labelAvtLvl.text = labelLevel.text = selectedClan.level.ToString();
		labelMaster.text = selectedClan.master;
		labelMembers.text = selectedClan.members.ToString() + "/50";
		labelJointype.text = selectedClan.approval ? GameText.MENUPU_GUILD_JOIN_WAIT : GameText.MENUPU_GUILD_JOIN_FREE;
		labelFund.text = selectedClan.dedicate.ToString();
		// The experience target is looked up in exps_clan with the level clamped to the table's
		// index range, so a level past the last entry reuses the last target; with 5 entries and
		// level 7, index 4 is used.
		int nextExp = GameManager.gameData.exps_clan[Mathf.Clamp(selectedClan.level, 0, GameManager.gameData.exps_clan.Count-1)];
		// The fill fraction is experience divided by the target: 300 exp against a target of 1200
		// gives 0.25.
		progressExp.value = (float)1 / nextExp * selectedClan.experience;
		labelExp.text = selectedClan.experience.ToString() + "/" + nextExp; 

		// avatar holds three indexes into the icon, background and border tables, in the same
		// order as the avatarClasses sprites.
		AtlasManager.LoadSprite(avatarClasses[0].gameObject, PopupClanAvatarData.avatarIcon[selectedClan.avatar[0]]);
		AtlasManager.LoadSprite(avatarClasses[1].gameObject, PopupClanAvatarData.avatarBackground[selectedClan.avatar[1]]);
		AtlasManager.LoadSprite(avatarClasses[2].gameObject, PopupClanAvatarData.avatarBorder[selectedClan.avatar[2]]);

		string clanId = !string.IsNullOrEmpty(controller.playerClanId) ? controller.playerClanId : "???";
		bool isPlayerBelongToThisClan = (controller.selectedClan.clan_id.Equals(clanId));
		// The title shows the generic guild caption when the player's clan id equals the selected
		// clan's id, and the clan name otherwise; with no player clan id, clanId is a fixed string
		// rather than null.
		controller.labelTitle.text = isPlayerBelongToThisClan ? GameText.MENUPU_GUILD : controller.selectedClan.name;

		// The text color depends on clan_type and is also applied to the clan name label on the
		// modifier tab, so both tabs match.
		Color colorSideComplement = (selectedClan.clan_type == ClanType.CHINHPHAI.ToString()) ? new Color(1,1,0) : new Color(1,0,1);
		controller.panelCreateClan.tabModifier.labelClanName.color =
		            labelName.color =
			        labelLevel.color =
			        labelMaster.color =
			        labelMembers.color =
			        labelJointype.color =
			        labelFund.color
			         = colorSideComplement;

		base.Show();
	}

	public override void OnRunFirstTime ()
	{
		// buttonModifier goes straight to the controller's create-clan tab; the other buttons go
		// to handlers in this class.
		EventDelegate.Set(buttonModifier.onClick, controller.TabToCreateClan);
		EventDelegate.Set(buttonJoin.onClick, onButtonJoinClick);
		EventDelegate.Set(buttonBack.onClick, onBackBtnClick);
		EventDelegate.Set(buttonLeave.onClick, onBtnLeaveClick);
		EventDelegate.Set(buttonRanking.onClick, onBtnRankingClick);
		EventDelegate.Set(buttonClansView.onClick, onBtnClansViewClick);

		textLevel.text = GameText.MENUPU_GUILD_LEVEL + ":";
		textMaster.text = GameText.CLAN_BANGCHU + ":";
		textMembers.text = GameText.CLAN_THANHVIEN + ":";
		textJointype.text = GameText.MENUPU_GUILD_JOINTYPE + ":";
		textFund.text = GameText.MENUPU_GUILD_FUND + ":";

		SetChildText(buttonJoin.transform, GameText.MENUPU_GUILD_LIKETO_JOIN);
		SetChildText(buttonModifier.transform, GameText.MENUPU_GUILD_EDIT);
		SetChildText(buttonBack.transform, GameText.MENUPU_GUILD_TURNBACK);
		SetChildText(buttonLeave.transform, GameText.MENUPU_GUILD_OUTGUILD);
		SetChildText(buttonRanking.transform, GameText.Pvp_Rank);
		SetChildText(buttonClansView.transform, GameText.MENUPU_GUILD_LIST_BTN);
	}

	void onBtnClansViewClick()
	{
		// The clans-view button behaves exactly like Back and returns to the clan list.
		onBackBtnClick();
	}

	void onBtnRankingClick()
	{
		controller.popupClanRanking.ShowTopDonate(controller);
	}

	public void onBtnLeaveClick()
	{
		// Leaving happens only through the confirm dialog's yes callback.
		SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.MENUPU_GUILD_DECIDE_TOOUT, onLeaveConfirmYes);
	}
	void onLeaveConfirmYes()
	{
		JSONObject json = new JSONObject();
		
		// The request names the player's own clan id rather than selectedClan; Leave is shown only
		// while the two are the same.
		json.AddField("clan_id", controller.playerClanId);
		controller.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlClanLeaveClan,
		                                                                  json.Print(false),
		                                                                  onRequestLeaveSuccess));
	}
	void onRequestLeaveSuccess(string result)
	{
		SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_GUILD_NOTIF_OUT + " " + controller.selectedClan.name);
		// Clearing playerClanId makes the next ShowMe treat the player as having no clan, which
		// shows Join and Back.
		controller.playerClanId = null;
		controller.ResizeWndWidth(false);

		controller.ReopenMenu();
	}

	void onBackBtnClick()
	{
		// Hides the details panel, restores the narrow width and the list title, then fetches a
		// fresh clan list.
		controller.panelClanDetails.Hide();
		controller.ResizeWndWidth(false);
		controller.labelTitle.text = GameText.MENUPU_GUILD_LIST;
		controller.sendRequestGetListClans();
	}

	void onButtonJoinClick()
	{
		ClanJoinInfo joinInfo = new ClanJoinInfo();
		joinInfo.clan_id = controller.selectedClan.clan_id;
		joinInfo.player_id = GameManager.playerUser.player.id;
 		// The join body comes from serializing the nested ClanJoinInfo, so its field names become
 		// the JSON keys.
 		string jsonString = MzConverter.ToJson<ClanJoinInfo>(joinInfo);

		controller.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlClanJoin,
		                                                                  jsonString,
		                                                                  onSendJoinSuccess));
	}
	void onSendJoinSuccess(string result)
	{
		// Without approval the join takes effect at once: membership, the player's clan name and
		// the member count are updated locally, and the chat connection is restarted before the
		// menu reopens.
		if(!controller.selectedClan.approval)
		{
			controller.playerClanId = controller.selectedClan.clan_id;
			GameManager.playerUser.player.clan_name = controller.selectedClan.name;
			controller.selectedClan.members+=1;
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_GUILD_BECOME_AMEMBER + " " + controller.selectedClan.name);
			
			HudController.staticScript.GetComponent<ChatManager>().RestartConnection();

			controller.ReopenMenu();
		}
		else
		{
			buttonJoin.gameObject.SetActive(false);
			// Recording the pending id keeps Join hidden when this clan is shown again. The
			// list is created here when it does not exist yet.
			if(controller.clanData.clans_id == null) controller.clanData.clans_id = new System.Collections.Generic.List<string>();
			controller.clanData.clans_id.Add(controller.selectedClan.clan_id);
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_GUILD_HAS_SEND + " " + controller.selectedClan.name + " " + GameText.MENUPU_GUILD_HAS_SENDTO + ".");
		}
	}
	
	/// <summary>
	/// Request body for a join; only the two ids are sent.
	/// </summary>
	class ClanJoinInfo
	{
		public string clan_id;
		public string player_id;
	}
}
