/*
 * Shows the PvP intro screen and the result screen from one GameObject, switching between them
 * through SttPopup. The intro plays an animation, waits for its length, closes itself and then
 * calls the stored callback. The result screen marks both players as winner or loser, shows the
 * rank change, and shows a share button only when a battle id was given. Sharing asks for a
 * message in an input popup, strips quotes and backslashes, posts it with the stored battle id,
 * and closes the popup on success or failure. Each show disables the camera viewport, and
 * ClosePopup enables it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupPvpController : MonoBehaviour
{
    public enum StatusPopup { StartMenu, FinishMenu }

    private string battleId = string.Empty;

    public GameObject StartMenu;
    public GameObject FinishMenu;

    public GameObject Player1Start;
    public GameObject Player2Start;

    public GameObject Player1Finish;
    public GameObject Player2Finish;

    public GameObject LblRankFinish;
    public GameObject BtnKhoe;

    private event OnBossHkRespon onRespon;
    private StatusPopup _sttPopup;

    /// <summary>
    /// The setter keeps exactly one of the two menus active, matching the chosen status.
    /// </summary>
    private StatusPopup SttPopup
    {
        get { return _sttPopup; }
        set
        {
            _sttPopup = value;
            StartMenu.SetActive(_sttPopup == StatusPopup.StartMenu);
            FinishMenu.SetActive(_sttPopup == StatusPopup.FinishMenu);
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowPopupStartBattle(BattlePlayerDetail player1, BattlePlayerDetail player2, OnBossHkRespon onRes = null)
    {
        // The callback is stored before the coroutine starts, because WaitForCloseStart reads it
        // once the animation ends.
        onRespon = onRes;
        SttPopup = StatusPopup.StartMenu;
        ShowInfoCharacter(Player1Start, player1);
        ShowInfoCharacter(Player2Start, player2);
        gameObject.SetActive(true);
        GetComponent<Animation>().Play("EffectStartPvp");
        StartCoroutine(WaitForCloseStart());
        CameraManager.staticScript.DisableViewPort();
    }

    IEnumerator WaitForCloseStart()
    {
        // Waits for the length of the EffectStartPvp clip, so the popup closes as the intro
        // animation finishes.
        yield return new WaitForSeconds(GetComponent<Animation>().GetComponent<Animation>()["EffectStartPvp"].length);
        ClosePopup();

        if (onRespon != null)
        {
            onRespon(null, null);
        }
    }

    public void ClosePopup()
    {
        gameObject.SetActive(false);
        CameraManager.staticScript.EnableViewPort();
    }

    void ShowInfoCharacter(GameObject playerObj, BattlePlayerDetail player)
    {
        // The last character flagged is_main wins. When none is flagged, the first character is
        // used, which needs the list to have at least one entry.
        string code = string.Empty;
        for (int i = 0; i < player.characters.Count; i++)
        {
            if (player.characters[i].is_main)
                code = player.characters[i].characterData.code;
        }
        if (string.IsNullOrEmpty(code))
            code = player.characters[0].characterData.code;

        AtlasManager.LoadSprite(playerObj.transform.Find("SpCharacter").gameObject, Common.StrClassCreateThumb(code));
        playerObj.transform.Find("SpCharacter").GetComponent<UISprite>().MakePixelPerfect();
        playerObj.transform.Find("InfoHero/LblName").GetComponent<UILabel>().text = player.name;
        var metaPower = player.meta_power;
        // A meta_power below 1 is replaced with the first character's numMetaPower. The label then
        // shows the value with no decimal places.
        if (metaPower < 1)
        {
            metaPower = player.characters[0].numMetaPower;
        }
        playerObj.transform.Find("InfoHero/LblForge").GetComponent<UILabel>().text = GameText.METAPOWER + ": [ffff00]" + metaPower.ToString("0");
    }

    public void ShowPopupFinishBattle(BattlePlayerDetail player1, BattlePlayerDetail player2, string idWinner, int rankChange, string battleId)
    {
        SttPopup = StatusPopup.FinishMenu;
        transform.Find("Blur").GetComponent<UISprite>().color = new Color(0f, 0f, 0f, 0.58f);
        // Player 1 is marked the winner only when its id equals idWinner. In every other case,
        // including no match at all, player 2 is marked the winner.
        var imp1 = player1.id.Equals(idWinner);
        ShowInfoCharacterFinish(Player1Finish, player1, imp1);
        ShowInfoCharacterFinish(Player2Finish, player2, !imp1);

        if (rankChange != 0)
        {
            // A change of -3 shows a red "-3" and a change of 5 shows a green "+5". Zero takes the
            // else branch and leaves the label empty.
            LblRankFinish.GetComponent<UILabel>().text = GameText.Pvp_Rank + ": " + (rankChange <= 0 ? "[ff0000]-" : "[00ff00]+") + Mathf.Abs(rankChange);
        }
        else
        {
            LblRankFinish.GetComponent<UILabel>().text = string.Empty;
        }
        gameObject.SetActive(true);
        // The stored id is sent by OnClickOk. An empty or null id hides the share button.
        this.battleId = battleId;
        BtnKhoe.SetActive(!string.IsNullOrEmpty(battleId));
        CameraManager.staticScript.DisableViewPort();
    }

    void ShowInfoCharacterFinish(GameObject playerObj, BattlePlayerDetail player, bool win)
    {
        string code = string.Empty;
        for (int i = 0; i < player.characters.Count; i++)
        {
            if (player.characters[i].is_main)
                code = player.characters[i].characterData.code;
        }
        if (string.IsNullOrEmpty(code))
            code = player.characters[0].characterData.code;

        var avatar = playerObj.transform.Find("Avatar");
        AtlasManager.LoadSprite(avatar.Find("Icon").gameObject, Common.StrAvatar(code));
        // The level comes from the first character, not from the main character chosen above.
        avatar.Find("LblLevel").GetComponent<UILabel>().text = player.characters[0].level.ToString();
        playerObj.transform.Find("LblName").GetComponent<UILabel>().text = player.name;
        var metaPower = player.meta_power;
        if (metaPower < 1)
        {
            metaPower = player.characters[0].numMetaPower;
        }
        playerObj.transform.Find("LblForge").GetComponent<UILabel>().text = GameText.METAPOWER + ": [ffff00]" + metaPower.ToString("0");

        AtlasManager.LoadSprite(playerObj.transform.Find("SpWinner").gameObject, win ? "pvp_win" : "pvp_lose");
        playerObj.transform.Find("SpWinner").GetComponent<UISprite>().MakePixelPerfect();
    }

    public void OnBtnKhoeClick()
    {
        PopupMenuController.staticScript.PopInputString.ShowPopup(OnClickOk, string.Empty, string.Empty, string.Empty, string.Empty);
    }

    void OnClickOk(string str)
    {
        // Double quotes and backslashes are removed from the message before it goes into the JSON
        // body.
        str = str.Replace("\"", string.Empty);
        str = str.Replace("\\", string.Empty);
        var js = new JSONObject();
        js.AddField("battle_id", battleId);
        js.AddField("message", str);
        // The request runs as a coroutine on this component, and both result handlers close the
        // popup.
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlShareBattlePvp, js.ToString(), OnRequestSuccess, OnRequestFail));
    }

    void OnRequestSuccess(string result)
    {
        ClosePopup();
    }

    void OnRequestFail(RequestResult result)
    {
        ClosePopup();
    }
}
