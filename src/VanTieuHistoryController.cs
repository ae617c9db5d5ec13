/*
 * Shows a popup that lists battle history entries in an infinite scroll and wires each item's
 * button so that a click records that entry and opens a quick menu with view-info and add-friend
 * actions. Those actions read the recorded entry, so an item click must come before either of
 * them.
 */
using System.Collections.Generic;
using UnityEngine;
public class VanTieuHistoryController : MonoBehaviour
{
    public GameObject HistoryScroll;
    
    public List<VanTieuLogBattle> listHistory;
    
    private VanTieuLogBattle focusHistory;
    
    public void ShowPopup(List<VanTieuLogBattle> listHistory)
    {
        this.listHistory = listHistory;
        gameObject.SetActive(true);
        // The scroll calls OnUpdateItem for each item object it fills.
        HistoryScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll(this.listHistory, OnUpdateItem);
        
    }
    public void ClosePopup()
    {
        gameObject.SetActive(false);
    }
    public void OnUpdateItem(GameObject obj)
    {
        // Set replaces any earlier handler, so a reused item keeps only one click callback.
        EventDelegate.Set(obj.GetComponent<UIButton>().onClick, () => { OnClickHistoryObject(obj); });
    }
    public void OnClickHistoryObject(GameObject obj)
    {
        focusHistory= obj.GetComponent<VanTieuHistoryObject>().history;
        // Labels pair with callbacks by index, so both lists must keep the same order.
        List<string> textLists = new List<string>(){GameText.LBL_INFO,GameText.LBL_ADDFRIEND};
        List<PopupQuickButtonController.OnClickButtonGroup> callbackLists = new List<PopupQuickButtonController.OnClickButtonGroup>()
            {
                OnClickViewInfo,OnClickAddFriend
            };
        	
        PopupMenuController.staticScript.PopupQuick.ShowGroupButton(
            textLists,
            callbackLists
            );
        // Places the menu 200 units to the right of the clicked item, in that item's local space.
        PopupMenuController.staticScript.PopupQuick.SetPosition(obj.transform.TransformPoint(new Vector3(200f, 0f, 0f)));
    }
    public void OnClickViewInfo ()
	{
		HomeMenuController.staticScript.ViewOtherPlayerInfo(focusHistory.opponent_id, ClosePopup);
	}
    public void OnClickAddFriend ()
	{
		HomeMenuController.staticScript.AddFriend(focusHistory.opponent_id, focusHistory.opponent_name);
	}
}
