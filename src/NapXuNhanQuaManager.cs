/*
 * Drives the recharge-for-gifts menu. Enabling it fetches event data, converts the data into rows,
 * fills the scroll, shows the coins recharged and sets a progress bar toward the next milestone.
 * Icons open item popups. A claim remembers the clicked row, posts the claim, and on success adds
 * the returned reward, marks the matching row Accepted and reloads the whole scroll.
 */
using UnityEngine;
using System.Collections.Generic;

public class NapXuNhanQuaManager : MzMenuController {

	public GameObject LblDaNap;
    public GameObject SliderKnb;

    public GameObject ScrollTichLuy;

    /// <summary>
    /// Rows are kept in milestone order, so a claim can change one row's state and reload all of
    /// them.
    /// </summary>
    public List<NapXuNhanQuaScript> _nxnqScript = new List<NapXuNhanQuaScript>();

    /// <summary>
    /// Row of the last claim click, read when the reply arrives.
    /// </summary>
    private GameObject ItemClick;
	public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);

        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlGetNapXuNhanQua, OnRequestGetSuccess, OnRequestGetFail));
    }

    void OnRequestGetSuccess(string result)
    {
    	DebugManager.staticScript.DebugLog(result);
        NapXuNhanQuaInfoDetail info = MzConverter.JsonToObject<NapXuNhanQuaInfoDetail>(result);
        _nxnqScript = info.ConvertToNxnqScript();
        ScrollTichLuy.GetComponent<InfiniteScroll>().LoadInfiniteScroll<NapXuNhanQuaScript>(_nxnqScript,OnUpdateInfiObject);

        LblDaNap.GetComponent<UILabel>().text = GameText.EVT_NXNQ_HAS_RECHARGE + ": [ffff00] " + info.coin_hoard + " " + GameText.EVT_NTL_KNB;
        // The last milestone's requirement is the default target, used once coin_hoard reaches
        // every milestone; the list must be non-empty here.
        int coinRequire = _nxnqScript[_nxnqScript.Count - 1].coinRequire; 
        // Takes the first milestone in list order whose requirement is above the total.
        for(int i = 0 ; i < _nxnqScript.Count ; i++)
        {
            if(_nxnqScript[i].coinRequire > info.coin_hoard)
            {
                coinRequire = _nxnqScript[i].coinRequire;
                break;
            }
        }
        // Multiplying by 1.0f avoids integer division. With coin_hoard 150 and milestones 100, 200
        // and 500, the target is 200 and the value is 0.75.
        SliderKnb.GetComponent<UIProgressBar>().value = info.coin_hoard/(coinRequire * 1.0f);
    }

    void OnUpdateInfiObject(GameObject obj)
    {
        List<GameObject> listGameObject = obj.GetComponent<NapXuNhanQuaItemRewardDetail>().ListItem;
        for (int i = 0; i < listGameObject.Count; i++)
        {
            GameObject itemObj = listGameObject[i];
            EventDelegate.Set(itemObj.GetComponent<UIButton>().onClick, delegate
            {
                ViewDetailItem(itemObj);
            });
        }
    }

    /// <summary>
    /// Index from the slot's name: a name containing "3" gives 2, one containing "2" gives 1, and
    /// anything else gives 0. The "3" check runs last and so wins.
    /// </summary>
    void ViewDetailItem(GameObject obj)
    {
        // obj name = "1" "2" "3"
        int index = 0;
        if (obj.name.Contains("2"))
        {
            index = 1;
        }
        if (obj.name.Contains("3"))
        {
            index = 2;
        }

        ItemScript item = obj.transform.parent.GetComponent<NapXuNhanQuaItemRewardDetail>()._item.reward.listItemShow[index];
        PopupMenuController.staticScript.PopupItemInfo.ShowPopup(item, PopupItemInfoController.ItemInfoType.DetailInfo);
    }

    void OnRequestGetFail(RequestResult result)
    {

    }

	public void OnBtnTichLuyClick()
    {
        SuKienManager.StaticScript.DisableMenu();
        HudController.staticScript.OnClickNapKnb();
    }

    /// <summary>
    /// Nothing is sent when the row has no data or an empty id.
    /// </summary>
    public void OnBtnNhanThuongClick(GameObject item)
    {
        ItemClick = item;
        NapXuNhanQuaScript itemReq = item.GetComponent<NapXuNhanQuaItemRewardDetail>()._item;
        if (itemReq != null && !string.IsNullOrEmpty(itemReq.id))
        {
            JSONObject tmpObj = new JSONObject();
            tmpObj.AddField("reward_id", itemReq.id);
            tmpObj.AddField("coin_require", itemReq.coinRequire);

            StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlRewardNapXuNhanQua, tmpObj.ToString(), OnRequestNhanQuaSuccess,OnRequestNhanQuaFail));
        }
    }

    void OnRequestNhanQuaSuccess(string result)
    {
        RewardScript reward = MzConverter.JsonToObject<RewardScript>(result);
        GameManager.playerUser.AddReward(reward);
        PopupMenuController.staticScript.PopupReward.ShowPopup(reward);
        NapXuNhanQuaScript itemNhan = ItemClick.GetComponent<NapXuNhanQuaItemRewardDetail>()._item;
        // The row is matched on both id and coinRequire, and the reload redraws every row's
        // buttons.
        _nxnqScript.Find(x=> x.id.Equals(itemNhan.id) && x.coinRequire == itemNhan.coinRequire).Stt = NapXuNhanQuaScript.SttItem.Accepted;
        ScrollTichLuy.GetComponent<InfiniteScroll>().LoadInfiniteScroll<NapXuNhanQuaScript>(_nxnqScript,OnUpdateInfiObject);
    }

    void OnRequestNhanQuaFail(RequestResult result)
    {
        
    }

    public void OnBtnHelpClick()
    {
        PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType(HelpsDetail.TypeHelp.NAPXUNHANQUA));
    }


}
