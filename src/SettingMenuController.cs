/*
 * Fills the settings panel's labels and controls each time it opens, and connects its buttons to
 * the giftcode, fanpage, logout and close actions. Each area is addressed by child index: child 0
 * is the caption and child 1 the button or toggle, so the scene's child order must match. Contact
 * details come from game data, with fixed fallbacks when a field is empty.
 */
using UnityEngine;

public class SettingMenuController : MzMenuController
{
    public UILabel labelTitle;
    public Transform areaGiftcode;
    public Transform areaMusicSFX;
    public Transform areaHelp;
    public Transform areaQuit;
    public Transform areaInfo;
    public PopupGiftcode popupGiftcode;
    public UIButton btnClose;
    /// <summary>
    /// Keeps the button handlers from being registered again. Texts are refreshed on every open,
    /// but handlers are set only on the first.
    /// </summary>
    private bool inited = false;

    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu();
        labelTitle.text = GameText.Title_Setting;
        areaGiftcode.GetChild(0).GetComponent<UILabel>().text = GameText.Setting_VoLamPho;
        areaGiftcode.GetChild(1).GetChild(0).GetComponent<UILabel>().text = GameText.LBL_VIEW;
        areaMusicSFX.GetChild(0).GetComponent<UILabel>().text = GameText.Setting_Sound;
        // The toggle shows the current sound state each time the panel opens.
        areaMusicSFX.GetChild(1).GetComponent<UIToggle>().Set(SoundManager.staticScript.StatusOfSounds);
        areaHelp.GetChild(0).GetComponent<UILabel>().text = GameText.Setting_Fanpage;
        areaHelp.GetChild(1).GetChild(0).GetComponent<UILabel>().text = GameText.LBL_VIEW;
        areaQuit.GetChild(0).GetComponent<UILabel>().text =GameText.LBL_USERNAME +": "+ ServerManager.username;
        areaQuit.GetChild(1).GetChild(0).GetComponent<UILabel>().text = GameText.Lbl_Quit;
        // Falls back to a fixed value when the contact field is null or empty; the line below does
        // the same for email.
        areaInfo.GetChild(0).GetComponent<UILabel>().text = GameText.Setting_HotLine + ": " + (!string.IsNullOrEmpty(GameManager.gameData.contact.phone) ? GameManager.gameData.contact.phone : "19000000");
        areaInfo.GetChild(1).GetComponent<UILabel>().text = GameText.Setting_HotLine + ": " + (!string.IsNullOrEmpty(GameManager.gameData.contact.email) ? GameManager.gameData.contact.email : "support.example");

        if (!inited)
        {
            inited = true;
            EventDelegate.Set(areaGiftcode.GetChild(1).GetComponent<UIButton>().onClick, OnBtnVolopoClick);
            EventDelegate.Set(areaHelp.GetChild(1).GetComponent<UIButton>().onClick, DoneViewHelp);
            EventDelegate.Set(areaQuit.GetChild(1).GetComponent<UIButton>().onClick, DoneQuitGame);
            EventDelegate.Set(btnClose.onClick, HomeMenuController.staticScript.OnClickCloseMenu);
        }
    }

    public void OnBtnVolopoClick()
    {
        // Passes the giftcode button to the parent HomeMenuController as if it were a bottom menu
        // button, so the parent must carry that component.
        transform.parent.GetComponent<HomeMenuController>().OnClickBtnBottomMenu(areaGiftcode.GetChild(1).gameObject);

    }

    public override void DisableMenu()
    {
        base.DisableMenu();
    }

    public void SetMusicSFX(bool enabled)
    {
        SoundManager.staticScript.RemoteSounds(enabled);
    }

    public void DoneQuitGame()
    {
        ServerManager.staticScript.Logout();
    }

    public void DoneViewHelp()
    {
        // Opens the fanpage only when a link is present and links are enabled in game data.
        if (!string.IsNullOrEmpty(GameManager.gameData.contact.fanpage) && GameManager.gameData.contact.link_enable)
            Application.OpenURL(GameManager.gameData.contact.fanpage);
    }
}
