/*
 * Drives the blacksmith menu with three tab groups. On enable it builds one forgeable entry per
 * equipment type from config and the player's inventory, then hands the list to an infinite
 * scroll. OnLoadItem wires each row's forge button, and a click posts the chosen entry's material
 * ids to the server. The reply adds the new item, deducts the materials and rebuilds the list. The
 * upgrade tab lets the player fill slots from a filtered, sorted popup; the Stt setter shows the
 * matching group and empties those slots on entry.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class MysticMenuController : MzMenuController
{
    #region Variable Public

    public GameObject GroupHkNormal;
    public GameObject GroupHkUpgrade;
    public GameObject GroupRemakeHKMP;

    public GameObject ItemScroll;

    public List<GameObject> ListItemChoose;

    public GameObject LblHkUpgradeQuantityRequired;
    public GameObject BtnThieulam;
    #endregion

    #region Variable Private
    /// <summary>
    /// Indexed in step with listSprite and with item type i + 1 in InitListItem, so both tables
    /// must keep the same order and hold at least ten entries.
    /// </summary>
    private List<string> listName = new List<string>
    {
        GameText.Bls_HkWeapon,
        GameText.Bls_HkHelm,
        GameText.Bls_HkArmor,
        GameText.Bls_HkGlove,
        GameText.Bls_HkBelt,
        GameText.Bls_HkBoot,
        "",
        GameText.Bls_HkNecklace,
        GameText.Bls_HkJewelry,
        GameText.Bls_HkRing
    };
    private List<string> listSprite = new List<string>
    {
        "icon_thorenthanbi_vukhi",
        "icon_thorenthanbi_mu",
        "icon_thorenthanbi_ao",
        "icon_thorenthanbi_baotay",
        "icon_thorenthanbi_thatlung",
        "icon_thorenthanbi_giay",
        "",
        "icon_thorenthanbi_daychuyen",
        "icon_thorenthanbi_ngocboi",
        "icon_thorenthanbi_nhan"
    };

    /// <summary>
    /// Backing field for Stt; it is assigned only through the property, so the three groups stay in
    /// sync with it.
    /// </summary>
    private ViewType _viewType;
    private List<MysticItem> listItem;

    /// <summary>
    /// The upgrade slot whose click opened the selection popup; OnSelectedItem loads the pick into
    /// it.
    /// </summary>
    private GameObject ItemChoosedObj;
    /// <summary>
    /// The entry being forged; ForgeItemSuccess reads its material ids and requirements, so it must
    /// stay set until the reply arrives.
    /// </summary>
    private MysticItem focusItem;

    #endregion


    #region property
    public ViewType Stt
    {
        get
        {
            return _viewType;
        }
        set
        {
            _viewType = value;
            // Exactly one of the three groups is active after any assignment.
            GroupHkNormal.SetActive(value == ViewType.HkNormal);
            GroupHkUpgrade.SetActive(value == ViewType.HkUpgrade);
            GroupRemakeHKMP.SetActive(value == ViewType.RemakeHKMP);

            // Entering the upgrade tab always starts with empty slots.
            if (value == ViewType.HkUpgrade)
            {
                ClearDataHkUpgrade();
            }
        }
    }

    #endregion
    #region functions
    /// <summary>
    /// Rebuilds listItem from scratch from the current inventory, so quantities and canForge
    /// reflect the latest counts each time it runs.
    /// </summary>
    void InitListItem()
    {
        listItem = new List<MysticItem>();
        // Covers types 1 to 10; an entry is added only when its type is not MOUNT.
        for (int i = 0; i < 10; i++)
        {
            MysticItem u = new MysticItem
            {
                name = Common.StrColorQuality(listName[i], 4),
                code = listSprite[i],
                itemType = (ItemScript.ItemType)(i + 1)
            };

            if (u.itemType != ItemScript.ItemType.MOUNT)
            {
                u.listParentIdMaterial = new List<string>(new string[] {
                GameManager.gameData.smithy_config.manhhoangkim_id,
                GameManager.gameData.smithy_config.bipho_id,
                GameManager.gameData.smithy_config.thanbikhoangthach_id
                });

                // Required count per material for this type, read from config; canForge reads the
                // first three.
                u.listQuantityRequire = GameManager.gameData.smithy_config.thanbi_material_require.GetMaterialRequire((ItemScript.ItemType)(i + 1));

                u.listQuantity = new List<int>();
                u.listIdMaterial = new List<string>();
                for (int j = 0; j < 3; j++)
                {
                    // A missing material records 0 owned and an empty id, which keeps the three
                    // lists aligned by index.
                    ItemScript s = GameManager.playerUser.GetItemByParentId(u.listParentIdMaterial[j]);
                    if (s != null)
                    {
                        u.listQuantity.Add(s.quantity);
                        u.listIdMaterial.Add(s.id);
                    }
                    else
                    {
                        u.listQuantity.Add(0);
                        u.listIdMaterial.Add(string.Empty);
                    }
                }

                listItem.Add(u);
            }
        }
    }

    /// <summary>
    /// subMenu is ignored; the menu always opens on the normal tab with a freshly built list.
    /// </summary>
    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(0);
        Stt = ViewType.HkNormal;
        InitListItem();
        RefreshView();

    }
    public override void DisableMenu()
    {
        base.DisableMenu();
    }

    void RefreshView()
    {

        // Each created row is passed to OnLoadItem so its forge button can be wired.
        ItemScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll(listItem, OnLoadItem);
    }

    void OnLoadItem(GameObject obj)
    {
        // Set replaces any earlier handler on the button. The delegate reads mysticItem only when
        // clicked, so a reused row forges whatever entry it shows at that moment.
        EventDelegate.Set(obj.GetComponent<MysticItemObject>().BtnForge.GetComponent<UIButton>().onClick, delegate ()
       {
           OnClickForgeItem(obj.GetComponent<MysticItemObject>().mysticItem);
       });
    }

    void OnClickForgeItem(MysticItem item)
    {
        // Clicks on entries that lack materials are ignored.
        if (item.canForge)
        {
            focusItem = item;
            RequestForgeItem();
        }
    }

    void RequestForgeItem()
    {
        JSONObject data = new JSONObject();
        // The type is sent by enum name, and the materials as a JSON array of the player's item
        // ids in config order.
        data.AddField("type", focusItem.itemType.ToString());
        data.AddField("material_id", new JSONObject(MzConverter.ToJson(focusItem.listIdMaterial)));
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlForgeHkItem, data.ToString(), ForgeItemSuccess));
    }

    void ForgeItemSuccess(string result)
    {
        BlacksmithResponseData data = MzConverter.JsonToObject<BlacksmithResponseData>(result);
        List<string> listIconMaterial = new List<string>();
        List<ItemScript> listMaterial = new List<ItemScript>();
        // Material items are looked up before the deduction below so that their icon codes can
        // feed the effect.
        for (int i =  0;i< 3;i++)
        {
            ItemScript item = GameManager.playerUser.GetItemById(focusItem.listIdMaterial[i]);
            listMaterial.Add(item);
            listIconMaterial.Add(item.code);
        }

        if (data.success)
        {
            GameManager.playerUser.AddItem(data.item);
            // The effect plays with the material icons, and then the new item's info popup opens.
            HudEffectController.staticScript.SocketItemEffect.ShowByListName(data.item, listIconMaterial, delegate ()
            {
                PopupMenuController.staticScript.PopupEquipmentInfo.ShowPopup(data.item);
            });
        }
        else
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.LBL_FAILURE);
        }

        for (int i = 0; i < 3; i++)
        {
            // Deducts each material's required quantity, pairing index i of listMaterial with
            // index i of listQuantityRequire.
            GameManager.playerUser.UsingItem(listMaterial[i], focusItem.listQuantityRequire[i]);
        }

        // Rebuilds so the scroll shows the updated counts.
        InitListItem();
        RefreshView();

    }

    public void OnClickBtnHelper()
    {
        PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType(HelpsDetail.TypeHelp.THOREN_THANBI));
    }
    #endregion

    #region Event Buttons
    public void OnBtnHkNormalClick()
    {
        Stt = ViewType.HkNormal;
    }

    public void OnBtnHkUpgradeClick()
    {
        Stt = ViewType.HkUpgrade;
    }

    public void OnBtnRemakeHKMPClick()
    {
        Stt = ViewType.RemakeHKMP;
    }

    public void OnChooseItemClick(GameObject obj)
    {
        ItemChoosedObj = obj;

        // Candidates are unequipped equipment of quality at least 1 that is not MOUNT.
        List<ItemScript> listItem = new List<ItemScript>();

        for (int i = 0; i < GameManager.playerUser.listItem.Count; i++)
        {
            ItemScript item = GameManager.playerUser.listItem[i];

            if (item.IsEquipment && item.qualityNum >= 1 && !item.equipped && item.itemType != ItemScript.ItemType.MOUNT)
            {
                listItem.Add(item);
            }
        }

        Comparison<ItemScript> comparison = CompareItemByQuality;
        listItem.Sort(comparison);

        PopupMenuController.staticScript.PopupSelectItem.ShowPopup(listItem, OnSelectedItem);

    }

    /// <summary>
    /// Sorts by quality descending, then by meta_power descending; e.g. quality 4 comes before
    /// quality 3, and between two quality 4 items, power 900 comes before 500.
    /// </summary>
    int CompareItemByQuality(ItemScript a, ItemScript b)
    {
        var result = 0;
        var x = a.qualityNum;
        result = -x.CompareTo(b.qualityNum);

        if (result != 0) return result;

        return -a.meta_power.CompareTo(b.meta_power);
    }

    void OnSelectedItem(ItemScript item)
    {  
        // Null when no slot was clicked first.
        if(ItemChoosedObj != null)
        {
            ItemChoosedObj.GetComponent<MysticUpgradeNormalItem>().LoadData(item);

        }
    }

    public void OnBtnTrungLuyenClick()
    {
        bool canUpgrade = true;
        // Every slot must hold an item with an id; the first empty slot stops the check.
        for (int i = 0; i < ListItemChoose.Count; i++)
        {
            if (!ListItemChoose[i].GetComponent<MysticUpgradeNormalItem>().validate)
            {
                canUpgrade = false;
                break;
            }
        }

        if (!canUpgrade)
        {
            SystemManager.staticScript.DialogMessage.ShowMessage("Chưa đủ 5 đồ");
        }
        else
        {
            SystemManager.staticScript.ConfirmMessage.ShowMessage("Mời bạn click lại", null);
        }
    }

    public void ClearDataHkUpgrade()
    {
        for (int i = 0; i < ListItemChoose.Count; i++)
        {
            ListItemChoose[i].GetComponent<MysticUpgradeNormalItem>().ClearData();
        }
        // Also hides the required-quantity label.
        LblHkUpgradeQuantityRequired.SetActive(false);
    }
    #endregion

    public enum ViewType
    {
        HkNormal,
        HkUpgrade,
        RemakeHKMP
    }

}

/// <summary>
/// Shape of the forge reply: the created item and whether forging succeeded.
/// </summary>
public class BlacksmithResponseData
{
    public ItemScript item;
    public bool success;
}

/// <summary>
/// One forgeable entry. Its four lists are parallel, indexed 0 to 2 for the three materials.
/// </summary>
public class MysticItem
{
    public string name;
    public string code;
    public ItemScript.ItemType itemType;
    public List<string> listParentIdMaterial;
    public List<string> listIdMaterial;
    public List<int> listQuantity;
    public List<int> listQuantityRequire;

    /// <summary>
    /// True only when each of the first three owned counts meets its requirement; e.g. owned 5, 2,
    /// 7 against required 3, 3, 3 fails at index 1.
    /// </summary>
    public bool canForge
    {
        get
        {
            for (int i = 0;i < 3;i ++)
            {
                if (listQuantity[i] < listQuantityRequire[i]) return false;
            }
            return true;
        }
    }
}
