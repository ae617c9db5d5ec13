/*
 * Drives the tower menu: enabling it fetches the party view from the server into _lastViewResult,
 * builds the list of visible floors highest first, picks the Normal, Ready or Attack state and
 * selects the current room. The helper popups (friends, or paid extra helpers) post the chosen
 * player and record it locally as current_player_help. Starting a battle checks that the floor is
 * unlocked and that turns remain, offering to buy a turn when none remain. It then fetches the
 * helper's user data, switches to Attack and hands the floor to BattleToDoiController.
 * SelectTower, the reward view and battle start all use positions in listTowerDisplay, so
 * ReloadGroupTower must run before them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GodTowerMenuController : MzMenuController {
	/// <summary>
	/// Assigned in Awake so other controllers can reach the active instance.
	/// </summary>
	public static GodTowerMenuController StaticScript;
	public GameObject LblName;
	public GameObject LblTurnRemain;
	public Transform ListItemReward;
	public Transform PrefapItemReward;
	/// <summary>
	/// Deserialized from the party view response, and also from the refresh-helper response, of
	/// which only current_list_extra_help is used.
	/// </summary>
	public class ViewTowerResult
	{
		public string current_room_id {set;get;}
		public int count_room_completed {set;get;}
		public PartyFriendResult current_player_help {set;get;}
		public List<PartyFriendResult> friends {set;get;}
		public List<PartyFriendResult> current_list_extra_help {set;get;}
		public int turn_party {set;get;}
		public int turn_buy_party {set;get;}
	}

	public GameObject GroupNormal;
	public GameObject GroupReady;
	public GameObject GroupAttack;
	public Transform UserDetailObj;
	public Transform ScrollTower;

	/// <summary>
	/// Copied from count_room_completed on each view; ViewRewardTower compares floor indexes
	/// against it plus one.
	/// </summary>
	[HideInInspector]
	public int indexTowerSuccess = -1;
	public ViewTowerResult _lastViewResult = new ViewTowerResult();
	/// <summary>
	/// Position in listTowerDisplay, not a floor index; it stays -1 until SelectTower runs.
	/// </summary>
	int currentTowerSelect = -1;

	PartyFriendResult friendSelect = new PartyFriendResult();
	List<Transform> listPrefapItemReward = new List<Transform>();
	List<ItemScript> listItemRewardDisplay = new List<ItemScript>();
	List<PartyTowerData> listTowerDisplay = new List<PartyTowerData>();

	/// <summary>
	/// After the descending sort, element 0 is the highest floor shown; this throws if the list is
	/// empty.
	/// </summary>
	public int LastIndexTowerDisplay
	{
		get{return listTowerDisplay[0].index;}
	}
	private int MaxIndexTowerCanAttack
	{
		get{return _lastViewResult.count_room_completed;}
	}
	/// <summary>
	/// Zero or negative turn_party sends OnBtnStartBattleClick into the buy-turn confirmation
	/// instead.
	/// </summary>
	bool CanAttackTower
	{
		get{return _lastViewResult.turn_party > 0;}
	}

	public enum StatusMenu{
		Normal,
		Ready,
		Attack
	}
	private StatusMenu _stt;
	public StatusMenu Stt{
		get{ 
			return _stt;
		}
		// Exactly one of the three groups is active; the helper details are shown in both Ready
		// and Attack.
		set{ 
			_stt = value;
			GroupNormal.SetActive (_stt == StatusMenu.Normal);
			GroupReady.SetActive (_stt == StatusMenu.Ready);
			GroupAttack.SetActive (_stt == StatusMenu.Attack);
			UserDetailObj.gameObject.SetActive (_stt == StatusMenu.Ready || _stt == StatusMenu.Attack);
		}
	}

	void Awake()
	{
		StaticScript = this;
	}

	public override void InitMenu ()
	{
		base.InitMenu ();

		// Ascending order lets ReloadGroupTower take the first entries as the lowest floors.
		GameManager.gameData.party_config.Sort(ComparePartyTowerData);

		// The prefab itself is reward slot 0; any further slots are cloned on demand by
		// GetItemRewardByIndex.
		listPrefapItemReward = new List<Transform>{PrefapItemReward};
		EventDelegate.Set(PrefapItemReward.GetComponent<UIButton>().onClick, () => {ViewDetailItem(PrefapItemReward.gameObject);});
	}

	int ComparePartyTowerData(PartyTowerData p1, PartyTowerData p2)
	{
		return p1.index.CompareTo(p2.index);
	}
	int ComparePartyTowerDataDe(PartyTowerData p1, PartyTowerData p2)
	{
		// The negated comparison gives descending floor order.
		return -p1.index.CompareTo(p2.index);
	}

	void ReloadGroupTower()
	{
		List<PartyTowerData> listTowerShow = new List<PartyTowerData>();
		// Takes the first count_room_completed + 2 configs. For example, 3 completed with 10
		// configured gives five floors; a shorter config caps the count.
		for (int i = 0; i < (_lastViewResult.count_room_completed + 2); i++) {
			if(i < GameManager.gameData.party_config.Count)
			{
				listTowerShow.Add(GameManager.gameData.party_config[i]);
			}
		}
		// Highest floor first, so list position 0 is the top row.
		listTowerShow.Sort(ComparePartyTowerDataDe);
		listTowerDisplay = listTowerShow; // the rows read LastIndexTowerDisplay while they load
		ScrollTower.GetComponent<InfiniteExpand>().LoadInfiniteScroll(listTowerShow, new List<EventDelegate>{
			new EventDelegate(OnLoadScrollDone)
		});
		listTowerDisplay = listTowerShow;
	}

	void OnLoadScrollDone()
	{
		StartCoroutine(ResetScrollView());
	}

	/// <summary>
	/// The two yields delay the reset by two frames after the scroll load reports completion,
	/// before the view position is reset.
	/// </summary>
	IEnumerator ResetScrollView(){
		yield return null;
		yield return null;
		ScrollTower.GetComponent<UIScrollView>().ResetPosition();
	}

	void ViewDetailItem(GameObject obj)
	{
		// Each reward object's name must parse as its slot number, so the click maps to the
		// matching entry of listItemRewardDisplay.
		PopupMenuController.staticScript.PopupItemInfo.ShowPopup(listItemRewardDisplay[int.Parse(obj.name)],PopupItemInfoController.ItemInfoType.DetailInfo);
	}

	public override void EnableMenu (int subMenu = 0)
	{
		base.EnableMenu (subMenu);

		// While a battle is in Attack the view is not refetched, so the local Attack state and
		// turn count are left alone.
		if (Stt != StatusMenu.Attack) {
			ScrollTower.GetComponent<InfiniteExpand>().UnExpandAll();
			StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlPartyView,OnRequestPartyViewSuccess,OnRequestPartyViewFail));
		}
	}

	private void OnRequestPartyViewSuccess(string result)
	{
		// The order matters: ReloadGroupTower rebuilds listTowerDisplay, ReloadData sets the
		// state, and only then can SelectTower turn current_room_id into a list position.
		_lastViewResult = MzConverter.JsonToObject<ViewTowerResult> (result);
		indexTowerSuccess = _lastViewResult.count_room_completed;

		ReloadGroupTower ();
		ReloadData ();

		SelectTower (_lastViewResult.current_room_id);
	}

	private void OnRequestPartyViewFail(RequestResult result)
	{
	}

	void ReloadData()
	{
		// In Attack the state is kept and only the turn label changes. Otherwise a helper with a
		// non-empty pid means Ready.
		if (Stt != StatusMenu.Attack) {
			if (_lastViewResult.current_player_help != null &&
			    !string.IsNullOrEmpty (_lastViewResult.current_player_help.pid)) {
				Stt = StatusMenu.Ready;
			} else {
				Stt = StatusMenu.Normal;
			}
			if(Stt == StatusMenu.Ready)
			{
				LoadUser(_lastViewResult.current_player_help);
			}
		}

		// turn_party may already have been decremented locally by ShowBattleToDoi.
		LblTurnRemain.GetComponent<UILabel> ().text = string.Format ("{0}: {1}", GameText.Lbl_TurnRemain, _lastViewResult.turn_party);
	}

	void LoadUser(PartyFriendResult friend)
	{
		UserDetailObj.GetComponent<PartyFriendHelpObjectt>().LoadItemInScroll(friend);
	}

	public void SelectTower(int index)
	{
		// The string overload passes -1 when current_room_id is not among the displayed floors;
		// that is logged and position 0, the highest floor shown, is used.
		if (index < 0) {
			DebugManager.staticScript.DebugLogError ("error index = -1, current_room_id: " + _lastViewResult.current_room_id + " not found");
			index = 0;
		}
		currentTowerSelect = index;
		LblName.GetComponent<UILabel>().text = string.Format("[ffff00]{0} {1}[-]",GameText.God_AtFloor,listTowerDisplay[index].index);
		ViewRewardTower (index);
		
		// The row is expanded one frame later via the coroutine.
		StartCoroutine(SetIndexExpaneScroll(index));
	}

	IEnumerator SetIndexExpaneScroll(int index)
	{
		yield return 0;
		ScrollTower.GetComponent<InfiniteExpand>().SetIndexExpand(index);
	}

	public void SelectTower(string id)
	{
		SelectTower( listTowerDisplay.FindIndex (x => x.id.Equals (id))	);
	}

	void ViewRewardTower(int index)
	{
		RewardScript reward = new RewardScript();
		// Floors above the completed count show the first-completion reward. For example, with 3
		// completed, floor 4 shows reward_first_complete and floor 3 shows reward.
		if (listTowerDisplay [index].index >= indexTowerSuccess + 1) {
			reward = listTowerDisplay [index].reward_first_complete;
		} else {
			reward = listTowerDisplay [index].reward;
		}
		List<ItemScript> listRewardShow = reward.listItemShow;

		// Existing slots are reused, and GetItemRewardByIndex clones more when the reward list is
		// longer.
		for(int i = 0; i < listRewardShow.Count; i++)
		{
			GetItemRewardByIndex(i).GetComponent<ItemObjectScript>().LoadItem(listRewardShow[i], true);
		}

		// Surplus slots are hidden but kept in the pool for later rewards.
		if(listRewardShow.Count < listPrefapItemReward.Count)
		{
			for(int i = listRewardShow.Count; i < listPrefapItemReward.Count; i++)
			{
				listPrefapItemReward[i].gameObject.SetActive(false);
			}
		}
		ListItemReward.GetComponent<UIGrid>().Reposition();
		// Kept so that ViewDetailItem can map a clicked slot back to its item.
		listItemRewardDisplay = listRewardShow;
	}

	/// <summary>
	/// Called with indexes rising from 0, so a new clone's index always equals the pool count. Its
	/// "000"-style name parses back to that index in ViewDetailItem.
	/// </summary>
	Transform GetItemRewardByIndex(int index)
	{
		if (index < listPrefapItemReward.Count) {
			listPrefapItemReward[index].gameObject.SetActive(true);
			return listPrefapItemReward[index];
		} else {
			Transform tranchil = Instantiate(PrefapItemReward);
			tranchil.parent = ListItemReward;
			tranchil.localScale = PrefapItemReward.localScale;
			tranchil.name = index.ToString("000");
			listPrefapItemReward.Add(tranchil);
			tranchil.gameObject.SetActive(true);
			// The lambda captures this clone, so each slot opens its own item.
			EventDelegate.Set(tranchil.GetComponent<UIButton>().onClick, () => {ViewDetailItem(tranchil.gameObject);});
			return tranchil;
		}
	}

	public void OnBtnTowerClick(GameObject obj)
	{
	}

	#region NormalState
	public void OnBtnHelpNormalClick()//popup friend
	{
		List<PartyFriendResult> listFriendShow = new List<PartyFriendResult> ();
		if (_lastViewResult.friends != null && _lastViewResult.friends.Count > 0) {
			// This is the same list object as _lastViewResult.friends, so the removals and the
			// sort below change the stored friends list until the next view fetch.
			listFriendShow = _lastViewResult.friends;
			// Iterating backwards keeps RemoveAt from skipping the element after each removal.
			for (int i = listFriendShow.Count - 1; i >= 0; i--) {
				if(listFriendShow[i].is_invited)
				{
					listFriendShow.RemoveAt(i);
				}
			}
		}
		listFriendShow.Sort(CompareFriend);
		PopupMenuController.staticScript.PopupChooseFriend.ShowPopup (GameText.LBL_FRIEND, listFriendShow, OnChooseHelper, null);
	}
	int CompareFriend(PartyFriendResult f1, PartyFriendResult f2)
	{
		// The negation sorts friends by meta_power, strongest first.
		return -f1.meta_power.CompareTo(f2.meta_power);
	}
	#endregion
	#region HardState
	public void OnBtnHelpHardClick()// popup helper hard
	{
		List<PartyFriendResult> listFriendShow = new List<PartyFriendResult> ();
		if (_lastViewResult.current_list_extra_help != null && _lastViewResult.current_list_extra_help.Count > 0) {
			listFriendShow = _lastViewResult.current_list_extra_help;
		}
		// Extra helpers are shown unfiltered and unsorted; the refresh callback lets the popup
		// call OnBtnRefreshClick.
		PopupMenuController.staticScript.PopupChooseFriend.ShowPopup(GameText.God_Helper,listFriendShow,OnChooseHelper,OnBtnRefreshClick);
	}
	#endregion

	public void OnChooseHelper(object sender, object data)
	{
		// The popup reports whether a friend or an extra helper was chosen; only extra helpers are
		// checked against coin_required.
		bool isNormal = PopupMenuController.staticScript.PopupChooseFriend.isNormal;
		// The sender list's first element is the chosen helper.
		List<PartyFriendResult> listFriend = ((List<PartyFriendResult>)sender);
		if (!isNormal && GameManager.playerUser.player.coin < listFriend[0].coin_required) {
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NotEnoughCoin);
			return;
		}
		// Stored so the success callback can apply it and mark that friend as invited.
		friendSelect = listFriend[0];
		JSONObject jsonData = new JSONObject();
		jsonData.AddField("player_id", listFriend[0].pid);
		jsonData.AddField("is_friend", isNormal);
		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlPartySelectHelper, jsonData.ToString(), OnRequestChooseFriendSuccess));
	}

	private void OnRequestChooseFriendSuccess(string result)
	{
		// The helper is set locally, so ReloadData switches to Ready. The response itself is read
		// as a reward and added to the player.
		_lastViewResult.current_player_help = friendSelect;
		ReloadData ();
		RewardScript reward = MzConverter.JsonToObject<RewardScript> (result);
		GameManager.playerUser.AddReward (reward);
		PopupMenuController.staticScript.PopupChooseFriend.ClosePopup ();


		if (_lastViewResult.friends != null && _lastViewResult.friends.Exists (x => x.pid.Equals (friendSelect.pid))) {
			_lastViewResult.friends.Find(x => x.pid.Equals (friendSelect.pid)).is_invited = true;
		}
	}

	public void OnBtnRefreshClick(object sender, object data)
	{

		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlPartyRefreshHelperHard, OnRequestRefreshHelperHardSuccess));
	}

	private void OnRequestRefreshHelperHardSuccess(string result)
	{
		// Only the extra-help list is taken from the response, and the popup is reopened with it.
		var _lastViewResult1 = MzConverter.JsonToObject<ViewTowerResult> (result);
		_lastViewResult.current_list_extra_help = _lastViewResult1.current_list_extra_help;
		OnBtnHelpHardClick ();
	}

	public void OnBtnChangeHelpClick()// popup confirm 
	{		
		SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.God_NoRefund,OnConfirmYesClick);
	}

	private void OnConfirmYesClick()
	{
		// On success the helper is replaced with an empty object, whose empty pid makes ReloadData
		// choose Normal.
		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlPartyRefreshHelperHard, OnRequestChangeHelpSuccess));
	}

	private void OnRequestChangeHelpSuccess(string result)
	{
		_lastViewResult.current_player_help = new PartyFriendResult ();
		ReloadData ();
	}

	public void OnBtnStartBattleClick()
	{
		// Floors above count_room_completed + 1 are refused. With 3 completed, floor 5 is rejected
		// and floor 4 is allowed.
		if (listTowerDisplay [currentTowerSelect].index > _lastViewResult.count_room_completed + 1) {
			SystemManager.staticScript.DialogMessage.ShowMessage (GameText.God_UnlockFirst);
			return;
		}

		if (!CanAttackTower) {
			VipInfo vipData = GameManager.gameData.vips[GameManager.playerUser.player.vip];
			// A negative purchase count is shown as 0; the count appears green while below the VIP
			// limit and red otherwise.
			int buyTimeDisplay= (_lastViewResult.turn_buy_party >= 0) ? _lastViewResult.turn_buy_party : 0;
			SystemManager.staticScript.ConfirmMessage.ShowMessage(
				string.Format(GameText.ConfirmBuyTurnParty, 
				              GameManager.gameData.prices.buy_turn_party, 
				              GameManager.playerUser.player.vip,
				              buyTimeDisplay,
				              vipData.turn_buy_party,
				              (buyTimeDisplay < vipData.turn_buy_party)? "00ff00": "ff0000"),
				OnClickOk);
		} else {
			ShowBattleToDoi();
		}
	}
	void OnClickOk()
	{
		VipInfo vipData = GameManager.gameData.vips[GameManager.playerUser.player.vip];
		// The limit and coin checks are repeated locally when the player confirms.
		if(_lastViewResult.turn_buy_party >= vipData.turn_buy_party){
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.God_OutOfStock);
			return;
		}
		if(GameManager.playerUser.player.coin < GameManager.gameData.prices.buy_turn_party){
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NotEnoughCoin);
			return;
		}
		
		// The purchase is applied locally. For example, 100 coins and a price of 20 give change
		// -20 and remain 80.
		_lastViewResult.turn_buy_party++;
		CoinChange coinChange = new CoinChange();
		coinChange.change = -GameManager.gameData.prices.buy_turn_party;
		coinChange.remain = GameManager.playerUser.player.coin - GameManager.gameData.prices.buy_turn_party;
		GameManager.playerUser.SetCoinChange(coinChange);
		ShowBattleToDoi();
	}

	/// <summary>
	/// Requests the helper's player info, but the Attack switch and the turn decrement happen
	/// immediately, before the response arrives.
	/// </summary>
	void ShowBattleToDoi()
	{
		JSONObject obj = new JSONObject ();
		obj.AddField("player_id", _lastViewResult.current_player_help.pid);
		string jsonData = obj.ToString ();
		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlOtherPlayerInfo,jsonData, OnRequestGetInfoOtherUserSuccess));
		Stt = StatusMenu.Attack;
		_lastViewResult.turn_party--;
		ReloadData ();
	}

	private void OnRequestGetInfoOtherUserSuccess(string result)
	{
		OtherUserInfo otherUser = MzConverter.JsonToObject<OtherUserInfo> (result);
		// Each character is linked back to its user and equipment is marked. The helper's main
		// character gets main set to false before the user is stored as GameManager.partyUser for
		// the battle.
		for (int i = 0; i < otherUser.userScript.characters.Count; i++) {
			otherUser.userScript.characters[i].SetUser(otherUser.userScript);
		}
		otherUser.userScript.MarkEquippedItem();
		otherUser.userScript.mainChar.main = false;
		GameManager.partyUser = otherUser.userScript;
		BattleToDoiController.StaticScript.ShowBattleToDoi (listTowerDisplay [currentTowerSelect]);
	}

	public void EndBattle(bool winTower)
	{
		// Setting Normal first lets EnableMenu pass its Attack guard and refetch after a win.
		// After a loss, ReloadData re-derives Ready or Normal from the stored helper.
		Stt = StatusMenu.Normal;
		if (gameObject.activeSelf) 
		{
			if (winTower) 
			{
				EnableMenu ();//re request tower view
			}
			else
			{
				ReloadData (); //update turn time
			}
		}
	}

	public void OnBtnHelperClick()
	{
		PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType(HelpsDetail.TypeHelp.PARTY));
	}

	public override void DisableMenu ()
	{
		// Only deactivates the object; base.DisableMenu is not called.
		gameObject.SetActive(false);
	}
}
public class PartyFriendResult : FriendHelperResult
{
	public bool is_invited {set;get;}
	public int coin_required {set;get;}
}
public class FriendHelperResult : FriendScript
{
	public string pid 	{set;get;}
	public int vip {set;get;}
	public string player_name 	{set;get;}
	public string unit {set;get;}//COIN, SILVER, TK_POINT, CREDIT_POINT
	public int price {set;get;}

	public Currency currency{
		get{
			// A null or unknown unit falls to the default and yields SILVER.
			switch(unit)
			{
				case "COIN" : return Currency.COIN;
				case "SILVER" : return Currency.SILVER;
				case "TK_POINT" : return Currency.TK_POINT;
				case "CREDIT_POINT" : return Currency.CREDIT_POINT;
				default: return Currency.SILVER;
			}
		}
	}
}
public class PartyTowerData
{
	public string id	{set;get;}
	public int index	{set;get;}
	public bool is_boss	{set;get;}
	public List<string> list_mob_id 	{set;get;}
	public string boss_id			{set;get;}
	public RewardScript reward_first_complete 	{set;get;}
	public RewardScript reward 	{set;get;}
}
