/*
 * Menu for a ladder of boss rooms played with two helpers. EnableMenu resets to the Normal view
 * and requests the view data; the reply fills the boss strip from config and sets the helpers and
 * labels. Picking a boss stores it and shows its rewards, and loading two helpers switches to
 * Ready. Starting a battle checks the unlock and the turns, may spend coins or an item, posts the
 * helper pair if the user changed it, then requests the battle result and retries every 4 seconds
 * until a battle arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ViemDeMenuController : MzMenuController
{
    public enum StatusView
    {
        Normal,
        Ready,
    }
    /// <summary>
    /// Shape of the view reply parsed by MzConverter. usable_item is the parent id that is looked
    /// up to find the item that can stand in for a missing turn.
    /// </summary>
    public class ViewViemDeResult
    {
        public string current_room { get; set; }
        public int room_completed { get; set; }
        public PartyFriendResult current_player_help { get; set; }
        public List<FriendHelperResult> friends { get; set; }
        public List<FriendHelperResult> helpers { get; set; }
        public int turn_party { get; set; }
        public int turn_buy_party { get; set; }
        public int turn { get; set; }
        public double point { get; set; }
        public string usable_item { get; set; }
    }

    public static ViemDeMenuController StaticScript;
    public GameObject LblBossName;
    public GameObject LblTurnRemain;
    public GameObject LblPoint;
    public GameObject BossScroll;
    public GameObject BossObjectPrefab;
    public Transform ItemRewardObj;
    public Transform GridItem;
    public GameObject GroupNormal;
    public GameObject GroupActive;
    public GameObject Player1;
    public GameObject Player2;

    string viemdeId { get { return _result.usable_item; } }
    /// <summary>
    /// Returns 0 when _result is null; otherwise it returns the number of rooms cleared.
    /// </summary>
    public int levelSuccess { get { if (_result == null){return 0;} return _result.room_completed; } }

    List<GameObject> listBoss = new List<GameObject>();
    List<Transform> listItemReward = new List<Transform>();
    /// <summary>
    /// Spacing of the boss icons along the scroll. It also sets the shrink range in Update (1.5 ×
    /// 160 = 240).
    /// </summary>
    float rangePerBoss = 160f;
    bool isInit;
    /// <summary>
    /// Set only when the user picks helpers through the popup; it tells StartBattleViemDe to post
    /// the new pair before the battle.
    /// </summary>
    bool ReChooseFriend;

    /// <summary>
    /// Starts as a new record, so it is non-null before any boss is selected.
    /// </summary>
    PartyTowerData _lastBossPick = new PartyTowerData();
    ViewViemDeResult _result = new ViewViemDeResult();

    private StatusView _sttView;
    /// <summary>
    /// Setting the status also toggles GroupNormal and GroupActive, so only the group that matches
    /// the status is visible.
    /// </summary>
    public StatusView _SttView
    {
        get
        {
            return _sttView;
        }
        set
        {
            _sttView = value;
            GroupNormal.SetActive(_sttView == StatusView.Normal);
            GroupActive.SetActive(_sttView == StatusView.Ready);
        }
    }

    void Start()
    {
    }

    void Awake()
    {
        StaticScript = this;
    }

    /// <summary>
    /// The isInit guard runs the one-time setup once, but ReChooseFriend is cleared on every call,
    /// so each opening starts with no pending helper change.
    /// </summary>
    void InitData()
    {
        if (!isInit)
        {
            if (StaticScript == null)
            {
                StaticScript = this;
            }
            BossObjectPrefab.name = "00";
            isInit = true;
        }
        ReChooseFriend = false;
    }

    /// <summary>
    /// Scales each boss icon by its distance from the scroll centre, taken as icon x plus scroll x.
    /// An offset of 0 keeps full size, and 240 or more gives half size; for example, an offset of
    /// 120 gives 1 − 120/480 = 0.75.
    /// </summary>
    void Update()
    {
        if (listBoss != null && listBoss.Count > 0)
        {
            for (int i = 0; i < listBoss.Count; ++i)
            {
                float _bossOffset = listBoss[i].transform.localPosition.x + BossScroll.transform.localPosition.x;
                if (Mathf.Abs(_bossOffset) >= rangePerBoss * 1.5f)
                {
                    ReduceScaleBossIcon(listBoss[i], 0.5f);
                }
                else
                {
                    ReduceScaleBossIcon(listBoss[i], Mathf.Abs(_bossOffset) / (480f));
                }
            }
        }
    }

    void ReduceScaleBossIcon(GameObject obj, float scale)
    {
        // Only the first child is scaled, so the icon root keeps its position and scale. The
        // two-argument Vector3 leaves z at 0.
        obj.transform.GetChild(0).localScale = new Vector3(1f - scale, 1f - scale);
    }

    /// <summary>
    /// The status reset and InitData run before the request, so the reply finds a Normal view with
    /// ReChooseFriend cleared.
    /// </summary>
    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);
        _SttView = StatusView.Normal;
        InitData();
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlViemDeView,
            new RequestResponseSuccess(OnGetDataViemDeSuccess)));
    }

    /// <summary>
    /// Builds the boss list first, then fills both helper slots from the server's helpers if at
    /// least two are present.
    /// </summary>
    void OnGetDataViemDeSuccess(string result)
    {
        _result = MzConverter.JsonToObject<ViewViemDeResult>(result);
        ShowListData(GameManager.gameData.party_advanced_config);
        if (_result.helpers != null && _result.helpers.Count > 1)
        {
            List<PartyFriendResult> lsHelpers = new List<PartyFriendResult>();
            for (int i = 0; i < _result.helpers.Count; i++)
            {
                // Copies into PartyFriendResult only the fields the helper slots display;
                // OnChooseHelper uses the first two entries.
                lsHelpers.Add(new PartyFriendResult()
                {
                    pid = _result.helpers[i].pid,
                    code = _result.helpers[i].code,
                    name = _result.helpers[i].name,
                    level = _result.helpers[i].level,
                    meta_power = _result.helpers[i].meta_power,
                });
            }
            // Called directly rather than through OnChooseHelperSuccess, so ReChooseFriend stays
            // false and the server's own helpers are not posted back.
            OnChooseHelper(lsHelpers, null);
        }

        LblTurnRemain.GetComponent<UILabel>().text = GameText.Lbl_TurnRemain + ": " + _result.turn;
        // The [ffff00] prefix is a colour tag for the label, and the point value is appended as
        // is.
        LblPoint.GetComponent<UILabel>().text = "[ffff00]" + _result.point;
    }

    public void OnBtnFriendClick()
    {
        // OnChooseHelperSuccess is the popup's callback, so a pick from this popup marks the
        // helpers as changed; the last argument is passed to the popup as given.
        PopupMenuController.staticScript.PopupChooseFriend.ShowPopup(GameText.LBL_FRIEND, _result.friends, OnChooseHelperSuccess, null, 2);
    }

    public void OnBtnOtherUserClick()
    {

    }

    public void OnBtnShopClick()
    {
        HomeMenuController.staticScript.OpenShopSubMenu(ShopMenu.ViemDe);
    }

    /// <summary>
    /// Clears every boss's selection before selecting the tapped one, so only one stays selected.
    /// The stored data is what OnBtnStartBattle checks and what the battle request sends.
    /// </summary>
    public void OnSelectBoss(GameObject bossObj)
    {
        for (int i = 0; i < listBoss.Count; i++)
        {
            listBoss[i].GetComponent<ViemDeItemLevelDetail>().ClearSelect();
        }
        bossObj.GetComponent<ViemDeItemLevelDetail>().Select();
        DisplayNameBoss(bossObj.GetComponent<ViemDeItemLevelDetail>()._data);
        ShowRewardBoss(bossObj.GetComponent<ViemDeItemLevelDetail>()._data);
        _lastBossPick = bossObj.GetComponent<ViemDeItemLevelDetail>()._data;
    }

    void DisplayNameBoss(PartyTowerData data)
    {
        CharacterScript boss = GameManager.gameData.GetMobById(data.boss_id);
        LblBossName.GetComponent<UILabel>().text = "[ffff00]" + boss.name + "[-]";
    }

    /// <summary>
    /// Rooms already cleared (index ≤ room_completed) show the repeat reward, and the others show
    /// the first-clear reward; for example, with 3 cleared, index 3 shows reward and index 4 shows
    /// reward_first_complete.
    /// </summary>
    void ShowRewardBoss(PartyTowerData data)
    {
        RewardScript rw;
        if (_result.room_completed >= data.index)
        {
            rw = data.reward;
        }
        else
        {
            rw = data.reward_first_complete;
        }
        List<ItemScript> list_item_rw = rw.listItemShow;
        for (int i = 0; i < list_item_rw.Count; i++)
        {
            Transform item = GetItemRewardByIndex(i);
            item.gameObject.SetActive(true);
            item.GetComponent<ItemObjectScript>().LoadItem(list_item_rw[i], true);
        }
        // Hides pooled slots left over from a boss with more rewards; for example, 5 slots and 3
        // items hide slots 3 and 4.
        if (list_item_rw.Count < listItemReward.Count)
        {
            for (int i = list_item_rw.Count; i < listItemReward.Count; i++)
            {
                listItemReward[i].gameObject.SetActive(false);
            }
        }
        // Repositions the table so it rearranges the slots after some were shown or hidden.
        GridItem.GetComponent<UITable>().Reposition();
    }

    /// <summary>
    /// Pools reward slots: an index past the list creates a new copy of ItemRewardObj under
    /// GridItem with its scale, and an existing slot is reused.
    /// </summary>
    Transform GetItemRewardByIndex(int index)
    {
        if (index >= listItemReward.Count)
        {
            Transform top = GameObject.Instantiate(ItemRewardObj) as Transform;
            top.SetParent(GridItem);
            top.localScale = ItemRewardObj.localScale;
            listItemReward.Add(top);
            return top;
        }
        else
        {
            return listItemReward[index];
        }
    }

    public void OnBtnDoiTroGiupClick()
    {
        _SttView = StatusView.Normal;
    }

    /// <summary>
    /// Acts only in the Ready view, that is, after two helpers are loaded. A room more than one
    /// past the last cleared is refused; with 3 cleared, rooms up to index 4 may start. With no
    /// turns left, it offers an owned item if one has quantity, otherwise a coin purchase.
    /// </summary>
    public void OnBtnStartBattle()
    {
        if (_SttView == StatusView.Ready)
        {
            if (_lastBossPick.index > _result.room_completed + 1)
            {
                SystemManager.staticScript.DialogMessage.ShowMessage(GameText.VD_UnlockFirst);
            }
            else
            {
                if (_result.turn <= 0)
                {
                    ItemScript item_using = GameManager.playerUser.GetItemByParentId(viemdeId);
                    ItemData itemData = GameManager.gameData.GetItemData(viemdeId);
                    if (item_using == null || item_using.quantity <= 0)
                    {
                        // The purchase confirmation appears only when CheckingEnoughCoin passes.
                        if (HomeMenuController.staticScript.CheckingEnoughCoin(GameManager.gameData.prices.turn_party_advanced))
                        {
                            SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.VD_ConfirmBuyTurn, GameManager.gameData.prices.turn_party_advanced), GameText.VD_Remind, OnClickOkBuy);
                        }
                    }
                    else
                    {
                        string lbl_warning = string.Format(GameText.VD_OutOfTurn, itemData.name, item_using.quantity);
                        SystemManager.staticScript.ConfirmMessage.ShowMessage(lbl_warning, GameText.VD_Remind, OnClickOkUsingViemDeLenh);
                    }
                }
                else
                {
                    StartBattleViemDe();
                }
            }
        }
    }

    /// <summary>
    /// Applies the coin deduction locally through a CoinChange, with remain taken as the current
    /// coin minus the price, and then starts the battle.
    /// </summary>
    void OnClickOkBuy()
    {
        CoinChange cc = new CoinChange();
        cc.change = -GameManager.gameData.prices.turn_party_advanced;
        cc.remain = GameManager.playerUser.player.coin - GameManager.gameData.prices.turn_party_advanced;
        GameManager.playerUser.SetCoinChange(cc);
        StartBattleViemDe();
    }

    /// <summary>
    /// Looks the item up again when the user confirms, asks the server to use one unit, and
    /// UseItemSuccess then continues to the battle.
    /// </summary>
    void OnClickOkUsingViemDeLenh()
    {
        ItemScript item_using = GameManager.playerUser.GetItemByParentId(viemdeId);
        if (item_using != null)
        {
            JSONObject json_item_use = new JSONObject();
            json_item_use.AddField("item_id", item_using.id);
            json_item_use.AddField("quantity", 1);
            StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlUseItem, json_item_use.ToString(),
                new RequestResponseSuccess(UseItemSuccess)));
        }
        else
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.VD_ItemNotFound);
        }
    }

    /// <summary>
    /// Applies the use-item reply in order: rewards, turn_boss, then the non-null bonus fields. It
    /// then takes one unit from the local inventory and starts the battle.
    /// </summary>
    void UseItemSuccess(string result)
    {
        InventoryMenuController.UsingItemResponse _response =
            MzConverter.JsonToObject<InventoryMenuController.UsingItemResponse>(result);
        if (!MzUtilities.IsNullOrEmpty(_response.rewards))
        {
            for (int i = 0; i < _response.rewards.Count; i++)
            {
                GameManager.playerUser.AddReward(_response.rewards[i]);
            }
        }
        if (_response.reward != null)
        {
            GameManager.playerUser.AddReward(_response.reward);
            PopupMenuController.staticScript.PopupReward.ShowPopup(_response.reward);
        }

        GameManager.playerUser.player.turn_boss += _response.turn_boss_added;
        HudController.staticScript.RefreshTurnBoss();

        // Creates the bonus holder on first use so the assignments below have a target.
        if (GameManager.playerUser.playerBonusItem == null)
        {
            GameManager.playerUser.playerBonusItem = new PlayerTimeBonus();
        }
        // Only non-null bonus values overwrite, so any field the reply omits keeps its previous
        // value.
        if (_response.bonus.exp != null)
        {
            GameManager.playerUser.playerBonusItem.exp = _response.bonus.exp;
        }
        if (_response.bonus.silver != null)
        {
            GameManager.playerUser.playerBonusItem.silver = _response.bonus.silver;
        }
        if (_response.bonus.lucky != null)
        {
            GameManager.playerUser.playerBonusItem.lucky = _response.bonus.lucky;
        }
        if (_response.bonus.exp_skill != null)
        {
            GameManager.playerUser.playerBonusItem.exp_skill = _response.bonus.exp_skill;
        }

        ItemScript item_using = GameManager.playerUser.GetItemByParentId(viemdeId);
        GameManager.playerUser.UsingItem(item_using, 1);

        StartBattleViemDe();
    }

    /// <summary>
    /// Posts the two displayed helpers' pids only when the user changed them. Otherwise it goes
    /// straight to the battle request with an empty result.
    /// </summary>
    void StartBattleViemDe()
    {
        if (ReChooseFriend)
        {
            List<string> lsPid = new List<string>();
            lsPid.Add(Player1.GetComponent<PartyFriendHelpObjectt>().partyFriendDetail.pid);
            lsPid.Add(Player2.GetComponent<PartyFriendHelpObjectt>().partyFriendDetail.pid);
            // Wraps the serialized pid list in a helpers field to form the request body.
            var json = "{\"helpers\":" + MzConverter.ToJson(lsPid) + "}";
            StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlViemDeChooseFriend,
                json, new RequestResponseSuccess(OnRequestChooseFriendSuccess)));
        }
        else
        {
            OnRequestChooseFriendSuccess(string.Empty);
        }
    }

    /// <summary>
    /// Ignores its argument and builds the battle request by string concatenation from the last
    /// picked boss: map_id is its id, mob_ids holds its boss_id, and mode is PARTY.
    /// WaitForResendBattle also calls this to retry.
    /// </summary>
    void OnRequestChooseFriendSuccess(string result)
    {
        var json = "{\"map_id\":\"" + _lastBossPick.id + "\",\"mob_ids\":[\"" + _lastBossPick.boss_id + "\"],\"mode\":\"PARTY\"}";
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlViemDeBattleResult, json, new RequestResponseSuccess(OnRequestBattleSuccess)));
    }

    void OnRequestBattleSuccess(string result)
    {
        BattleFinishResult battleResult = MzConverter.JsonToObject<BattleFinishResult>(result);
        // A reply without a battle goes to the retry path instead of opening the battle screen.
        if (battleResult != null && battleResult.battle != null)
        {
            BattleViemDeController.StaticScript.ShowBattleViemDe(battleResult);

            HomeMenuController.staticScript.OnClickCloseMenu();
            HomeMenuController.staticScript.OnClickCloseMenu();
            HudController.staticScript.OnClickBtnBattleHome();
        }
        else
        {
            StartCoroutine(WaitForResendBattle());
        }
    }

    /// <summary>
    /// Each failed reply schedules another battle request 4 seconds later, reusing _lastBossPick.
    /// </summary>
    IEnumerator WaitForResendBattle()
    {
        yield return new WaitForSeconds(4f);
        OnRequestChooseFriendSuccess(string.Empty);
    }

    /// <summary>
    /// Marks the helper pair as chosen by the user so StartBattleViemDe posts it.
    /// </summary>
    void OnChooseHelperSuccess(object sender, object data)
    {
        ReChooseFriend = true;
        OnChooseHelper(sender, data);
    }

    /// <summary>
    /// Expects sender to be a List&lt;PartyFriendResult&gt; with at least two entries. It loads the
    /// first two into the slots, switches to Ready and closes the choose-friend popup.
    /// </summary>
    void OnChooseHelper(object sender, object data)
    {
        _SttView = StatusView.Ready;
        var listFriend = (List<PartyFriendResult>)sender;
        Player1.GetComponent<PartyFriendHelpObjectt>().LoadItemInScroll(listFriend[0]);
        Player2.GetComponent<PartyFriendHelpObjectt>().LoadItemInScroll(listFriend[1]);
        PopupMenuController.staticScript.PopupChooseFriend.ClosePopup();
    }

    /// <summary>
    /// Sorts the config by index in place, then shows bosses up to room_completed + 1. The flag is
    /// set at i == room_completed, and the loop breaks on the next boss after showing it; with
    /// room_completed 2, bosses 0 to 3 are shown. The boss matching current_room is centred once
    /// its frame ends.
    /// </summary>
    void ShowListData(List<PartyTowerData> listTower)
    {
        Comparison<PartyTowerData> comparison = new Comparison<PartyTowerData>(CompareViemDeBoss);
        listTower.Sort(comparison);
        bool ketThucVongDinhThanh = false;
        for (int i = 0; i < listTower.Count; i++)
        {
            GameObject boss = GetBossByIndex(i);
            boss.SetActive(true);
            boss.GetComponent<ViemDeItemLevelDetail>().LoadLevelDetail(listTower[i]);
            if (listTower[i].id.Equals(_result.current_room))
            {
                StartCoroutine(CenterOnLoad(boss));
            }
            if (ketThucVongDinhThanh)
            {
                break;
            }
            if (_result.room_completed == i)
            {
                ketThucVongDinhThanh = true;
            }
        }
    }

    int CompareViemDeBoss(PartyTowerData p1, PartyTowerData p2)
    {
        return p1.index.CompareTo(p2.index);
    }

    /// <summary>
    /// Waits for the end of the frame before centring the boss and then runs its button's onClick
    /// delegates.
    /// </summary>
    IEnumerator CenterOnLoad(GameObject obj)
    {
        yield return new WaitForEndOfFrame();
        obj.GetComponent<UICenterOnClick>().OnClick();
        EventDelegate.Execute(obj.GetComponent<UIButton>().onClick);
    }

    /// <summary>
    /// Pools boss icons. A new icon is placed at index × 160 along the scroll and named with two
    /// digits; for example, index 3 sits at x = 480 and is named "03".
    /// </summary>
    GameObject GetBossByIndex(int index)
    {
        if (index >= listBoss.Count)
        {
            GameObject top = GameObject.Instantiate(BossObjectPrefab) as GameObject;
            top.transform.parent = BossScroll.transform;
            top.transform.localScale = new Vector3(1, 1, 1);
            top.transform.localPosition = new Vector3(index * rangePerBoss, 0, 0);
            top.name = index.ToString("00");
            listBoss.Add(top);
            return top;
        }
        else
        {
            return listBoss[index];
        }
    }
}
