/*
 * Displays one group card on the main screen with its level range, silver price and a join button
 * that reports the card's Group number to the main menu.
 */
using UnityEngine;


public class TongKimMainGroupDetail : MonoBehaviour
{
    public int Group;
    public GameObject LblTitle;
    public GameObject LblQuantity;
    public GameObject LevelRequired;
    public GameObject BtnJoin;
    InfoTongKimConfigDetail config = new InfoTongKimConfigDetail();
    private TKStatusMain _sttMain = TKStatusMain.Waiting;

    public TKStatusMain SttMain
    {
        get
        {
            return _sttMain;
        }
        set
        {
            _sttMain = value;
            // The join button and price are visible only in the Ready state.
            bool show = (value == TKStatusMain.Ready);
            BtnJoin.SetActive(show);
            LblQuantity.SetActive(show);
        }
    }


    public void LoadDataGroup(TKStatusMain stt, InfoTongKimConfigDetail _config)
    {
        config = _config;
        LevelRequired.GetComponent<UILabel>().text = config.range_level[0] + "-" + config.range_level[1];
        LblTitle.GetComponent<UILabel>().text = config.name;
        LblQuantity.GetComponent<UILabel>().text = (MzConverter.SafeConvertStringToInt(config.price_silver)).ToString("#,0");
        // Joining needs a level inside range_level, both ends included, and at least Price silver;
        // e.g. with a range of 20 to 40, level 41 disables the button.
        bool enableButton = !(GameManager.playerUser.mainChar.level > config.range_level[1] || GameManager.playerUser.mainChar.level < config.range_level[0] || GameManager.playerUser.player.silver < config.Price);
        BtnJoin.GetComponent<UIButton>().isEnabled = enableButton;
        SttMain = stt;
    }

    public void OnBtnJoinGroupClick()
    {
        TongKimMainMenu.staticScript.JoinGroup(Group);
    }
}
