/*
 * Displays the player's profile: name, avatar, level, VIP icon, server, account, class, title,
 * clan lines, experience bar and active bonus timers. It also opens the popups that change the
 * name, title, class or VIP. ShowPopup draws the cached data at once, then requests fresh player
 * info and redraws when it arrives. While an exp, silver or lucky bonus is active, Update
 * refreshes the bonus lines about once a second. Name and title changes come back through
 * callbacks that update GameManager.playerUser.player and call ViewPlayerInfo again.
 */
using UnityEngine;
using System.Text;

public class PopupPlayerInfoController : MzPopupController
{
    [SerializeField]
    private GameObject Avatar, LblName, LblInfo1, LblInfo2, VipIcon, ExpBar;
    [SerializeField]
    private UIButton BtnChangeName, BtnChangeClass, BtnChangeTitle, BtnVIP;
    private float timeCounting;
    /// <summary>
    /// Kept so the per-second bonus refresh can put the clan buff text back ahead of the timers.
    /// </summary>
    private string ClanBuffDescription = string.Empty;

    private CharacterScript MainChar
    {
        get
        {
            return GameManager.playerUser.mainChar;
        }
    }

    #region Monobehaviour
    void Update()
    {
        // The leftover fraction is kept: after a 1.3 s frame, timeCounting goes 1.3 to 0.3, so
        // refreshes don't drift.
        if (NeedUpdateTimeBonus())
        {
            timeCounting += Time.deltaTime;
            if (timeCounting > 1)
            {
                timeCounting -= 1;
                UpdateTimeBonus();
            }
        }
    }

    /// <summary>
    /// Only exp, silver and lucky are checked, so an exp_skill bonus alone does not start the
    /// per-second refresh.
    /// </summary>
    private bool NeedUpdateTimeBonus()
    {
        if(GameManager.playerUser.playerBonusItem != null)
        {
            if(GameManager.playerUser.playerBonusItem.exp != null && GameManager.playerUser.playerBonusItem.exp.hasBonus)
                return true;
            if (GameManager.playerUser.playerBonusItem.silver != null && GameManager.playerUser.playerBonusItem.silver.hasBonus)
                return true;
            if (GameManager.playerUser.playerBonusItem.lucky != null && GameManager.playerUser.playerBonusItem.lucky.hasBonus)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Builds one color-tagged line per active bonus. The format places rate {0}, label {2} and
    /// remaining time {1}, giving for example rate, label, then time in green. The result is
    /// appended after the clan buff text in LblInfo2.
    /// </summary>
    private void UpdateTimeBonus()
    {
        if (GameManager.playerUser.playerBonusItem != null)
        {
            StringBuilder sb = new StringBuilder();
            if (GameManager.playerUser.playerBonusItem.exp != null && GameManager.playerUser.playerBonusItem.exp.hasBonus)
            {
                sb.AppendFormat("[ffff00]{0} {2}[-]: [00ff00]{1}[-]\n",
                    GameManager.playerUser.playerBonusItem.exp.rate, MzConverter.TimeSpanToStringRemain1(GameManager.playerUser.playerBonusItem.exp.timeRemain),
                    GameText.MENUPU_EXP);
            }
            if (GameManager.playerUser.playerBonusItem.silver != null && GameManager.playerUser.playerBonusItem.silver.hasBonus)
            {
                sb.AppendFormat("[ffff00]{0} {2}[-]: [00ff00]{1}[-]\n",
                    GameManager.playerUser.playerBonusItem.silver.rate, MzConverter.TimeSpanToStringRemain1(GameManager.playerUser.playerBonusItem.silver.timeRemain),
                    GameText.MENUPU_SILVER);
            }
            if (GameManager.playerUser.playerBonusItem.lucky != null && GameManager.playerUser.playerBonusItem.lucky.hasBonus)
            {
                sb.AppendFormat("[ffff00]{0} {2}[-]: [00ff00]{1}[-]\n",
                    GameManager.playerUser.playerBonusItem.lucky.rate, MzConverter.TimeSpanToStringRemain1(GameManager.playerUser.playerBonusItem.lucky.timeRemain),
                    GameText.MENUPU_LUCKY);
            }
            // The exp_skill entry is active when its time_remain string parses to a positive
            // number and is shown as a Unix-time remainder, unlike the other entries.
            if (GameManager.playerUser.playerBonusItem.exp_skill != null && MzConverter.SafeConvertStringToLong(GameManager.playerUser.playerBonusItem.exp_skill.time_remain) > 0)
            {
                sb.AppendFormat("[ffff00]{0} {2}[-]: [00ff00]{1}[-]\n",
                    GameManager.playerUser.playerBonusItem.exp_skill.rate, MzConverter.UnixTimeStampToStringRemain(MzConverter.SafeConvertStringToLong(GameManager.playerUser.playerBonusItem.exp_skill.time_remain)),
                    GameText.MENUPU_COMPETENTLY);
            }
            LblInfo2.GetComponent<UILabel>().text = !string.IsNullOrEmpty(ClanBuffDescription) ? ClanBuffDescription + "\n" + sb.ToString() : sb.ToString();
        }
    }

    /// <summary>
    /// Button handlers are wired before the base initialization.
    /// </summary>
    public override void InitPopup()
    {
        EventDelegate.Set(BtnChangeName.onClick, OnClickChangeName);
        EventDelegate.Set(BtnChangeClass.onClick, OnClickChangeClass);
        EventDelegate.Set(BtnChangeTitle.onClick, OnClickChangeTitle);
        EventDelegate.Set(BtnVIP.onClick, OnClickVIP);
        base.InitPopup();
    }
    #endregion

    public void ShowPopup()
    {
        base.OnShowPopup();
        gameObject.SetActive(true);
        // Draws the cached data immediately; GetPlayerInfoSucceed redraws it with server data.
        ViewPlayerInfo();
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlPlayerInfo, GetPlayerInfoSucceed));
    }

    private void GetPlayerInfoSucceed(string result)
    {
        JSONObject data = new JSONObject(result);
        // Replaces the whole player object with the one in the response's "player" field.
        GameManager.playerUser.player = MzConverter.JsonToObject<PlayerScript>(data.GetField("player").ToString());
        ClanBuffDescription = GameManager.playerUser.player.clan_buff.Description;
        // ViewPlayerInfo then calls UpdateTimeBonus, which rewrites this label with the timers
        // when bonus data exists.
        LblInfo2.GetComponent<UILabel>().text = ClanBuffDescription;
        ViewPlayerInfo();
        gameObject.SetActive(true);
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        gameObject.SetActive(false);
    }

    private void ViewPlayerInfo()
    {
        LblName.GetComponent<UILabel>().text = GameManager.playerUser.player.name;
        AtlasManager.LoadSprite(Avatar.transform.Find("Icon").gameObject, Common.StrAvatar(MainChar.characterData.code));
        Avatar.transform.Find("LblLevel").GetComponent<UILabel>().text = MainChar.level.ToString();
        AtlasManager.LoadSprite(VipIcon, Common.StrIconVip((int)GameManager.playerUser.player.vip));

        StringBuilder sb = new StringBuilder();
        sb.AppendFormat(GameText.MENUPU_SERVER + ": [00ff00]{0}[-]\n", ServerManager.currentServer.GetFullServerName);
        sb.AppendFormat(GameText.MENUPU_ACCOUNT + ": [00ff00]{0}[-]\n", ServerManager.username);
        sb.AppendFormat(GameText.MENUPU_CLASS + ": [00ff00]{0}[-]\n", MainChar.characterData.name);
        sb.AppendFormat(GameText.Skl_Level + ": [00ff00]{0}[-]\n", MainChar.level);
        sb.AppendFormat(GameText.MENUPU_NICKNAME + ": {0}\n", "[ffff00]" + GameManager.playerUser.player.achievement_name + "[-]");
        // The guild and office lines appear only when the player has a clan.
        if (!string.IsNullOrEmpty(GameManager.playerUser.player.clan))
        {
            sb.AppendFormat(GameText.MENUPU_GUILD + ": [ff00ff]{0}[-]\n", GameManager.playerUser.player.clan_name);
            sb.AppendFormat(GameText.MENUPU_OFFICE + ": [00ff00]{0}[-]\n", GameManager.playerUser.player.DesClanPosition);
        }

        LblInfo1.GetComponent<UILabel>().text = sb.ToString();
        UpdateTimeBonus();

        // The bar shows progress toward the next level's threshold, exps[level + 1]. For example,
        // exp 250 against 1000 gives 0.25 and the label "250/1000".
        ExpBar.GetComponent<UISlider>().value = (float)MainChar.exp / (float)GameManager.gameData.exps[MainChar.level + 1];
        ExpBar.transform.Find("Label").GetComponent<UILabel>().text = MainChar.exp + "/" + GameManager.gameData.exps[MainChar.level + 1];
    }
    #region Function button
    /// <summary>
    /// Called by the change-name popup with the typed text and posts it as new_name.
    /// </summary>
    private void ChangeName(string name)
    {
        JSONObject js = new JSONObject();
        js.AddField("new_name", name);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlChangeName, js.ToString(), ChangeNameSucceed));
    }

    private void ChangeNameSucceed(string result)
    {
        JSONObject data = new JSONObject(result);
        // The name shown comes from the server's character_name, not from the text the player
        // typed.
        string charName = data.GetField("character_name").str;

        GameManager.playerUser.player.name = charName;
        SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.ChangeNameSuccess, charName));
        ViewPlayerInfo();
    }

    private void OnClickChangeName()
    {
        PopupMenuController.staticScript.PopupChangePlayerName.ShowPopup(ChangeName);
    }

    private void OnClickChangeTitle()
    {
        // Set replaces the brand popup's close listeners, so after a title is saved only
        // ViewPlayerInfo runs, and it shows the new title.
        EventDelegate.Set(PopupMenuController.staticScript.PopupBrand.onClosePopup, ViewPlayerInfo);
        PopupMenuController.staticScript.PopupBrand.ShowPopup();
    }

    private void OnClickVIP()
    {
        // This popup closes before the VIP or class popup opens.
        ClosePopup();
        PopupMenuController.staticScript.PopupVip.ShowPopup(PopupVipController.MenuStatus.Vip);
    }

    private void OnClickChangeClass()
    {
        ClosePopup();
        PopupMenuController.staticScript.PopupChangeClass.ShowPopup();
    }
    #endregion
}
