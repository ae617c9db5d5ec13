/*
 * Lets the player pick one achievement-based title from a server list and save it. ShowPopup keeps
 * the popup invisible until the brands request returns. The list then fills an infinite scroll,
 * and each item's click handler moves a single highlight. Save posts the chosen achievement_id. On
 * success the local player's achievement_name is updated, the popup closes, and the onClosePopup
 * listeners run once before the list is cleared.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupBrandController : MonoBehaviour
{
    public UILabel lblTitle;
    public UIButton btnClose;
    public UILabel lblStatus;
    public InfiniteScroll scrlBrands;
    public Transform focusBg;
    public UIButton btnSave;

    /// <summary>
    /// Callbacks run after a title is saved; callers replace this list before opening the popup.
    /// </summary>
    public List<EventDelegate> onClosePopup = new List<EventDelegate>();

    private BrandsData loadedData;
    private BrandItem focusing;
    private GameObject focusBrandObj;

    private void Awake()
    {
        lblTitle.text = GameText.MENUPU_EDIT_NICKNAME;
        EventDelegate.Set(btnClose.onClick, ClosePopup);
        btnSave.transform.Find("lbl_text").GetComponent<UILabel>().text = GameText.MENUPU_SAVE_NICKNAME;
        EventDelegate.Set(btnSave.onClick, onBtnSaveClick);
    }

    public void ShowPopup()
    {
        // Only the highlighted object is reset here; focusing is cleared in ClosePopup.
        focusBrandObj = null;
        this.gameObject.SetActive(true);
        // Alpha 0 keeps the popup hidden while the request is pending; onBrandsRequestSuccess sets
        // it back to 1.
        GetComponent<UIWidget>().alpha = 0;
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlBrandsGet, onBrandsRequestSuccess, onBrandsRequestFailure));
        lblStatus.text = string.Empty;
    }

    private void onBrandsRequestFailure(RequestResult result)
    {
        // ClosePopup is passed as the message callback, so dismissing the error also closes this
        // popup.
        SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.MENUPU_NO_NICKNAME, ClosePopup);
    }

    private void onBrandsRequestSuccess(string result)
    {
        GetComponent<UIWidget>().alpha = 1;
        loadedData = MzConverter.JsonToObject<BrandsData>(result);
        scrlBrands.LoadInfiniteScroll(loadedData.achievements, onInfiniteScrlUpdate);
        lblStatus.text = GameText.MENUPU_ALL_NICKNAME + ": " + loadedData.amount_pass.ToString();
    }
    /// <summary>
    /// Runs for each item object the scroll fills. The highlight comes from the item's brand,
    /// compared by reference with focusing, so it follows the data rather than the object.
    /// EventDelegate.Set replaces any earlier click handler on that object.
    /// </summary>
    private void onInfiniteScrlUpdate(GameObject obj)
    {
        var focus = obj.GetComponent<PopupBrandItem>().brand == focusing;
        obj.GetComponent<PopupBrandItem>().SetFocus(focus);
        EventDelegate.Set(obj.GetComponent<UIButton>().onClick, () => onBrandItemClick(obj));
    }

    private void onBrandItemClick(GameObject sender)
    {
        // Clears the highlight on the previously clicked object so only one item appears focused.
        if (focusBrandObj != null)
        {
            focusBrandObj.GetComponent<PopupBrandItem>().SetFocus(false);
        }
        focusBrandObj = sender;
        focusing = sender.GetComponent<PopupBrandItem>().brand;
        sender.GetComponent<PopupBrandItem>().SetFocus(true);
    }

    public void ClosePopup()
    {
        focusBg.gameObject.SetActive(false);
        focusing = null;
        this.gameObject.SetActive(false);
    }

    private void onBtnSaveClick()
    {
        if (focusing != null)
        {
            var js = new JSONObject();
            js.AddField("achievement_id", focusing.achievement_id);
            StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlBrandSet, js.Print(false), onRequestSetSuccess));
        }
        else
        {
            SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.MENUPU_CHOOSE_NICKNAME, null);
        }
    }

    private void onRequestSetSuccess(string result)
    {
        // Runs before ClosePopup, which sets focusing to null.
        GameManager.playerUser.player.achievement_name = focusing.achievement_name;
        SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_NICKNAME_CHANGED);
        ClosePopup();
        // Listeners run only after a successful save, and Clear makes each set fire once.
        EventDelegate.Execute(onClosePopup);
        onClosePopup.Clear();
    }

    /// <summary>
    /// Shape of one entry in the brands JSON; field names must match the response keys for
    /// MzConverter to fill them.
    /// </summary>
    public class BrandItem
    {
        public bool pass;
        public string achievement_name;
        public string achievement_description;
        public bool is_pass;
        public string achievement_id;
    }
    public class BrandsData
    {
        public int amount_pass;
        public int not_pass;
        public List<BrandItem> achievements;
    }
}
