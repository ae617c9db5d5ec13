/*
 * Item effect that also shows a row of stone sprites: the stone list fills stoneContainer's
 * children in order, then the item is loaded and the effect is shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class VL_UIEffect_HapThu : VL_UIEffect_DucDo {

    public Transform stoneContainer;

	void Awake(){
		timeAutoHide = 3.75f;
	}

	/// <summary>
	/// The getter reads each child's sprite name. The setter loads entries into the children at the
	/// same index and hides children whose entry is missing or empty; for example, two names and
	/// four children leave children 2 and 3 hidden.
	/// </summary>
	private List<string> stoneList{
		get{
			List<string> retList = new List<string>();
			for(int i = 0; i < stoneContainer.childCount; ++i){
				retList.Add(stoneContainer.GetChild(i).GetComponent<UISprite>().spriteName);
			}
			return retList;
		}
        set
        {
            List<string> listStone = value;
			for (int i = 0; i < stoneContainer.childCount; i++) {
				if (i < listStone.Count && !listStone[i].Equals(string.Empty)) {
                    AtlasManager.LoadSprite(stoneContainer.GetChild(i).gameObject, listStone[i]);
                    stoneContainer.GetChild(i).gameObject.SetActive(true);
				} else {
					stoneContainer.GetChild(i).gameObject.SetActive(false);
				}
			}
        }
	}

    public void ShowByListName(ItemScript item, List<string> stoneNameList, OnDisappear callback = null)
    {
        this.stoneList = stoneNameList;
		this.LoadItem (item);
		base.Show ();
        this.onDisappear = callback;
    }

}
