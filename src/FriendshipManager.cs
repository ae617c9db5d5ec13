/*
 * Drives the invite-code menu, which has four tabbed panels: rewards, the player's own code,
 * entering another player's code, and the list of invited friends. EnableMenu records the
 * requested tab and fetches the server view, and only when that response arrives does assigning
 * Type show the matching panel and rebuild its list. Every panel reads the one cached ViewResult,
 * which later responses update locally (claimed milestones, received code) without a new fetch. On
 * close, the number of claimable milestone rewards is sent to the notification badge.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendshipManager : MzMenuController
{

    /// <summary>
    /// The Type setter uses these numeric values as indexes into listButton, so the enum order must
    /// match the order of the tab toggles.
    /// </summary>
    public enum TypeMenu
    {
        Reward,
        Code,
        InputCode,
        Friendship
    }
    public List<GameObject> listButton;
    public GameObject RewardMenu, CodeMenu, InputCodeMenu, FriendshipMenu;
    public GameObject LblMyCode;
    public GameObject InputCode, BtnSendCode, BtnPaste;
    public GameObject LblInputCodeSuccess, LblLevelRequired;

    private TypeMenu _type;

    public TypeMenu Type
    {
        get { return _type; }
        // Assigning Type, even to the value it already has, re-runs the panel toggling and the
        // reloads; the Code panel has no reload because its label is set when the view response
        // arrives.
        set
        {
            _type = value;
            RewardMenu.SetActive(_type == TypeMenu.Reward);
            CodeMenu.SetActive(_type == TypeMenu.Code);
            InputCodeMenu.SetActive(_type == TypeMenu.InputCode);
            FriendshipMenu.SetActive(_type == TypeMenu.Friendship);

            if (_type == TypeMenu.Reward)
            {
                ReloadMenuReward();
            }
            if (_type == TypeMenu.InputCode)
            {
                ReloadMenuInputCode();
            }
            if (_type == TypeMenu.Friendship)
            {
                ReloadMenuFriendship();
            }
            listButton[(int)_type].GetComponent<UIToggle>().value = true;
        }
    }

    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);
        // This writes the field, not the property, so no panel changes until OnRequestViewSuccess
        // applies it again.
        _type = (TypeMenu)subMenu;
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlFriendshipView, OnRequestViewSuccess));
    }

    private class ViewResult
    {
        public string code { get; set; }
        public bool received_code { get; set; }

        public List<PartyFriendResult> mem_invited { get; set; }
        public List<int> milestone_received { get; set; }
        /// <summary>
        /// The list is rebuilt on every read. Configured milestone entries come first, each marked
        /// rewarded if its milestone appears in milestone_received and given the invited count;
        /// then comes one VIP entry per reward_vip item, numbered 1, 2, 3 and so on. The milestone
        /// entries are the config objects themselves, so these flags are written onto the shared
        /// config data. It returns an empty list when no invite config is loaded.
        /// </summary>
        public List<FriendshipDetailData> ListRewardData
        {
            get
            {
                List<FriendshipDetailData> _list = new List<FriendshipDetailData>();
                if (GameManager.gameData.code_invite_config == null)
                    return _list;
                for (int i = 0; i < GameManager.gameData.code_invite_config.reward_milestone.Count; i++)
                {
                    _list.Add(GameManager.gameData.code_invite_config.reward_milestone[i]);
                    bool is_rewarded = false;
                    if (milestone_received != null)
                    {
                        for (int j = 0; j < milestone_received.Count; j++)
                        {
                            if (milestone_received[j] == _list[i].milestone)
                            {
                                is_rewarded = true;
                                break;
                            }
                        }
                    }
                    _list[i].is_rewarded = is_rewarded;
                    if (mem_invited != null)
                        _list[i].countMem = mem_invited.Count;
                }
                for (int j = 0; j < GameManager.gameData.code_invite_config.reward_vip.Count; j++)
                {
                    // VIP entries keep countMem at 0 and is_rewarded false, so their canAccept is
                    // always 2 and they never count as claimable.
                    _list.Add(new FriendshipDetailData() { reward = GameManager.gameData.code_invite_config.reward_vip[j], isVip = true, milestone = j + 1});
                }
                return _list;
            }
        }
    }
    private ViewResult _result = new ViewResult();

    private void OnRequestViewSuccess(string result)
    {
        print(result);
        _result = result.JsonToObject<ViewResult>();
        LblMyCode.GetComponent<UILabel>().text = _result.code;
        // Assigning the stored tab again runs the setter, which shows the tab chosen in EnableMenu
        // now that the data has arrived.
        Type = _type;
    }

    public override void DisableMenu()
    {
        base.DisableMenu();
        if (_result != null)
        {
            // Counts the entries whose canAccept is 0. For example, with milestones 1 and 3,
            // milestone 1 already received and 2 friends invited, entry 1 gives 1 and entry 3
            // gives 2 (2 < 3), so the badge count is 0.
            int countNotification = 0;
            for (int i = 0; i < _result.ListRewardData.Count; i++)
            {
                if (_result.ListRewardData[i].canAccept == 0)
                    countNotification++;
            }
            NotificationController.staticScript.SetNotif(VLNotificationType.CODE_FRIEND, countNotification);
        }
    }

    private int _milestone = -1;

    public void OnBtnAcceptRewardClick(GameObject obj)
    {
        // The milestone is kept in a field because the success callback needs it to mark the claim
        // locally.
        _milestone = obj.GetComponent<FriendshipRewardItemDetail>()._data.milestone;
        JSONObject js = new JSONObject();
        js.AddField("milestone", _milestone);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlFriendshipAcceptReward, js.ToString(), OnRequestAcceptRewardSuccess));
    }

    private void OnRequestAcceptRewardSuccess(string result)
    {
        // Adding the claimed milestone locally makes the rebuilt list show it as rewarded without
        // another view request.
        if (_result.milestone_received == null)
            _result.milestone_received = new List<int>();
        _result.milestone_received.Add(_milestone);
        RewardScript reward = result.JsonToObject<RewardScript>();
        GameManager.playerUser.AddReward(reward);
        PopupMenuController.staticScript.PopupReward.ShowPopup(reward);
        ReloadMenuReward();
    }

    public void OnBtnOkInputCodeClick()
    {
        string code = InputCode.GetComponent<UIInput>().value;
        // Input made only of whitespace trims to empty, and nothing is sent.
        code = code.Trim();
        if (string.IsNullOrEmpty(code))
            return;
        JSONObject js = new JSONObject();
        js.AddField("code", code);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlFriendshipCode, js.ToString(), OnRequestSendCodeSuccess));
    }

    public void OnBtnCopyClick()
    {
        ClipboardHelper.clipBoard = _result.code;
    }
    public void OnBtnPasteClick()
    {
        InputCode.GetComponent<UIInput>().value = ClipboardHelper.clipBoard;
    }

    private void OnRequestSendCodeSuccess(string result)
    {
        RewardScript reward = result.JsonToObject<RewardScript>();
        GameManager.playerUser.AddReward(reward);
        PopupMenuController.staticScript.PopupReward.ShowPopup(reward);
        // Marking the code as received locally makes ReloadMenuInputCode lock the input from now
        // on.
        _result.received_code = true;
        ReloadMenuInputCode();
    }

    public void OnBtnHelpClick()
    {
        PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType(HelpsDetail.TypeHelp.CODE_FRIEND));
    }

    public void OnBtnCloseClick()
    {
        HomeMenuController.staticScript.OnClickCloseMenu();
    }
    public void OnBtnRewardClick()
    {
        Type = TypeMenu.Reward;
    }

    public void OnBtnCodeClick()
    {
        Type = TypeMenu.Code;
    }

    public void OnBtnInputCodeClick()
    {
        Type = TypeMenu.InputCode;
    }

    public void OnBtnFriendshipClick()
    {
        Type = TypeMenu.Friendship;
    }

    private void ReloadMenuReward()
    {
        RewardMenu.GetComponent<InfiniteScroll>().LoadInfiniteScroll(_result.ListRewardData);
    }

    private void ReloadMenuFriendship()
    {
        // A missing invited list is replaced with an empty one, so the scroll gets a source that
        // is not null.
        if (_result.mem_invited == null)
            _result.mem_invited = new List<PartyFriendResult>();
        FriendshipMenu.GetComponent<InfiniteScroll>().LoadInfiniteScroll(_result.mem_invited);
    }

    private void ReloadMenuInputCode()
    {
        bool enable = true;
        LblInputCodeSuccess.SetActive(false);
        LblLevelRequired.SetActive(false);
        // The input, send and paste controls are hidden once a code has been received, or when the
        // main character's level is above min_level. The message shows min_level + 1: for example,
        // with min_level 10, a level 11 character cannot enter a code and sees 11 in the text.
        if (_result.received_code)
        {
            enable = false;
            InputCode.GetComponent<UIInput>().value = GameText.IVT_FRIEND_ENTERCODE;
            LblInputCodeSuccess.SetActive(true);
        }
        else if (GameManager.playerUser.mainChar.level > GameManager.gameData.code_invite_config.min_level)
        {
            enable = false;
            InputCode.GetComponent<UIInput>().value = string.Format(GameText.IVT_FRIEND_LevelBelow, GameManager.gameData.code_invite_config.min_level + 1);
            LblLevelRequired.GetComponent<UILabel>().text = string.Format(GameText.IVT_FRIEND_LevelBelow, GameManager.gameData.code_invite_config.min_level + 1);
            LblLevelRequired.SetActive(true);
        }
        InputCode.SetActive(enable);
        BtnSendCode.SetActive(enable);
        BtnPaste.SetActive(enable);
    }
}
