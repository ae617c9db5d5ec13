/*
 * Shows the popup of bought group-buy items. While the event is open it shows only the detail
 * text; afterwards it shows the total coin difference and a claim button. Claiming calls the repay
 * endpoint, grants the reward, locks the button and marks repay on the manager's data so the popup
 * opens as claimed next time.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupMuaChungManager : MonoBehaviour
{
	public GameObject ScrollListItemBuy;
	public GameObject LblDetail;
	public GameObject LblTotalKnb;
	public GameObject BtnAccept;

	bool isInTime = false;

	public void ShowPopup(List<MuaChungItemData> listData, bool isInTimeEvent, bool isRepay)
	{
		PopupSuKienManager.StaticScript.EnablePopup ();
		isInTime = isInTimeEvent;

		this.gameObject.SetActive (true);
		ScrollListItemBuy.GetComponent<InfiniteScroll> ().LoadInfiniteScroll (listData);
		LblDetail.SetActive (isInTimeEvent);
		LblTotalKnb.SetActive (!isInTimeEvent);
		BtnAccept.SetActive (!isInTimeEvent);
		BtnAccept.transform.GetChild (0).GetComponent<UILabel> ().text = !isRepay ? GameText.LBL_CLAIM : GameText.LBL_CLAIMED;
		int totalPost = 0;
		for (int i = 0; i < listData.Count; i++) {
			// Each item adds what was paid minus its current price: paid 1000 with a current price
			// of 900 adds 100.
			totalPost += listData [i].coin_paid - listData [i].currentPrice;
		}
		LblTotalKnb.GetComponent<UILabel>().text = string.Format (GameText.MUACHUNG_TOTALDIF, totalPost);
		// Claiming is possible only when the difference has not been repaid yet and the total is
		// positive.
		BtnAccept.GetComponent<UIButton> ().isEnabled = !isRepay && totalPost > 0;
	}

	public void OnBtnClosePopupClick()
	{
		this.gameObject.SetActive (false);
		PopupSuKienManager.StaticScript.DisablePopup ();
	}

	public void OnBtnAcceptRewardClick()
	{
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlGroupOnConfigRePay, OnGetMoneySuccess));
	}

	private void OnGetMoneySuccess(string result)
	{
        RewardScript _result = MzConverter.JsonToObject<RewardScript>(result);
        GameManager.playerUser.AddReward (_result);
        PopupMenuController.staticScript.PopupReward.ShowPopup(_result, string.Empty, string.Empty);

		BtnAccept.transform.GetChild (0).GetComponent<UILabel> ().text = GameText.LBL_CLAIMED;
		BtnAccept.GetComponent<UIButton> ().isEnabled = false;

		// Through the shared manager data, the next ShowPopup from the trade button receives
		// isRepay true.
		MuaChungManager.StaticScript._data.repay = true;
	}
}
