/*
 * Drives the in-battle info panel for a running session: it fills a detail line, side icon and
 * title from a log, shows member counts and points for both sides, and slides the panel open or
 * shut with a tween. ShowPopup(InfoTkLogDetail) wraps the log in a BattleFinishResult and passes
 * it to LoadInfo. LoadInfo stores the log in lastLog, so later result updates can still read its
 * group's max_member.
 */
using System;
using UnityEngine;

public class PopupTongKimInfoBattle : MzPopupController
{
    public GameObject ViewTongKim;
    public GameObject BtnTongKim;
    public GameObject LblTongPoint;
    public GameObject LblKimPoint;
    public GameObject Icon;
    public GameObject LblDetail;
    public GameObject LblTitle;
    /// <summary>
    /// Tracks whether the tweened view is open; OnClickHudTongKim flips it.
    /// </summary>
    private bool showPopup = false;
    InfoTkLogDetail lastLog = new InfoTkLogDetail();

    public override void ClosePopup()
    {
        base.ClosePopup();
        gameObject.SetActive(false);
    }
    public void ShowPopup(InfoTkLogDetail log)
    {
        gameObject.SetActive(true);
        // Collapses the view before the new log is loaded.
        ShowPopup(false);
        BattleFinishResult result = new BattleFinishResult();
        result.log = log;
        LoadInfo(result);
    }

    public void LoadInfo(InfoTkLogDetail log)
    {
        LblDetail.GetComponent<UILabel>().text = string.Format(GameText.Tk_MesResult, log.pk, log.die, log.lien_tram, log.npc, log.point);
        // Case-sensitive: any side value other than exactly "TONG", including "tong", gets the kim
        // sprite.
        AtlasManager.LoadSprite(Icon, !log.side.Equals("TONG") ? "bt_kim" : "bt_tong");
        LblTitle.GetComponent<UILabel>().text = log.NameOfBattleField;
        lastLog = log;
    }

    public void LoadInfo(BattleFinishResult result)
    {
        if (result.log != null)
        {
            LoadInfo(result.log);
        }
        // Counts are shown only when the stored log resolves a config id; otherwise both sides
        // show 0 members and 0 points against the group's max_member. Example: tong 12 of 30 with
        // 450 points renders as "12/30", a line break, then the point label and 450.
        if (lastLog != null && !string.IsNullOrEmpty(lastLog.ConfigId))
        {
            LblTongPoint.GetComponent<UILabel>().text = string.Format("{0}/{1}\n{2}: {3}", result.tong, lastLog.GroupDetail.max_member, GameText.LBL_POINT, result.point_tong);
            LblKimPoint.GetComponent<UILabel>().text = string.Format("{0}/{1}\n{2}: {3}", result.kim, lastLog.GroupDetail.max_member, GameText.LBL_POINT, result.point_kim);
        }
        else
        {
            LblTongPoint.GetComponent<UILabel>().text = string.Format("{0}/{1}\n{2}: {3}", 0, lastLog.GroupDetail.max_member, GameText.LBL_POINT, 0);
            LblKimPoint.GetComponent<UILabel>().text = string.Format("{0}/{1}\n{2}: {3}", 0, lastLog.GroupDetail.max_member, GameText.LBL_POINT, 0);
        }
    }

    public void OnBtnOutClick()
    {
        BattleManager.StaticScript.OnBtnNextBattleClick(null);
    }

    public void OnClickHudTongKim()
    {
        ShowPopup(!showPopup);
    }
    public void ShowPopup(bool isShow)
    {
        showPopup = isShow;
        if (showPopup)
        {
            ViewTongKim.GetComponent<TweenPosition>().PlayForward();
            BtnTongKim.GetComponent<UIButton>().normalSprite = "bt_tongkim_close";
        }
        else
        {
            ViewTongKim.GetComponent<TweenPosition>().PlayReverse();
            BtnTongKim.GetComponent<UIButton>().normalSprite = "bt_tongkim_open";
        }
    }
}
