/*
 * Renders one online-reward entry in the scroll. LoadItem shows the first reward item and the
 * entry's time, and sets the claim button, highlight and status icon from the parsed status.
 * Entries with no items or an UNKNOWN status are blanked through ClearDataObject. Tapping the row
 * opens details for the first item.
 */
using UnityEngine;

public class RewardOnlineObject : InfiniteObject {

	public GameObject ItemObject;
	public GameObject LblName;

	public GameObject Highlight;

	public GameObject LblTitle;

	public GameObject Status;
	public GameObject BtnClaim;

	public RewardOnlineData rewardOnlineData;

	public override void LoadItemInScroll (object obj)
	{
		base.LoadItemInScroll (obj);

		if (obj.GetType() == typeof(RewardOnlineData))
			LoadItem (obj as RewardOnlineData);

		// Bound on every load, replacing the previous click handler of this reused object.
		EventDelegate.Set (GetComponent <UIButton> ().onClick, OnClickItem);
	}

	public override void ClearDataObject()
	{
		ItemObject.SetActive (false);
		Highlight.SetActive (false);
		BtnClaim.SetActive (false);
		Status.SetActive (false);
		LblTitle.GetComponent<UILabel> ().text = string.Empty;
		LblName.GetComponent<UILabel> ().text = string.Empty;
	}

	public void OnClickItem()
	{
		// Only the first listed item is shown in the popup.
		if (!MzUtilities.IsNullOrEmpty(rewardOnlineData.reward.listItemShow))
			PopupMenuController.staticScript.PopupItemInfo.ShowPopup (rewardOnlineData.reward.listItemShow[0], PopupItemInfoController.ItemInfoType.DetailInfo);
	}

	public void LoadItem(RewardOnlineData item)
	{
		if (MzUtilities.IsNullOrEmpty(item.reward.listItemShow) || item.rewardStatus == RewardOnlineData.RewardOnlineStatus.UNKNOWN)
		{
			// rewardOnlineData is not overwritten here, so it still holds the entry shown before.
			ClearDataObject ();
			return;
		}

		rewardOnlineData = item;
		LblTitle.GetComponent<UILabel> ().text = item.time;

		ItemObject.SetActive (true);
		ItemObject.GetComponent<ItemObjectScript> ().LoadItem (item.reward.listItemShow [0], false, string.Empty);
		LblName.GetComponent<UILabel> ().text = item.reward.listItemShow [0].GetItemName;
		LblName.GetComponent<UILabel> ().text += string.Format("\n{0} x{1}", GameText.LBL_QUANTITY, item.reward.listItemShow [0].quantity);

		switch (item.rewardStatus)
		{
		case RewardOnlineData.RewardOnlineStatus.WAITING:
			Highlight.SetActive (false);
			BtnClaim.SetActive (true);
			Status.SetActive (false);

			// While waiting, the claim button is visible but cannot be pressed.
			BtnClaim.GetComponent <UIButton> ().isEnabled = false;
			BtnClaim.transform.GetChild (0).GetComponent <UILabel> ().text = GameText.LBL_CLAIM;
			break;
		case RewardOnlineData.RewardOnlineStatus.CAN_RECEIVE:
			Highlight.SetActive (true);
			BtnClaim.SetActive (true);
			Status.SetActive (false);

			BtnClaim.GetComponent <UIButton> ().isEnabled = true;
			BtnClaim.transform.GetChild (0).GetComponent <UILabel> ().text = GameText.LBL_CLAIM;
			break;
		case RewardOnlineData.RewardOnlineStatus.RECEIVED:
			Highlight.SetActive (false);
			BtnClaim.SetActive (false);
			Status.SetActive (true);

			AtlasManager.LoadSprite (Status, "check_in");
			break;
		// RECEIVED and TIME_OUT differ only in the status sprite; LOCK has no case, so the button,
		// highlight and status keep their previous visibility.
		case RewardOnlineData.RewardOnlineStatus.TIME_OUT:
			Highlight.SetActive (false);
			BtnClaim.SetActive (false);
			Status.SetActive (true);

			AtlasManager.LoadSprite (Status, "out_time");
			break;
		}
	}
}
