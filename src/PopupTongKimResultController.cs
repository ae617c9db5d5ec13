/*
 * Fills a results panel with one log's side icon and its pk, die, lien_tram, point and npc counts.
 * ShowResult stores the log and draws it at once. LoadLog only stores it, so the panel keeps its
 * old values until EnableResult runs.
 */
using System;
using UnityEngine;

public class PopupTongKimResultController : MonoBehaviour
{
    public GameObject GroupObj;
    public GameObject Icon;
    public GameObject LblKilled;
    public GameObject LblDie;
    public GameObject LblLienTram;
    public GameObject LblPoint;
    public GameObject LblNpc;

    InfoTkLogDetail _logDisplay = new InfoTkLogDetail();

    public void ShowResult(InfoTkLogDetail log)
    {
        _logDisplay = log;
        EnableResult();
        gameObject.SetActive(true);
    }

    public void OnBtnCloseClick()
    {
        gameObject.SetActive(false);
    }

    public void LoadLog(InfoTkLogDetail log)
    {
        _logDisplay = log;
    }

    public void EnableResult()
    {
        gameObject.SetActive(true);
        GroupObj.SetActive(true);
        // Any side other than exactly "TONG" gets the kim sprite.
        string spriteName = !_logDisplay.side.Equals("TONG") ? "bt_kim" : "bt_tong";
        AtlasManager.LoadSprite(Icon, spriteName);
        LblKilled.GetComponent<UILabel>().text = _logDisplay.pk.ToString();
        LblDie.GetComponent<UILabel>().text = _logDisplay.die.ToString();
        LblLienTram.GetComponent<UILabel>().text = _logDisplay.lien_tram.ToString();
        LblPoint.GetComponent<UILabel>().text = _logDisplay.point.ToString();
        LblNpc.GetComponent<UILabel>().text = _logDisplay.npc.ToString();
    }

}
