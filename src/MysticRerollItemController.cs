/*
 * Runs a panel that sends five quality 4, level 60 items plus a class choice to be rerolled. Each
 * enable looks up the player's stack of the configured stone, resets the slots and class, and
 * draws link lines from the class button to the slots. Slot clicks fill listItemSelected through a
 * popup, and the class comes back from a selection menu as a code. The reroll button posts both;
 * the reply removes the five items, shows an effect and then the new item's info, adds the reward
 * and deducts the required stones.
 */
using System.Collections.Generic;
using UnityEngine;

public class MysticRerollItemController : MonoBehaviour
{
    /// <summary>
    /// Link lines paired by index with listSlotItem; links past the slot count are hidden.
    /// </summary>
    public List<GameObject> listLink;

    public List<GameObject> listSlotItem;

    
    public GameObject BtnReroll;

    public GameObject LblBacDau;

    /// <summary>
    /// Fixed at five slots; null means an empty slot.
    /// </summary>
    ItemScript[] listItemSelected = new ItemScript[5];

    /// <summary>
    /// The player's stack of the configured stone, or null if none is owned; it is fetched on each
    /// enable.
    /// </summary>
    ItemScript bdlktItem;

    /// <summary>
    /// Uses the config value when it is positive, otherwise 10; e.g. 0 in config gives 10.
    /// </summary>
    int requireQuantity
    {
        get
        {
            if (GameManager.gameData.smithy_config.bdlkt_require_combine > 0)
            {
                return GameManager.gameData.smithy_config.bdlkt_require_combine;
            }
            else
            {
                return 10;
            }
        }
    }

    private int selectedIndex = -1;

    public MysticClassSelectionController mysticSelectClassMenu;
    public UIButton btnClassSelection = null;
    /// <summary>
    /// Empty until a class is picked; OnClickBtnReroll refuses to send while it is empty.
    /// </summary>
    private string strClassSelection = "";
    void Start()
    {

    }

    private void OnEnable()
    {
        bdlktItem = GameManager.playerUser.GetItemByParentId(GameManager.gameData.smithy_config.bacdauluyenkimthuat_id);
        btnClassSelection.normalSprite = "create_bt_unknown";
        ClearView();
        // The links start out drawn from the class button.
        SetLinkToToggle(btnClassSelection.gameObject);
    }

    private void ClearView()
    {
        for (int i = 0; i < listItemSelected.Length; i++)
        {
            listItemSelected[i] = null;
        }
        for (int i = 0; i < listSlotItem.Count; i++)
        {
            listSlotItem[i].GetComponent<MysticUpgradeNormalItem>().ClearData();
        }
        this.strClassSelection = string.Empty;
        btnClassSelection.normalSprite = string.Format("create_bt_unknown");
        RefreshStaticInfo();
    }

    /// <summary>
    /// Depends only on all five slots being filled; the stone count is shown separately in
    /// LblBacDau.
    /// </summary>
    bool CanReroll
    {
        get
        {
            for (int i = 0; i < listItemSelected.Length; i++)
            {
                if (listItemSelected[i] == null) return false;
            }

            return true;
        }
    }

    void RefreshView()
    {
        for (int i = 0; i < listSlotItem.Count; i++)
        {
            if (i < listItemSelected.Length)
            {
                listSlotItem[i].GetComponent<MysticUpgradeNormalItem>().LoadData(listItemSelected[i]);
            }
        }

        RefreshStaticInfo();
    }
    void RefreshStaticInfo()
    {
        BtnReroll.GetComponent<UIButton>().isEnabled = CanReroll;

        int totalReserve = 0;
        if (bdlktItem != null)
        {
            totalReserve = bdlktItem.quantity;
        }

        // E.g. 4 owned of 10 required gives "[ff0000]4[-]/10".
        LblBacDau.GetComponent<UILabel>().text = string.Format("{0}/{1}", (totalReserve < requireQuantity ? "[ff0000]" : "[00ff00]") + totalReserve + "[-]", requireQuantity);
    }



    public void OnClickBtnSlotItem(GameObject obj)
    {
        // Candidates are unequipped quality 4, level 60 items that are not set items; items
        // already in other slots are then removed.
        var list = GameManager.playerUser.
            listItem.FindAll(x => x.qualityNum == 4 && x.level == 60 && !x.equipped && !x.isSetItem);

        for(int i = 0;i< listItemSelected.Length; i++)
        {
            if (listItemSelected[i] != null && !string.IsNullOrEmpty(listItemSelected[i].id))
            {
                list.Remove(listItemSelected[i]);
            }
        }

        PopupMenuController.staticScript.PopupSelectItem.ShowPopup(list, OnSelectedItem);
        // The slot name must parse to 0–4 for OnSelectedItem's index.
        selectedIndex = MzConverter.SafeConvertStringToInt(obj.name);
    }

    private void AutoFillItem()
    {
        var list = GameManager.playerUser.listItem.FindAll(x => x.qualityNum == 4 && x.level == 60 && !x.equipped && !x.isSetItem);

        // Fills all five slots from the first five candidates only when at least five exist;
        // otherwise the slots stay as they were.
        if (list.Count >= 5)
        {
            for (int i = 0; i < listItemSelected.Length; i++)
            {
                listItemSelected[i] = list[i];
            }
        }
        RefreshView();
    }

    private void OnSelectedItem(ItemScript item)
    {
        listItemSelected[selectedIndex] = item;
        RefreshView();
    }

    public void OnClickToggleClass(GameObject obj)
    {
        obj.GetComponent<UIToggle>().Set(true);
        SetLinkToToggle(obj);
    }
    private void SetLinkToToggle(GameObject obj)
    {
        for (int i = 0; i < listLink.Count; i++)
        {
            if (i < listSlotItem.Count)
            {
                // Each link starts at the toggle's world position, is stretched to the distance
                // and is turned toward its slot; e.g. from (0,0) to (30,40) gives width 50 and
                // about 53.13 degrees.
                listLink[i].transform.position = obj.transform.position;
                Vector2 start = obj.transform.localPosition;
                Vector2 end = listSlotItem[i].transform.localPosition;
                float dist = Vector2.Distance(start, end);
                listLink[i].GetComponent<UIWidget>().width = (int)dist;
                float angle = Mathf.Atan2(end.y - start.y, end.x - start.x) * Mathf.Rad2Deg;
                listLink[i].transform.localRotation = Quaternion.Euler(0, 0, angle);
                listLink[i].SetActive(true);
            }
            else
            {
                listLink[i].SetActive(false);
            }
        }
    }


    public void OnClickBtnReroll()
    {
        // A class must be chosen before anything is sent.
        if (string.IsNullOrEmpty(this.strClassSelection))
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.Bls_SelectClass);
            return;
        }
        var requestForm = new RerollRequestForm();
        requestForm.clz = this.strClassSelection;

        requestForm.id = new List<string>();
        for (int i = 0; i < listItemSelected.Length; i++)
        {
            if (listItemSelected[i] != null)
            {
                requestForm.id.Add(listItemSelected[i].id);
            }
        }

        var data = MzConverter.ToJson(requestForm);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlRerollHkItem, data, OnRerollSuccess));
    }

    private void OnRerollSuccess(string result)
    {
        RewardScript rewardPack = MzConverter.JsonToObject<RewardScript>(result);

        List<string> listName = new List<string>();

        for (int i = 0; i< listItemSelected.Length; i++)
        {
            // Relies on all five slots being filled, which CanReroll requires before the button is
            // enabled.
            listName.Add(listItemSelected[i].code);
            //Remove old item
            GameManager.playerUser.RemoveItem(listItemSelected[i]);
            listItemSelected[i] = null;
        }

        HudEffectController.staticScript.SocketItemEffect.ShowByListName(rewardPack.item, listName, delegate ()
         {
             PopupMenuController.staticScript.PopupEquipmentInfo.ShowPopup(rewardPack.item);
         });

        //Add new item
        GameManager.playerUser.AddReward(rewardPack);

        // Deducts requireQuantity stones from the stack looked up on enable.
        GameManager.playerUser.UsingItem(bdlktItem, requireQuantity);

        ClearView();
    }

    #region RerollRequestJson
    /// <summary>
    /// Request body; its field names become the JSON keys.
    /// </summary>
    class RerollRequestForm
    {
        public List<string> id;
        public string clz;
    }
    #endregion


    public void OnClickBtnClassSelection()
    {
        this.mysticSelectClassMenu.ShowClassSelection(OnSubmitClassSelection);
    }

    private void OnSubmitClassSelection(string name)
    {
        // The sprite name is built from the raw name, even for names the switch does not map.
        btnClassSelection.normalSprite = string.Format("create_bt_{0}_active", name);
        // Maps each known class name to the code sent in the request; an unknown name leaves the
        // previous code in place.
        switch (name)
        {
            case "thieulam":
                this.strClassSelection = "THIEU_LAM";
                break;
            case "caibang":
                this.strClassSelection = "CAI_BANG";
                break;
            case "ngamy":
                this.strClassSelection = "NGA_MY";
                break;
            case "duongmon":
                this.strClassSelection = "DUONG_MON";
                break;
            case "vodang":
                this.strClassSelection = "VO_DANG";
                break;
            case "ngudoc":
                this.strClassSelection = "NGU_DOC";
                break;
            case "thiennhan":
                this.strClassSelection = "THIEN_NHAN";
                break;
            case "thienvuong":
                this.strClassSelection = "THIEN_VUONG";
                break;
            case "thuyyen":
                this.strClassSelection = "THUY_YEN";
                break;
        }
    }
}
