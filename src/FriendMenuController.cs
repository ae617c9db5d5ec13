/*
 * Drives a tabbed friends menu: it fetches the player's friend data from the server, caches it on
 * GameManager.playerUser, and rebuilds one scrolling list of FriendViewScript rows for the friend
 * list, blacklist, search or history tab. EnableMenu picks a tab through SwicthMenu and then
 * requests fresh data. RequestFriendDataSucceed sorts the friends by meta_power, highest first,
 * and reloads whichever tab is current. Clicking a row stores it in focusFriend and opens a popup
 * of actions. Those actions post JSON to the server and patch the cached lists in their success
 * callbacks. FriendData, FriendScript and LogFighting hold the deserialized responses, and
 * FriendViewScript is the flat row type that all tabs share.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendMenuController : MzMenuController
{
    /// <summary>
    /// EnableMenu casts its subMenu index straight to this enum and also uses it to index
    /// ListButton, so FriendList..History (0..3) must match the order of the tab buttons. None (-1)
    /// is only used to reset the state when the menu closes.
    /// </summary>
    public enum MenuState
    {
        None = -1,
        FriendList = 0,
        BlackList = 1,
        Find = 2,
        History = 3,
    }
    
    public GameObject FriendScroll;
    public GameObject InputField;
    public GameObject BtnFind;
    public GameObject BtnFilter;

    public List<GameObject> ListButton;
    
    /// <summary>
    /// Starts at None so the first SwicthMenu call always applies its layout.
    /// RequestFriendDataSucceed reads it to decide which tab to reload once the response arrives.
    /// </summary>
    MenuState currentState = MenuState.None;
    /// <summary>
    /// Results of the last name search, kept apart from the cached friend data. DisableMenu clears
    /// it, so the Find tab is empty each time the menu reopens.
    /// </summary>
    FriendData searchedData = null;

    /// <summary>
    /// Row the player last clicked. Every popup action and its success callback reads it, so
    /// OnClickFriendObject must set it first. If another row is clicked before a response arrives,
    /// the callback uses the newer row.
    /// </summary>
    FriendViewScript focusFriend = null;

    /// <summary>
    /// Lazily creates an empty FriendData on the player, so the getter never returns null, even
    /// after the setter is given null. Its friends and log lists start empty but can still be null
    /// after a response replaces the object.
    /// </summary>
    private FriendData friendData
    {
        get { 
            if (GameManager.playerUser.friendData == null) {
                GameManager.playerUser.friendData = new FriendData();
            }
            return GameManager.playerUser.friendData;
        }
        set { 
            GameManager.playerUser.friendData = value;
        }
    }
    
    /// <summary>
    /// Builds a new list on every access from entries whose status maps to Friend. The rows keep
    /// the order of friends, which is meta_power descending after a fetch. charClass on each row is
    /// derived later from code.
    /// </summary>
    public List<FriendViewScript> listFriend {
        get { 
            List<FriendViewScript> _list = new List<FriendViewScript>();

            if (friendData == null || friendData.friends == null) {
                return _list;
            }

            List<FriendScript> newFriendList = friendData.GetFriendsByFriendStatus(FriendScript.FriendStatus.Friend);
            for (int i = 0; i < newFriendList.Count; i++) {
                _list.Add(new FriendViewScript() {
                    viewType = FriendViewScript.ViewType.Friend, 
                    name = newFriendList[i].name,
                    clan = newFriendList[i].clan,
                    id = newFriendList[i].friend_id,
                    level = newFriendList[i].level,
                    metaPower = newFriendList[i].meta_power,
                    code = newFriendList[i].code,
                    iconType = FriendViewScript.Icon.None,
                    description = string.Empty
                });
            }

            return _list;
        }
    }

    /// <summary>
    /// Turns every entry of the search response into a Search row, whatever its status. The click
    /// popup then offers info and add-friend for these rows.
    /// </summary>
    public List<FriendViewScript> listSearchData {
        get { 
            List<FriendViewScript> _list = new List<FriendViewScript>();

            if (searchedData == null || searchedData.friends == null) {
                return _list;
            }

            for (int i = 0; i < searchedData.friends.Count; i++) {
                _list.Add(new FriendViewScript() {
                    viewType = FriendViewScript.ViewType.Search,
                    name = searchedData.friends[i].name,
                    clan = searchedData.friends[i].clan,
                    id = searchedData.friends[i].friend_id,
                    level = searchedData.friends[i].level,
                    metaPower = searchedData.friends[i].meta_power,
                    code = searchedData.friends[i].code,
                    iconType = FriendViewScript.Icon.None,
                    description = string.Empty
                });
            }
            
            return _list;
        }
    }

    /// <summary>
    /// Number of pending requests in the cached data. DisableMenu pushes it to the friend
    /// notification badge when the menu closes.
    /// </summary>
    private int listRequestCount {
        get {
            if (friendData == null || friendData.friends == null) {
                return 0;
            }
            return friendData.GetFriendsByFriendStatus(FriendScript.FriendStatus.Request).Count;      
        }
    }

    /// <summary>
    /// History is built by concatenation, not sorted by time: pending friend requests come first in
    /// friends order, then challenge logs in log order. Each row carries its time parsed to a long.
    /// </summary>
    private List<FriendViewScript> listHistory {
        get { 
            List<FriendViewScript> _list = new List<FriendViewScript>();

            if (friendData == null || friendData.friends == null) {
                return _list;
            }
            
            for (int i = 0; i < friendData.friends.Count; i++) {
                if (friendData.friends[i].friendStatus == FriendScript.FriendStatus.Request) {
                    _list.Add(new FriendViewScript() {
                        viewType = FriendViewScript.ViewType.Request,
                        name = friendData.friends[i].name,
                        clan = friendData.friends[i].clan,
                        id = friendData.friends[i].friend_id,
                        level = friendData.friends[i].level,
                        metaPower = friendData.friends[i].meta_power,   
                        code = friendData.friends[i].code,
                        time = MzConverter.SafeConvertStringToLong(friendData.friends[i].time),
                        iconType = FriendViewScript.Icon.Request,
                        description = GameText.FRI_RequestSent
                    });
                }
            }
         
            // Only CuuSat and TyThi logs become rows. Logs whose battle_type maps to Pvp or None
            // are skipped.
            for (int i = 0; i < friendData.log_challenge.Count; i++) {
                if (friendData.log_challenge[i].logType == LogFighting.LogType.CuuSat) {
                    
                    // A CuuSat log without a map_id is skipped, because its description needs the
                    // map name.
                    if (!string.IsNullOrEmpty(friendData.log_challenge[i].map_id)) {
                        // Takes the name of the first map in game data whose id equals the log's
                        // map_id. The name is then formatted into the description together with
                        // the relative log time.
                        string mapName = GameManager.gameData.maps.Find(x => x.id.Equals(friendData.log_challenge[i].map_id)).name;
                        _list.Add(new FriendViewScript() {
                            viewType = FriendViewScript.ViewType.CuuSat,
                            name = friendData.log_challenge[i].name,
                            clan = friendData.log_challenge[i].clan,
                            id = friendData.log_challenge[i].challenge_player_id,
                            level = friendData.log_challenge[i].level,
                            metaPower = friendData.log_challenge[i].meta_power,     
                            code = friendData.log_challenge[i].code,
                            time = MzConverter.SafeConvertStringToLong(friendData.log_challenge[i].time),
                            iconType = friendData.log_challenge[i].win ? FriendViewScript.Icon.Win : FriendViewScript.Icon.Lose,
                            description = string.Format(GameText.FRI_BeKilledAt, friendData.log_challenge[i].StrLogTime, mapName)
                        });       
                    }
                }
                else if (friendData.log_challenge[i].logType == LogFighting.LogType.TyThi) {
                    // TyThi rows need no map. Their description holds only the relative time, and
                    // the icon is Win or Lose from the log's win flag.
                    _list.Add(new FriendViewScript() {
                        viewType = FriendViewScript.ViewType.TyThi,
                        name = friendData.log_challenge[i].name,
                        clan = friendData.log_challenge[i].clan,
                        id = friendData.log_challenge[i].challenge_player_id,
                        level = friendData.log_challenge[i].level,
                        metaPower = friendData.log_challenge[i].meta_power,
                        time = MzConverter.SafeConvertStringToLong(friendData.log_challenge[i].time),
                        code = friendData.log_challenge[i].code,
                        iconType = friendData.log_challenge[i].win ? FriendViewScript.Icon.Win : FriendViewScript.Icon.Lose,
                        description = string.Format(GameText.FRI_BeVersus, friendData.log_challenge[i].StrLogTime)
                    });
                }
            }

            return _list;
        }
    }

    /// <summary>
    /// Entries whose server status maps to Blacklist become BlackList rows. Their popup offers
    /// revenge and add-friend.
    /// </summary>
    private List<FriendViewScript> listBlacklist {
        get {
            List<FriendViewScript> _list = new List<FriendViewScript>();
            
            if (friendData == null || friendData.friends == null) {
                return _list;
            }

            List<FriendScript> newBlacklist = friendData.GetFriendsByFriendStatus(FriendScript.FriendStatus.Blacklist);
            for (int i = 0; i < newBlacklist.Count; i++) {
                _list.Add(new FriendViewScript() {
                    viewType = FriendViewScript.ViewType.BlackList,
                    name = newBlacklist[i].name,
                    clan = newBlacklist[i].clan,
                    id = newBlacklist[i].friend_id,
                    level = newBlacklist[i].level,
                    metaPower = newBlacklist[i].meta_power,
                    code = newBlacklist[i].code,
                    iconType = FriendViewScript.Icon.None,
                    description = string.Empty
                });                
            }

            return _list;
        }
    }

    /// <summary>
    /// The base menu is always enabled with 0; subMenu only picks the tab and must be 0..3. The tab
    /// is shown first from cached data. The request is sent last, and its callback redraws the same
    /// tab with fresh data.
    /// </summary>
    public override void EnableMenu (int subMenu = 0)
    {
        base.EnableMenu (0);
        ListButton[subMenu].GetComponent<UIToggle>().value = true;
        SwicthMenu ((MenuState)subMenu);

        RequestFriendData ();
    }

    /// <summary>
    /// Setting the state to None means the next EnableMenu always reapplies the layout and reloads,
    /// even when it reopens the same tab. The badge count comes from the cached data, so it
    /// reflects any accepts or rejects made while the menu was open.
    /// </summary>
    public override void DisableMenu ()
    {
        base.DisableMenu ();
        SwicthMenu (MenuState.None);
        searchedData = null;
        
        NotificationController.staticScript.SetNotif(VLNotificationType.FRIEND, listRequestCount);
    }

    /// <summary>
    /// Does nothing if the requested tab is already current, so clicking the active tab does not
    /// reload it.
    /// </summary>
    void SwicthMenu (MenuState menu)
    {
        if (currentState != menu) {
            currentState = menu;
            
            // Find shows the search input and button, FriendList shows the class filter, and the
            // other tabs show neither. The list's top anchor sits 120 pixels below the top when a
            // control row is visible and 70 pixels when not.
            if (menu == MenuState.Find) {
                BtnFind.SetActive(true);
                InputField.SetActive(true);
                BtnFilter.SetActive(false);
                FriendScroll.transform.parent.GetComponent<UIWidget>().topAnchor.Set(1, -120);
            }
            else if (menu == MenuState.FriendList) {
                BtnFind.SetActive(false);
                InputField.SetActive(false);
                BtnFilter.SetActive(true);
                FriendScroll.transform.parent.GetComponent<UIWidget>().topAnchor.Set(1, -120);
            }
            else {
                BtnFind.SetActive(false);
                InputField.SetActive(false);
                BtnFilter.SetActive(false);
                FriendScroll.transform.parent.GetComponent<UIWidget>().topAnchor.Set(1, -70);
            }
            
            switch (menu) {
            case MenuState.None:
                break;
            case MenuState.FriendList:
                // Resetting the filter to index 0 (all classes) already calls LoadFriendMenu once;
                // the next line loads the list a second time.
                SetFilterClassByIndex(0);
                LoadFriendMenu();
                break;
            case MenuState.BlackList:
                LoadBlacklistMenu();
                break;
            case MenuState.Find:                
                LoadSearchedMenu();
                break;
            case MenuState.History:
                LoadHistoryMenu();
                break;
            }               
        }
    } //  end SwitchMenu

    void RequestFriendData ()
    {
        // Sends a GET to the friend list URL as a coroutine on this component, with
        // RequestFriendDataSucceed as the callback.
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlFriendList, RequestFriendDataSucceed));
    }
    
    void RequestFriendDataSucceed (string result)
    {
        // Replaces the whole cached object on the player, so any edits made locally by accept,
        // reject or remove are overwritten by the server copy.
        friendData = MzConverter.JsonToObject<FriendData>(result);

        System.Comparison<FriendScript> CompareMetaPower = CompareMetaPower_;
        // Sorting with the comparer below orders by meta_power, highest first. For example, 500,
        // 800 and 300 become 800, 500, 300.
        friendData.friends.Sort(CompareMetaPower);
        
        // Only the current tab is reloaded. With state None (menu closed) nothing is drawn.
        switch (currentState) {
        case MenuState.FriendList:
            LoadFriendMenu();
            break;
        case MenuState.BlackList:
            LoadBlacklistMenu();
            break;
        case MenuState.Find:                
            LoadSearchedMenu();
            break;
        case MenuState.History:
            LoadHistoryMenu();
            break;
        }
    }

    /// <summary>
    /// Negating CompareTo reverses the order. With f1 = 800 and f2 = 500, CompareTo gives a
    /// positive value, the negation makes it negative, and f1 sorts first.
    /// </summary>
    int CompareMetaPower_(FriendScript f1, FriendScript f2)
    {
        return -f1.meta_power.CompareTo(f2.meta_power);
    }

    /// <summary>
    /// Parallel to _listClass: the label at index i matches the class at index i, and index 0 means
    /// all classes. ThienVuong and ConLon are not listed, so friends that charClass maps to them
    /// only appear under the all-classes filter.
    /// </summary>
    List<string> _listStrClass = new List<string> {
        GameText.CLASS_ALL,
        GameText.CLASS_THIEULAM,
        GameText.CLASS_CAIBANG,
        GameText.CLASS_NGAMY,
        GameText.CLASS_DUONGMON,
        GameText.CLASS_VODANG,
        GameText.CLASS_NGUDOC,
        GameText.CLASS_THIENNHAN,
        GameText.CLASS_THUYYEN
    };
    List<CharacterClass> _listClass = new List<CharacterClass>() { 
        CharacterClass.None, CharacterClass.ThieuLam, CharacterClass.CaiBang, CharacterClass.NgaMy, 
        CharacterClass.DuongMon, CharacterClass.VoDang, CharacterClass.NguDoc, CharacterClass.ThienNhan,
        CharacterClass.ThuyYen
    };
    /// <summary>
    /// Class the friend list is filtered by; None shows every friend.
    /// </summary>
    CharacterClass filterClassFriend = CharacterClass.None;
    /// <summary>
    /// The popup lists the class labels and returns the chosen index to SetFilterClassByIndex.
    /// </summary>
    void FilterFriend()
    {
        PopupMenuController.staticScript.PopupFilterItemTrade.ShowPopup(
            GameText.LBL_FILTER, _listStrClass, SetFilterClassByIndex);
    }

    /// <summary>
    /// The index must be valid in both parallel lists (0..8). The label is written to the first
    /// child of the filter button.
    /// </summary>
    void SetFilterClassByIndex(int index)
    {
        filterClassFriend = _listClass[index];
        BtnFilter.transform.GetChild(0).GetComponent<UILabel>().text = _listStrClass[index];
        LoadFriendMenu();
    }

    /// <summary>
    /// Keeps rows whose charClass matches the filter. For example, with filter NgaMy, a friend
    /// whose code contains "ngamy" is kept and a "vodang" friend is dropped. The listFriend getter
    /// rebuilds its list on every access inside this loop.
    /// </summary>
    void LoadFriendMenu ()
    {
        if (friendData != null) {
            List<FriendViewScript> _list = new List<FriendViewScript>();
            for(int i=0; i < listFriend.Count; ++i)
            {
                if (filterClassFriend == CharacterClass.None || 
                    listFriend[i].charClass == filterClassFriend)
                {
                    _list.Add(listFriend[i]);
                }
            }
            // The filtered list replaces the scroll's contents, whatever it showed before.
            FriendScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll<FriendViewScript>(_list);
        }
    }

    void LoadHistoryMenu ()
    {
        if (friendData != null) {
            // listHistory is rebuilt from the cache each time, so accept and reject show up as
            // soon as this is called.
            FriendScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll<FriendViewScript>(listHistory);
        }
    }

    void LoadBlacklistMenu ()
    {
        if (friendData != null) {
            FriendScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll<FriendViewScript>(listBlacklist);
        }
    }

    /// <summary>
    /// With no search done yet, null is passed so the scroll shows no search rows.
    /// </summary>
    void LoadSearchedMenu ()
    {
        if (searchedData != null) {            
            FriendScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll<FriendViewScript>(listSearchData);
        } else {
            FriendScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll<FriendViewScript>(null);
        }
    }

    /// <summary>
    /// Dispatches on the clicked GameObject's name. Names not listed here are ignored.
    /// </summary>
    public void OnClickMenuTab (GameObject sender)
    {
        switch (sender.name) {
        case "BtnFriendList":
            SwicthMenu (MenuState.FriendList);
            break;
        case "BtnBlackList":
            SwicthMenu (MenuState.BlackList);
            break;
        case "BtnFind":            
            SwicthMenu (MenuState.Find);            
            break;
        case "BtnHistory":
            SwicthMenu (MenuState.History);
            break;
        }
    }

    void ViewPlayerInfo ()
    {        
        // Opens the profile of the focused row's id through the home menu.
        HomeMenuController.staticScript.ViewOtherPlayerInfo (focusFriend.id);
    }

    /// <summary>
    /// Posts the focused row's id as friend_id to the friend-challenge URL. The battle comes back
    /// already resolved in the response.
    /// </summary>
    void ChallengePlayer ()
    {
        JSONObject _params = new JSONObject();
        _params.AddField ("friend_id", focusFriend.id);
        string data = _params.ToString();
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlFriendChallenge, data, ChallengePlayerSucceed));
    }

    /// <summary>
    /// Replays the returned battle under the friend label, then shows the versus message, closes
    /// the home menu and switches the HUD to battle view. Unlike the revenge path, no end callback
    /// is passed, so no reward is added here.
    /// </summary>
    void ChallengePlayerSucceed (string result)
    {
        BattleFinishResult _battle = MzConverter.JsonToObject<BattleFinishResult>(result);
        BattlePvpController.StaticScript.ShowBattlePvp (_battle.battle, 0, GameText.LBL_FRIEND);
        SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.FRI_VersusWith, focusFriend.name));
        HomeMenuController.staticScript.OnClickCloseMenu ();
        HudController.staticScript.SwitchToBattleView(true);
    }
    
    /// <summary>
    /// Alternative handler that simulates the battle locally. Both sides' equipped items are marked
    /// before BattleSimulator loads them in the friend combat mode.
    /// </summary>
    void ChallengePlayerMode2Succeed (string result)
    {
        PvpMode2 battleData = MzConverter.JsonToObject<PvpMode2>(result);
       
        battleData.whoami.userScript.MarkEquippedItem();
        battleData.opponent.userScript.MarkEquippedItem();
        BattleSimulator.StaticScript.LoadBattle(battleData.whoami.userScript, battleData.opponent.userScript, CombatMode.FRIEND);
        
        SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.FRI_VersusWith, focusFriend.name));
        HomeMenuController.staticScript.OnClickCloseMenu ();
        HudController.staticScript.SwitchToBattleView(true);
    }

    /// <summary>
    /// Posts the focused row's id as foe_id to the revenge URL.
    /// </summary>
    void RevengePlayer ()
    {
        JSONObject _params = new JSONObject();
        _params.AddField ("foe_id", focusFriend.id);
        string data = _params.ToString();
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlFoeRevenge, data, RevengePlayerSucceed));
    }
    
    /// <summary>
    /// Same local-simulation flow as the mode-2 challenge, but in the foe combat mode.
    /// </summary>
    void RevengePlayerMode2Succeed (string result)
    {
        PvpMode2 battleData = MzConverter.JsonToObject<PvpMode2>(result);

        battleData.whoami.userScript.MarkEquippedItem();
        battleData.opponent.userScript.MarkEquippedItem();
        BattleSimulator.StaticScript.LoadBattle(battleData.whoami.userScript, battleData.opponent.userScript, CombatMode.FUCK_FOE);
        
        SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.FRI_VersusWith, focusFriend.name));
        HomeMenuController.staticScript.OnClickCloseMenu ();
        HudController.staticScript.SwitchToBattleView(true);
    }
    
    /// <summary>
    /// Replays the battle under the blacklist label and passes EndBattle as the completion
    /// callback. The callback captures this result so the reward is applied once playback finishes.
    /// </summary>
    void RevengePlayerSucceed (string result)
    {
        BattleFinishResult battleResult = MzConverter.JsonToObject<BattleFinishResult>(result);

        BattlePvpController.StaticScript.ShowBattlePvp (battleResult.battle, 0, GameText.LBL_BLACKLIST, ()=>{
           EndBattle (battleResult);
        });

        SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.FRI_VersusWith, focusFriend.name));
        HomeMenuController.staticScript.OnClickCloseMenu ();
        HudController.staticScript.SwitchToBattleView(true);
    }

    /// <summary>
    /// The last battle action's reward takes precedence over the top-level reward; if both are
    /// null, AddReward receives null. The battle must contain at least one action, because on an
    /// empty list Count-1 is -1 and indexing throws.
    /// </summary>
    void EndBattle (BattleFinishResult _lastLogBattleFinish)
    {
        RewardScript reward = null;

        if (_lastLogBattleFinish.reward != null) reward = _lastLogBattleFinish.reward;

        BattleActionScript lastAction = _lastLogBattleFinish.battle.action[_lastLogBattleFinish.battle.action.Count-1];

        if (lastAction.reward != null) reward = lastAction.reward;

        GameManager.playerUser.AddReward(reward);
    }

    /// <summary>
    /// Delegates the friend request to the home menu with the focused id and name.
    /// </summary>
    void AddFriend ()
    {
        HomeMenuController.staticScript.AddFriend (focusFriend.id
                                                   , focusFriend.name);
    }

    /// <summary>
    /// Posts friend_id to the accept URL. The cached entry is patched when the response arrives.
    /// </summary>
    void AcceptFriend ()
    {
        JSONObject _params = new JSONObject();
        _params.AddField ("friend_id", focusFriend.id);
        string data = _params.ToString();
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlFriendAccept, data, AcceptFriendSucceed));
    }

    /// <summary>
    /// Copies the status from the response's single friend onto the cached pending request with the
    /// focused id. Matching on Request status leaves any other entry with the same id untouched.
    /// Once the new status maps to Friend, the row drops out of history on reload.
    /// </summary>
    void AcceptFriendSucceed (string result)
    {
        FriendData _data = MzConverter.JsonToObject<FriendData>(result);
        friendData.friends.Find (x => x.friend_id.Equals (focusFriend.id) && x.friendStatus == FriendScript.FriendStatus.Request).status = _data.friend.status;
        LoadHistoryMenu ();
    }

    /// <summary>
    /// Posts friend_id to the reject URL.
    /// </summary>
    void RejectFriend ()
    {
        JSONObject _params = new JSONObject();
        _params.AddField ("friend_id", focusFriend.id);
        string data = _params.ToString();
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlFriendReject, data, RejectFriendSucceed));
    }

    /// <summary>
    /// Removes the first cached entry with the focused id, whatever its status, then redraws
    /// history.
    /// </summary>
    void RejectFriendSucceed (string result)
    {
        friendData.friends.Remove (friendData.friends.Find (x => x.friend_id.Equals (focusFriend.id)));
        LoadHistoryMenu ();
    }
    
    /// <summary>
    /// Posts friend_id to the remove URL.
    /// </summary>
    void RemoveFriend ()
    {
        JSONObject _params = new JSONObject();
        _params.AddField ("friend_id", focusFriend.id);
        string data = _params.ToString();
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlFriendRemove, data, RemoveFriendSucceed));
    }
    
    /// <summary>
    /// Removes the first cached entry with the focused id, whatever its status, then redraws the
    /// friend list with the current class filter.
    /// </summary>
    void RemoveFriendSucceed (string result)
    {
        friendData.friends.Remove (friendData.friends.Find (x => x.friend_id.Equals (focusFriend.id)));
        LoadFriendMenu();
    }

    /// <summary>
    /// Opens the new private message popup addressed to the focused row's id and name.
    /// </summary>
    void SendPrivateMessage ()
    {
        PopupNewPMController.ReceiverInfo _receiver = new PopupNewPMController.ReceiverInfo () {
            player_id = focusFriend.id,
            name = focusFriend.name
        };
        PopupMenuController.staticScript.PopupNewPM.ShowPopup (_receiver);
    }

    /// <summary>
    /// The row's view type selects two parallel lists: the label at index i triggers the action at
    /// index i, so both lists must stay the same length and order. A view type not handled here
    /// leaves both lists empty.
    /// </summary>
    public void OnClickFriendObject (GameObject sender)
    {
        focusFriend = sender.GetComponent<FriendObject>().friendScript;

        List<string> buttonList = new List<string>();
        List<PopupQuickButtonController.OnClickButtonGroup> onClickList = new List<PopupQuickButtonController.OnClickButtonGroup>();

        switch (focusFriend.viewType) {
        case FriendViewScript.ViewType.Search:
            buttonList = new List<string>() { GameText.LBL_INFO, GameText.LBL_ADDFRIEND };
            onClickList = new List<PopupQuickButtonController.OnClickButtonGroup>() {
                this.ViewPlayerInfo,
                this.AddFriend,
            };
            break;
        case FriendViewScript.ViewType.Friend:
            // This label is a literal string rather than a GameText entry; it pairs with
            // SendPrivateMessage.
            buttonList = new List<string> () { 
                GameText.LBL_INFO,
                "Nhắn tin", 
                GameText.LBL_VERSUS,
                GameText.LBL_DELETEFRIEND
            };
            onClickList = new List<PopupQuickButtonController.OnClickButtonGroup> () {
                this.ViewPlayerInfo,
                this.SendPrivateMessage,
                this.ChallengePlayer,
                this.RemoveFriend
            };
            break;
        case FriendViewScript.ViewType.Request:
            buttonList = new List<string> () { 
                GameText.LBL_INFO,
                GameText.LBL_ACCEPT,
                GameText.LBL_REJECTFRIEND
            };
            onClickList = new List<PopupQuickButtonController.OnClickButtonGroup> () {
                this.ViewPlayerInfo,
                this.AcceptFriend,
                this.RejectFriend
            };
            break;
        case FriendViewScript.ViewType.BlackList:
            buttonList = new List<string> () { 
                GameText.LBL_INFO,
                GameText.LBL_REVENGE,
                GameText.LBL_ADDFRIEND
            };
            onClickList = new List<PopupQuickButtonController.OnClickButtonGroup> () {
                this.ViewPlayerInfo,
                this.RevengePlayer,
                this.AddFriend
             };
            break;
        // Battle-log rows, TyThi and CuuSat alike, only offer the info action.
        case FriendViewScript.ViewType.TyThi:
            buttonList = new List<string> () { GameText.LBL_INFO };
            onClickList = new List<PopupQuickButtonController.OnClickButtonGroup> () {
                 this.ViewPlayerInfo,
            };
            break;
        case FriendViewScript.ViewType.CuuSat:
            buttonList = new List<string> () { GameText.LBL_INFO };
            onClickList = new List<PopupQuickButtonController.OnClickButtonGroup> () {
                this.ViewPlayerInfo,
            };
            break;
        }

        PopupMenuController.staticScript.PopupQuick.ShowGroupButton (buttonList, onClickList);
        // Places the popup at a point 200 units along the sender's local x axis, converted to
        // world space.
        PopupMenuController.staticScript.PopupQuick.SetPosition (sender.transform.TransformPoint (new Vector3 (200, 0, 0)));
    }

    void SearchFriend ()
    {
        JSONObject _params = new JSONObject();
        // Sends the raw text of the input field as the name to search for.
        _params.AddField ("name", InputField.GetComponent<UIInput>().value);
        string data = _params.ToString();
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlFriendSearch, data, SearchFriendSucceed));
    }

    void SearchFriendSucceed (string result)
    {
        // The search response replaces the previous results entirely.
        searchedData = MzConverter.JsonToObject<FriendData>(result);
        LoadSearchedMenu();
    }

    public void OnClickSearchFriend ()
    {
        SearchFriend ();
    }

    public void OnClicBtnFilter()
    {
        FilterFriend();
    }
}


/// <summary>
/// Deserialized friend payload. The constructor starts both lists empty, so an instance created by
/// the lazy getter is safe to iterate until a response replaces it.
/// </summary>
public class FriendData
{
    public FriendData ()
    {
        friends = new List<FriendScript>();
        log_challenge = new List<LogFighting>();
    }
    
    public List<FriendScript> friends {
        get;
        set;
    }

    /// <summary>
    /// Single entry; the accept response carries the updated status here.
    /// </summary>
    public FriendScript friend{
        get;
        set;
    }

    public List<LogFighting> log_challenge {
        get;
        set;
    }
    
    /// <summary>
    /// Only entries whose status maps to Friend count; pending and blacklisted players return
    /// false.
    /// </summary>
    public bool IsFriend (string playerId)
    {
        if (friends != null) {
            return friends.Exists (x => x.friend_id.Equals(playerId) && x.friendStatus == FriendScript.FriendStatus.Friend);
        }
        return false;
    }

    public bool HasRequestFriend
    {
        get {
            // A null or empty friends list means there are no pending requests.
            if (MzUtilities.IsNullOrEmpty<FriendScript>(friends))
            {
                return false;
            }

            return friends.Exists(x => x.friendStatus == FriendScript.FriendStatus.Request);
        }
    }
    
    /// <summary>
    /// Returns a new list that keeps the original order. It iterates friends directly, so callers
    /// in this file check friends for null first.
    /// </summary>
    public List<FriendScript> GetFriendsByFriendStatus (FriendScript.FriendStatus status)
    {
        List<FriendScript> _list = new List<FriendScript>();
        for (int i = 0; i < friends.Count; i++) {
            if (friends[i].friendStatus == status) {
                _list.Add(friends[i]);
            }
        }
        return _list;
    }
} // end class FriendData

/// <summary>
/// Flattened row shown in the scroll for every tab. viewType decides which popup actions a click
/// offers.
/// </summary>
public class FriendViewScript
{
    public enum ViewType {
        Search,
        Friend,
        BlackList,
        Request,
        CuuSat,
        TyThi
    }
    
    public enum Icon {
        None,
        Request,
        Win,
        Lose,
    }

    public ViewType viewType;
    public Icon iconType;
    public string id;
    public string name;
    public string clan;
    public int level;
    public int metaPower;
    public string code;
    public string description;
    public long time;

    /// <summary>
    /// Tests substrings of code in a fixed order, and the first match wins. For example, "ngamy_02"
    /// gives NgaMy, and a code with no known substring gives None. code must not be null.
    /// </summary>
    public CharacterClass charClass
    {
        get
        {
            if (code.Contains("thieulam"))
            {
                return CharacterClass.ThieuLam;
            }
            else if (code.Contains("ngamy"))
            {
                return CharacterClass.NgaMy;
            }
            else if (code.Contains("caibang"))
            {
                return CharacterClass.CaiBang;
            }
            else if (code.Contains("duongmon"))
            {
                return CharacterClass.DuongMon;
            }
            else if (code.Contains("vodang"))
            {
                return CharacterClass.VoDang;
            }
            else if (code.Contains("ngudoc"))
            {
                return CharacterClass.NguDoc;
            }
            else if (code.Contains("thiennhan"))
            {
                return CharacterClass.ThienNhan;
            }
            else if (code.Contains("thienvuong"))
            {
                return CharacterClass.ThienVuong;
            }
            else if (code.Contains("conlon"))
            {
                return CharacterClass.ConLon;
            }
            else if (code.Contains("thuyyen"))
            {
                return CharacterClass.ThuyYen;
            }

            return CharacterClass.None;
        }
    }

    public string GetNameAndClan
    {
        get
        {
            // Name on the first line, clan on the second, wrapped in NGUI colour markup: [fc02fc]
            // sets the colour and [-] restores the previous one.
            string text = name + "\n";
            text += "[fc02fc]" + clan + "[-]";
            return text;
        }
    }
}

/// <summary>
/// One fight log entry from the friend payload. listHistory turns CuuSat and TyThi entries into
/// history rows.
/// </summary>
public class LogFighting
{
    public string clan;

    public enum LogType
    {
        None,
        TyThi,
        CuuSat,
        Pvp
    }
     
    public string challenge_player_id { get; set; }
    
    public string name { get; set; }

    public int meta_power { get; set; }

    public string code { get; set; }
    
    public int level { get; set; }
    
    public string time { get; set; }
    
    public string map_id { get; set; }
    
    public bool win { get; set; }
    
    public string battle_type { get; set; }

    public string StrLogTime
    {
        get
        {
            // time is parsed to a long and then rendered as relative time text.
            long temp = MzConverter.SafeConvertStringToLong(time);
            return MzConverter.StrTimeAgo(temp);
        }
    }

    public LogType logType {
        get {
            // Maps the server battle_type string to the enum. "TI_THI" maps to TyThi despite the
            // different spelling. No string maps to Pvp, and unknown strings give None, which
            // listHistory skips.
            switch (battle_type) {
                case "CUU_SAT":
                    return LogType.CuuSat;
                case "TI_THI":
                    return LogType.TyThi;
            }
            return LogType.None;
        }
    }
}
    
/// <summary>
/// One friend-list entry from the server. Its relation to the player comes only from status,
/// through friendStatus.
/// </summary>
public class FriendScript
{
    public string friend_id {
        get;
        set;
    }
    
    public string name {
        get;
        set;
    }

    public string code {
        get;
        set;
    }
    
    public string clan {
        get;
        set;
    }

    public int meta_power {
        get;
        set;
    }

    public int level {
        get;
        set;
    }

    public string time {
        get;
        set;
    }

    /// <summary>
    /// Kept as object and compared through ToString in friendStatus, so any deserialized value type
    /// works.
    /// </summary>
    public object status {
        get;
        set;
    }

    public string GetNameAndClan
    {
        get
        {
            string text = name + "\n";
            text += "[fc02fc]" + clan + "[-]";
            return text;
        }
    }
    
    public string StrLogTime
    {
        get
        {
            // Same conversion as LogFighting.StrLogTime: parse time to a long, then render
            // relative time text.
            long temp = MzConverter.SafeConvertStringToLong(time);
            return MzConverter.StrTimeAgo(temp);
        }
    }

    public enum FriendStatus
    {
        None,
        Friend,
        Request,
        Blacklist
    }
    
    public FriendStatus friendStatus {
        get {
            // A null status and any unrecognised string both map to None, so these entries appear
            // in no tab.
            if (status == null) return FriendStatus.None;
            switch (status.ToString()) {
                case "CUU_NHAN":
                    return FriendStatus.Blacklist;
                case "SEND_REQUEST":
                    return FriendStatus.Request;
                case "FRIEND":
                    return FriendStatus.Friend;
            }
            return FriendStatus.None;
        }
    }
}
