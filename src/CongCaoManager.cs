/*
 * Fetches the notice list each time the menu opens and passes its messages to the scroll, where
 * each CongCaoItemDetail row renders one entry. A failed request changes nothing on screen.
 */
using UnityEngine;

public class CongCaoManager : MzMenuController
{
	public GameObject ScrollInfo;

	private CongCaoScript _congcaoScript = new CongCaoScript();

	public override void EnableMenu(int subMenu = 0)
	{
		base.EnableMenu(subMenu);
		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlGetCongCao, OnRequestGetSuccess, OnRequestGetFail));
	}

	private void OnRequestGetSuccess(string result)
	{
		_congcaoScript = MzConverter.JsonToObject<CongCaoScript>(result);
		ScrollInfo.GetComponent<InfiniteScroll>().LoadInfiniteScroll(_congcaoScript.messages);
	}

	private void OnRequestGetFail(RequestResult result)
	{
	}

	public void OnBtnHelpClick()
	{
		PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType(HelpsDetail.TypeHelp.NOTICE));
	}
}
