/*
 * Popup showing an equipped item's icon, name, description and options, with three action buttons
 * whose callbacks the caller supplies. The own-item mode shows all three buttons. The other-player
 * mode relabels the first button as compare and hides the rest. Each action button runs its
 * callback with the item shown and then closes the popup, which clears the callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupCharacterSlotInfoController : MzPopupController {
	public delegate void OnClickBtnFunction(ItemScript item);
	public OnClickBtnFunction onClickUnequip;
	public OnClickBtnFunction onClickChange;
	public OnClickBtnFunction onClickUpgrade;
	public GameObject ItemIcon;
	public GameObject LblName;
	public GameObject LblDescription;
	public GameObject ScrollInfo;
	public List<GameObject> listBtnFunction;
	public ItemScript itemScript;
	public void LoadItem (ItemScript item)
	{
		// Opens with no callbacks, so the three action buttons only close the popup.
		LoadItem (item,null,null,null);
	}

	public void LoadItem (ItemScript item,OnClickBtnFunction onUnequip, OnClickBtnFunction onChange, OnClickBtnFunction onUpgrade)
	{
		OnShowPopup ();
		// Active
		this.gameObject.SetActive(true);

		listBtnFunction[0].transform.GetChild(0).GetComponent<UILabel>().text = GameText.MENUPU_REMOVE;
		listBtnFunction[1].SetActive(true);
		listBtnFunction[2].SetActive(true);

		this.onClickUnequip = onUnequip;
		this.onClickChange = onChange;
		this.onClickUpgrade = onUpgrade;

		LoadItemInfo(item);
	}

	public void LoadItemOtherPlayer (ItemScript item, OnClickBtnFunction onUnequip)
	{
		OnShowPopup ();
		this.gameObject.SetActive(true);

		listBtnFunction[0].transform.GetChild(0).GetComponent<UILabel>().text = GameText.MENUPU_COMPARE;
		listBtnFunction[1].SetActive(false);
		listBtnFunction[2].SetActive(false);

		// The change and upgrade callbacks are not touched here; they are null only if ClosePopup
		// has run since they were set.
		this.onClickUnequip = onUnequip;

		LoadItemInfo(item);
	}

	void LoadItemInfo(ItemScript item){
		itemScript = item;
		ItemIcon.GetComponent<ItemObjectScript>().LoadItem(item, true, string.Empty);

		LblName.GetComponent<UILabel>().text = item.GetItemName;
		LblDescription.GetComponent<UILabel>().text = item.GetItemDescription;
		ScrollInfo.transform.GetChild (0).GetComponent<UILabel> ().text = item.GetFullOptionDescription;
		// Resetting the scroll view keeps a previous item's scroll offset from carrying over.
		ScrollInfo.GetComponent<UIScrollView>().ResetPosition();
	}

	public override void ClosePopup ()
	{
		base.ClosePopup ();

		// The callbacks are dropped so a later open does not invoke the old handlers.
		this.onClickUnequip = null;
		this.onClickChange = null;
		this.onClickUpgrade = null;

		this.gameObject.SetActive(false);
	}

	// 3 button
	public void OnClickBtnUnequip()
	{
		if (onClickUnequip != null) 
			onClickUnequip (itemScript);
		
		ClosePopup ();
	}
	public void OnClickBtnChange()
	{
		if (onClickChange != null) 
			onClickChange (itemScript);
		
		ClosePopup ();
	}
	public void OnClickBtnUpgrade()
	{
		if (onClickUpgrade != null) 
			onClickUpgrade (itemScript);
		
		ClosePopup ();
	}

	public void OnClickBtnShare(){
		HudController.staticScript.ShareAnItem (itemScript);
	}
}
