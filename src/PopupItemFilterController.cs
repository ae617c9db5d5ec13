/*
 * Filter popup for equipment by type or by quality. On the first show it clones the BtnFilterAll
 * template into 11 type buttons and 7 quality buttons, named "Equipment_i" and "Quality_i". Each
 * show waits a frame, counts the player's equipment with ListEquipmentAnalysis, and enables and
 * labels the buttons. A click parses the number from the button's name, calls the matching
 * callback and closes, and closing clears both callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupItemFilterController : MzPopupController
{

	public OnClickFilterQuality onClickFilterQuality;
	public OnClickFilterType onClickFilterType;
    public delegate void OnClickFilterType(ItemScript.ItemType type);

    public delegate void OnClickFilterQuality(int quality);

    public GameObject BtnFilterAll;
    public GameObject GroupType;
    public GameObject GroupQuality;
    public List<GameObject> listBtnFilterType;
    public List<GameObject> listBtnFilterQuality;

    private List<ItemScript> listItem {
        get { return GameManager.playerUser.listItem;}
    }

    /// <summary>
    /// The analysis is rebuilt on every show, so the counts reflect the current equipment list.
    /// </summary>
    ListEquipmentAnalysis analysis;
    
    private bool isInit = false;
    /// <summary>
    /// Method this to init the equipments usage to create filter feature based on list of equipment
    /// </summary>
    void InitFilter()
    {
        BtnFilterAll.transform.GetChild(0).GetComponent<UILabel>().text = GameText.LBL_ALL;
        // A button's index equals the ItemType integer value it filters on; type button 0 is never
        // activated, because the labelling loop starts at 1.
        for (int i = 0; i <= 10; i++)
        {
            GameObject item = Instantiate(BtnFilterAll);
            item.transform.parent = GroupType.transform;
            item.name = "Equipment_" + i;
            item.transform.localScale = new Vector3(1,1,1);
            item.SetActive(false);
            listBtnFilterType.Add(item);
        }
        for (int i = 0; i <= 6; i++)
        {
            GameObject item = Instantiate(BtnFilterAll);
            item.transform.parent = GroupQuality.transform;
            item.name = "Quality_" + i;
            item.transform.localScale = new Vector3(1, 1, 1);
            item.SetActive(false);
            listBtnFilterQuality.Add(item);
        }
        isInit = true;
    }
	IEnumerator TryShopPopup()
	{
		if (!isInit) {
			InitFilter();
		}
		yield return new WaitForEndOfFrame ();
		analysis = new ListEquipmentAnalysis (GameManager.playerUser.listEquipment, false);
		
		// This assumes filterType has at most 11 entries and filterQuality at most 7; more would
		// index past the cloned buttons.
		for (int i = 1; i < analysis.filterType.Count; i++) {
			listBtnFilterType [i].SetActive (true);
			// For example, type 3 with four matching pieces is labelled with that type's
			// description followed by " x4".
			string nameState = ItemScript.GetItemTypeDescription((ItemScript.ItemType)i) + " x" + analysis.filterType[i];
			listBtnFilterType [i].transform.Find ("Label").GetComponent<UILabel> ().text = nameState;
		}
		for (int i = 0; i < analysis.filterQuality.Count; i++) {
			listBtnFilterQuality [i].SetActive (true);
			
			string nameState = ItemScript.GetQualityDescription(i) + " x" + analysis.filterQuality[i];
			listBtnFilterQuality [i].transform.Find ("Label").GetComponent<UILabel> ().text = Common.StrColorQuality (nameState, i);
		}
		GroupQuality.GetComponent<UIGrid>().Reposition();
		GroupType.GetComponent<UIGrid>().Reposition();
	}
    public void ShowPopup(OnClickFilterType onFilterType , OnClickFilterQuality onFilterQuality)
    {
        OnShowPopup();
        gameObject.SetActive(true);
        onClickFilterQuality = onFilterQuality;
		onClickFilterType = onFilterType;
		StartCoroutine (TryShopPopup ());
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        onClickFilterQuality = null;
		onClickFilterType = null;
        gameObject.SetActive(false);
    }

    public void OnClickBtnFilter(GameObject sender)
	{
		if (sender != BtnFilterAll) {
			// For example, "Quality_4" splits into "Quality" and "4", and 4 is passed to the
			// quality callback; a name with any other prefix calls nothing but still closes.
			string[] split = sender.name.Split ('_'); //type_number
			switch (split [0]) {
			case "Equipment":
				if (onClickFilterType != null) {
					onClickFilterType ((ItemScript.ItemType)MzConverter.SafeConvertStringToInt (split [1]));
				}
				break;
			case "Quality":
				if (onClickFilterQuality != null) {
					onClickFilterQuality (MzConverter.SafeConvertStringToInt (split [1]));
				}
				break;
			}
		} else if (onClickFilterType != null) {
			// The All button clears the filter by passing ItemType.None, and only to the type
			// callback.
			onClickFilterType (ItemScript.ItemType.None);
		}
		// The popup closes on every click, which also nulls both callbacks.
		ClosePopup();
    }
}
