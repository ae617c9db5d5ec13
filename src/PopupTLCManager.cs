/*
 * Drives the exchange and ranking popup, reading all data through
 * TangLongCocManager.StaticScript._tlcResult instead of keeping its own copy. Opening the popup
 * either switches the exchange toggle on or refreshes directly. OnGroupChangeValue then updates
 * the point label and, one frame later, fills either the exchange scroll or the ranking scroll. A
 * trade click posts the slot id. The success callback copies the new point totals from the reply,
 * shows and adds any reward, raises the traded slot's turn count, drops exhausted slots and
 * reloads the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupTLCManager : MonoBehaviour
{
    public GameObject LblPoint, TgDoiThuong;
    public GameObject ScrollDoiThuongTlc, ScrollTopTlc;

    /// <summary>
    /// Row object of the last trade sent; the success callback reads its slot id, so a second trade
    /// sent before the first reply overwrites it.
    /// </summary>
    GameObject _itemTrade;

    /// <summary>
    /// Read-through views over the shared _tlcResult, so RemoveAt calls in this class edit that
    /// shared list.
    /// </summary>
    TlcItemDoiThuong _listItemDoiThuong
    {
        get
        {
            return TangLongCocManager.StaticScript._tlcResult.point_exchange_item;
        }
    }

    TlcTopPlayer _topPlayers
    {
        get
        {
            return TangLongCocManager.StaticScript._tlcResult.top_tanglongcoc;
        }
    }
    #region Popup
    /// <summary>
    /// Open Popup
    /// </summary>
    public void EnablePopup()
    {
        PopupSuKienManager.StaticScript.EnablePopup();
        gameObject.SetActive(true);
        // If the toggle is already on, setting it again changes nothing, so the refresh is called
        // directly; otherwise the refresh is left to the toggle's change handling.
        if (TgDoiThuong.GetComponent<UIToggle>().value == false)
        {
            TgDoiThuong.GetComponent<UIToggle>().value = true;
        }
        else
        {
            OnGroupChangeValue();
        }
    }

    /// <summary>
    /// Close Popup
    /// </summary>
    public void DisablePopup()
    {
        gameObject.SetActive(false);
        PopupSuKienManager.StaticScript.DisablePopup();
    }

    /// <summary>
    /// Thay doi can truc grid an hien
    /// </summary>
    public void OnGroupChangeValue()
    {
        // Coroutines cannot start on an inactive object, so toggle changes while the popup is
        // hidden refresh nothing.
        if (gameObject.activeSelf)
        {
            bool isDT = TgDoiThuong.GetComponent<UIToggle>().value;
            ResetInfoPoint(isDT);
            StartCoroutine(RefreshScroll(isDT));
        }
    }



    IEnumerator RefreshScroll(bool isDT)
    {
        // Defers filling the scroll to the next frame; the caller has already set the point label.
        yield return null;
        if (isDT)
        {
            RefreshInfoDoiThuong();
        }
        else
        {
            ResetInfoTop();
        }
    }

    /// <summary>
    /// Thông tin trang Top
    /// </summary>
    void ResetInfoTop()
    {
        TangLongCocManager.StaticScript.ReloadPoint();
        ScrollTopTlc.GetComponent<InfiniteScroll>().LoadInfiniteScroll<TlcTopPlayerDetail>(_topPlayers.players_top);

        // The ranking page always shows total_point, not current_point.
        ResetInfoPoint(false);
    }

    /// <summary>
    /// Thông tin trang Đổi thưởng
    /// </summary>
    void RefreshInfoDoiThuong()
    {
        TangLongCocManager.StaticScript.ReloadPoint();
        // Walks backward so RemoveAt does not shift entries not yet visited. With turn/total_turn
        // values of 2/2, 1/3 and 3/3, the first and third slots are removed and one remains.
        for (int i = _listItemDoiThuong.items.Count - 1; i >= 0; i--)
        {
            TlcItemDoiThuongDetail _item = _listItemDoiThuong.items[i];
            if (_item.turn >= _item.total_turn)
            {
                _listItemDoiThuong.items.RemoveAt(i);
            }
        }

        // UpdateItem runs for each row so that its material button opens the item detail popup.
        ScrollDoiThuongTlc.GetComponent<InfiniteScroll>().LoadInfiniteScroll<TlcItemDoiThuongDetail>(_listItemDoiThuong.items, UpdateItem);
        ResetInfoPoint(true);
    }

    void UpdateItem(GameObject obj)
    {
        // EventDelegate.Set replaces the click list rather than adding to it, so reused rows do
        // not pile up handlers.
        EventDelegate.Set(obj.GetComponent<TlcItemDoiThuongManager>().itemMaterial.GetComponent<UIButton>().onClick, () => { ViewItemDetail(obj); });
    }

    void ViewItemDetail(GameObject obj)
    {
        ItemScript itemscript = obj.GetComponent<TlcItemDoiThuongManager>()._item.item;

        PopupMenuController.staticScript.PopupItemInfo.ShowPopup(itemscript, PopupItemInfoController.ItemInfoType.DetailInfo);
    }
    /// <summary>
    /// Thông tin point
    /// </summary>
    void ResetInfoPoint(bool isDT)
    {
        string myPoint = string.Empty;
        if (isDT)
        {
            // [fbf223] is an NGUI colour tag around the number; for example, a current_point of
            // 120 shows the label text, ": ", then 120 in that colour.
            myPoint = GameText.EVT_TLC_CURRENT_POINT + ": [fbf223]" + TangLongCocManager.StaticScript._tlcResult.current_point;
        }
        else
        {
            myPoint = GameText.EVT_TLC_ALLPOINT + ": [fbf223]" + TangLongCocManager.StaticScript._tlcResult.total_point;
        }
        LblPoint.GetComponent<UILabel>().text = myPoint;
    }
    #endregion

    #region Function

    /// <summary>
    /// Button Đổi thưởng
    /// </summary>
    public void OnBtnDoiThuongClick(GameObject item)
    {
        TlcItemDoiThuongDetail _itemDetail = item.GetComponent<TlcItemDoiThuongManager>()._item;
        // Slots without an id are ignored without any message.
        if (string.IsNullOrEmpty(_itemDetail.slot_reward_id)) return;

        // Checked against the cached current_point: with 80 points and a price of 100, the message
        // is shown and no request is sent.
        if (TangLongCocManager.StaticScript._tlcResult.current_point >= _itemDetail.price)
        {
            JSONObject _params = new JSONObject();
            _params.AddField("reward_slot_id", _itemDetail.slot_reward_id);

            StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlTlcTradeDoiThuong, _params.ToString(), OnRequestTradeDoiThuongSuccess, OnRequestTradeDoiThuongFail));
            _itemTrade = item;
        }
        else
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.EVT_TLC_NOTENOUGH_POINT);
        }
    }
    void OnRequestTradeDoiThuongSuccess(string result)
    {
        TlcResult _objTemp = MzConverter.JsonToObject<TlcResult>(result);

        //Cộng hoặc trừ điểm sau trao thưởng
        TangLongCocManager.StaticScript._tlcResult.current_point = _objTemp.current_point;
        // Both totals are taken from the reply, not computed locally from the price.
        TangLongCocManager.StaticScript._tlcResult.total_point = _objTemp.total_point;

        //Nhận được vật phẩm
        if (_objTemp.item != null)
        {
            PopupMenuController.staticScript.PopupReward.ShowPopup(_objTemp.item, string.Empty, string.Empty);
            GameManager.playerUser.AddReward(_objTemp.item);
        }

        TlcItemDoiThuongDetail itemTraded = _itemTrade.GetComponent<TlcItemDoiThuongManager>()._item;
        // Find returns the first slot with the same id. Its turn rises by one, so 1 of 2 becomes 2
        // of 2 and the loop below removes it.
        _listItemDoiThuong.items.Find(x => x.slot_reward_id.Equals(itemTraded.slot_reward_id)).turn +=1;

        //Remove all items that reached their turn limit
        for (int i = _listItemDoiThuong.items.Count - 1; i >= 0; i--)
        {
            TlcItemDoiThuongDetail _item = _listItemDoiThuong.items[i];
            if (_item.turn >= _item.total_turn)
            {
                _listItemDoiThuong.items.RemoveAt(i);
            }
        }

        //Get info Doi Thuong
        ScrollDoiThuongTlc.GetComponent<InfiniteScroll>().LoadInfiniteScroll<TlcItemDoiThuongDetail>(_listItemDoiThuong.items);
        // Refreshes the manager's point display, then the label with the new current_point.
        TangLongCocManager.StaticScript.ReloadPoint();
        ResetInfoPoint(true);

    }

    void OnRequestTradeDoiThuongFail(RequestResult result)
    {

    }

    /// <summary>
    /// Xem vật phẩm nhận từ xếp hạng
    /// </summary>
    public void OnBtnViewRewardTopClick(GameObject game)
    {
        TlcTopPlayerDetail _player = game.GetComponent<TlcXepHangItem>()._top;

        // Ranks with no reward attached do nothing when clicked.
        if (_player.reward_top != null)
        {
            PopupMenuController.staticScript.PopupReward.ShowPopup(_player.reward_top, string.Empty, string.Empty);
        }
    }
    #endregion
}
