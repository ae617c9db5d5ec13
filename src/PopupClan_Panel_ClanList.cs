/*
 * Clan browser with two boxes, the full clan list and search results, switched by a pair of
 * toggles. ShowMe resets to the list box, shows the create button or the home button depending on
 * whether the player has a clan, and loads the list scroll from relativelyList. A search posts the
 * typed name to the server and loads the reply into the filtered scroll. Each row's view button
 * sets the controller's selected clan and moves to the details panel.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PopupClan_Panel_ClanList : PopupClan_BaseTab
{
	public Transform scrollViewAll;
	public Transform scrollViewFilted;
	public UIButton buttonCreate;
	public PopupClanGuildItem sampleItemPrefab;

	public UIButton buttonSearch;
	public UIInput inputSearch;

	public UIButton buttonRank;
	public UIButton buttonHome;
	public UIToggle[] toggleButtons = new UIToggle[2];
	/// <summary>
	/// toggleButtons and boxContainers are paired by index: 0 is the full list and 1 is search.
	/// </summary>
	public Transform[] boxContainers = new Transform[2];

	public void ShowMe ( PopupClanController controller )
	{
		this.controller = controller;

controller.labelTitle.text = GameText.MENUPU_GUILD_LIST;

		inputSearch.value = string.Empty;

		toggleButtons[1].Set (false);
		toggleButtons[0].Set (true);

		boxContainers[1].gameObject.SetActive(false);
		boxContainers[0].gameObject.SetActive(true);

		// Only players without a clan see Create, and only players with a clan see Home.
		buttonCreate.gameObject.SetActive ( string.IsNullOrEmpty(controller.playerClanId) );
		buttonHome.gameObject.SetActive ( !string.IsNullOrEmpty(controller.playerClanId) );

		base.Show ();

		scrollViewAll.GetComponent<InfiniteScroll>().LoadInfiniteScroll<ClanDetails> ( relativelyList , OnUpdateObject );
	}

	/// <summary>
	/// Builds a new list so controller.availableClansList is left untouched. It then removes the
	/// first entry whose id equals the player's clan id; for example [A, B, C] with player clan B
	/// gives [A, C].
	/// </summary>
	private List<ClanDetails> relativelyList {
		get{
			List<ClanDetails> temp = new List<ClanDetails>();
			temp.AddRange ( controller.availableClansList );

			if ( !string.IsNullOrEmpty(controller.playerClanId ) )
			{
				int index = temp.FindIndex (delegate (ClanDetails x) {
					return x.clan_id.Equals ( controller.playerClanId );
				});
				if ( index >= 0 )
					temp.RemoveAt (index);
					
			}
			return temp;
		}
	}

	public override void OnRunFirstTime ()
	{
		// Only the first two toggles are wired, matching the two boxes.
		for ( int i = 0; i < 2; i++)
		{
			EventDelegate.Set ( toggleButtons[i].onChange , onToggleChange );
		}

		EventDelegate.Set ( buttonCreate.onClick , onBtnCreateClick );

		EventDelegate.Set ( buttonSearch.onClick , onClickBtnSearch );
		// Pressing submit in the input field runs the same search as the button.
		EventDelegate.Set ( inputSearch.onSubmit , onClickBtnSearch );

		EventDelegate.Set (buttonRank.onClick , onBtnRankingClick );
		EventDelegate.Set (buttonHome.onClick , onBtnHomeClick );

SetChildText(toggleButtons[0].transform , GameText.MENUPU_GUILD_LIST_BTN);
SetChildText(toggleButtons[1].transform , GameText.MENUPU_GUILD_FIND_BTN);
SetChildText(buttonCreate.transform , GameText.MENUPU_GUILD_CREATE);
SetChildText(buttonSearch.transform , GameText.MENUPU_GUILD_FIND2_BTN);

SetChildText(buttonRank.transform , GameText.Pvp_Rank);
SetChildText(buttonHome.transform , GameText.MENUPU_GUILD_HOME);

inputSearch.defaultText = GameText.MENUPU_GUILD_FINDGUILD;
	}

 	void onBtnRankingClick ()
	{
		controller.popupClanRanking.Show();
	}

	void onBtnHomeClick ()
	{
		// ClanDetails later compares this clan's id with playerClanId to decide how many tabs to
		// show.
		controller.selectedClan = controller.playerClan;
		controller.TabToClanDetails();
	}

	void onSearchSuccess ( string result )
	{
		// Search results are shown as returned; unlike relativelyList, the player's own clan is
		// not removed.
		ClanData data = MzConverter.JsonToObject<ClanData> ( result );

		scrollViewFilted.GetComponent<InfiniteScroll>().LoadInfiniteScroll<ClanDetails> ( data.clans , OnUpdateObject );
	}

	void onClickBtnSearch ()
	{
		JSONObject jsonData = new JSONObject ();
		// The request body is a JSON object with a single clan_name field, printed in compact form
		// by Print(false).
		jsonData.AddField ("clan_name" , inputSearch.value );

		controller.StartCoroutine ( RequestManager.staticScript.RequestPost ( GameAPI.UrlClanFinding , jsonData.Print ( false ) , onSearchSuccess ));
	}

	void onBtnCreateClick () 
	{
		// A level equal to the threshold is allowed; a lower level shows the message with the
		// required level appended.
		if ( GameManager.playerUser.mainChar.level < GameSetting.GAMERULE_CLANFOUNDINGLEVEL ){
			SystemManager.staticScript.DialogMessage.ShowMessage (GameText.MENUPU_GUILD_MIN_LV_REQUIRE + " " + GameSetting.GAMERULE_CLANFOUNDINGLEVEL );
		}
		else{
			controller.TabToCreateClan ();
		}
	}

	void onToggleChange () 
	{
		for ( int i = 0; i < 2; i++)
		{
			boxContainers[i].gameObject.SetActive ( toggleButtons[i].value );

			// The toggle that is on gets the red sprites and the one that is off gets the brown
			// sprites.
			toggleButtons[i].GetComponent<UIButton>().normalSprite = !toggleButtons[i].value ? "bt_brown_none" : "bt_red_none";
			toggleButtons[i].GetComponent<UIButton>().pressedSprite = !toggleButtons[i].value ? "bt_brown_active" : "bt_red_active";
		}

		// The full list is reloaded only when its scroll view is active in the hierarchy, meaning
		// box 0 is showing.
		if ( scrollViewAll.gameObject.activeInHierarchy ) {
			scrollViewAll.GetComponent<InfiniteScroll>().LoadInfiniteScroll<ClanDetails> ( relativelyList , OnUpdateObject );
		}
	}

	void OnUpdateObject ( GameObject obj )	
	{
		// EventDelegate.Set replaces the existing handlers, so a reused row does not pile up click
		// handlers. The lambda captures this row's object.
		EventDelegate.Set(obj.GetComponent<PopupClanGuildItem>().buttonView.onClick, () => {OnClickViewDetailClan(obj);});
	}

	public void OnClickViewDetailClan ( GameObject sender )
	{
		controller.selectedClan = sender.GetComponent<PopupClanGuildItem>().clanDetail;
		sender.GetComponent<PopupClanGuildItem>().avatarPanel = controller.panelChangeAvatar;
		controller.TabToClanDetails();
	}
	
}
