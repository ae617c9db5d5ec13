/*
 * Shows a ranked list of LastFighting entries in a scrolling grid. On the first show it clones the
 * template row nine times, and those rows are reused on every later show. Rows past the end of the
 * list are hidden, and the grid only has as many rows as listTopDamageObj holds. The camera
 * viewport is disabled while the popup is open and enabled again when it closes.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupTopDamageController : MzPopupController
{
    public List<GameObject> listTopDamageObj;
    private bool isInit = false;

    public GameObject TopDamageScroll;
    public UILabel LblTitle;

    public void ShowPopup(List<LastFighting> list, string title = "", string lblDamage = "")
    {
        OnShowPopup();

        if (string.IsNullOrEmpty(title))
            title = GameText.MENUPU_TOPDAMAGE_LASTFIGHT;
        if (string.IsNullOrEmpty(lblDamage))
            lblDamage = GameText.MENUPU_TOPDAMAGE_DAMAGE;

        if (!isInit)
        {
            // Runs once per instance. The template must already be at index 0 of listTopDamageObj,
            // because every clone copies it.
            for (int i = 0; i < 9; i++)
            {
                var _new = Instantiate(listTopDamageObj[0]) as GameObject;
                _new.transform.parent = TopDamageScroll.transform.Find("Grid");
                _new.transform.localScale = new Vector3(1, 1, 1);
                listTopDamageObj.Add(_new);
            }
            isInit = true;
        }

        LblTitle.text = title;
        gameObject.SetActive(true);

        // The row at index i shows list[i] with rank i + 1; for example, index 0 shows rank 1.
        for (int i = 0; i < listTopDamageObj.Count; i++)
        {
            if (i < list.Count)
            {
                listTopDamageObj[i].SetActive(true);
                listTopDamageObj[i].GetComponent<TopDamageObject>().LoadTopDamage(list[i], i + 1, lblDamage);
            }
            else
            {
                listTopDamageObj[i].SetActive(false);
            }
        }
        // Repositioning after the rows are turned on or off closes the gaps left by hidden rows.
        TopDamageScroll.transform.Find("Grid").GetComponent<UIGrid>().Reposition();
        TopDamageScroll.GetComponent<UIScrollView>().ResetPosition();

        CameraManager.staticScript.DisableViewPort();
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        gameObject.SetActive(false);

        CameraManager.staticScript.EnableViewPort();
    }

    public void OnClickViewDetailPlayer(GameObject sender)
    {
        // Passes the row's player id, together with ClosePopup, to the home menu's player-info
        // view.
        HomeMenuController.staticScript.ViewOtherPlayerInfo(sender.GetComponent<TopDamageObject>().topId, ClosePopup);
    }
}
