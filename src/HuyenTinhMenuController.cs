/*
 * Drives a three-tab crafting menu. Each tab lets the player pick items from
 * GameManager.playerUser.listItem through a shared selection popup, enables its action button only
 * when the required slots are filled, and posts a JSON request through RequestManager. On a
 * success callback the local inventory is updated to match, with items removed or consumed and the
 * reward added, before the view is rebuilt. The callbacks read the slot contents as they stand
 * when the response arrives. SelectTab is the one path that shows a group and reloads its view,
 * and EnableMenu always opens tab 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class HuyenTinhMenuController : MzMenuController {
    
    #region TAB
    /// <summary>
    /// Values match the indexes in listTab and listGroup and the integer names of the tab objects
    /// read in OnClickTab.
    /// </summary>
    public enum HuyenTinhTab
    {
        CheTao = 0, KhamNam = 1, NangCap = 2
    }
    
    public List<GameObject> listTab;
    public List<GameObject> listGroup;

    /// <summary>
    /// Stays at -1 until the first SelectTab call, which EnableMenu makes.
    /// </summary>
    int currentMenu = -1;
    #endregion
    
    #region CHE TAO
    public MysticUpgradeNormalItem CheTaoItemSelected;
    public MysticUpgradeNormalItem CheTaoRequire;
    public UIButton BtnCheTao;

    /// <summary>
    /// The player's own stack of the create material, looked up by parent id. It is null when the
    /// player has none, which keeps BtnCheTao disabled.
    /// </summary>
    ItemScript itemCheTaoRequire;
    #endregion

    #region KHAM NAM
    public MysticUpgradeNormalItem KhamNamItemSelected;
    public MysticUpgradeNormalItem KhamNamHuyenTinh;
    public MysticUpgradeNormalItem KhamNamDa;
    public MysticUpgradeNormalItem KhamNamRequire;
    public UIButton BtnKhamNam;

    ItemScript itemKhamNanRequire;
    
    /// <summary>
    /// Read from game config on each use, so the quantity check and the amount consumed always
    /// agree.
    /// </summary>
    int qttRequireKhamNam
    {
        get
        {
            return GameManager.gameData.huyentinh_config.material_option_qtt;
        }
    }

    #endregion
    
    #region NANG CAP
    public MysticUpgradeNormalItem UpgradeItemSelected;
    public GameObject ItemScroll;
    public GameObject Highlight;
    public GameObject BtnFilter;
    public UILabel LblName;
    public UIButton BtnNangCap;

    /// <summary>
    /// Indexes 0 to 5 are compared to qualityNum. Index 6, the last entry, turns off the quality
    /// check.
    /// </summary>
    List<string> _listFilter = new List<string>(){"Trắng", "Lục", "Lam", "Tím", "Vàng", "Đỏ", "Tất cả"};
    ItemScript upgradeSelectedItem = null;
    /// <summary>
    /// 6 selects the show-all entry of _listFilter.
    /// </summary>
    int filterQuality = 6;
    /// <summary>
    /// Number of copies consumed by a successful upgrade and shown as the target in LblName, e.g.
    /// owning 2 shows "2/3".
    /// </summary>
    int qttUpgrade = 3;
    
    #endregion
    
    #region Base Method
    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);
        SelectTab(0);
    }

    public override void DisableMenu()
    {
        base.DisableMenu();
    }
    #endregion

    /// <summary>
    /// Toggles and groups are paired by index, so listGroup must have at least as many entries as
    /// listTab, and every other pair is switched off. An index outside the enum only changes the
    /// toggles and loads no view.
    /// </summary>
    private void SelectTab(int index)
    {
        currentMenu = index;
        for (int i = 0; i < listTab.Count; i++)
        {
            listTab[i].GetComponent<UIToggle>().Set(i == currentMenu);
            listGroup[i].SetActive(i == currentMenu);
        }
        switch (index)
        {
            case (int)HuyenTinhTab.CheTao:
                LoadViewCheTao();
                break;
            case (int)HuyenTinhTab.KhamNam:
                LoadViewKhamNam();
                break;
		case (int)HuyenTinhTab.NangCap:
                LoadUpgradeView();
                break;
        }
    }

    #region Chuyen Tab
    // Su kien nut button
    public void OnClickTab(GameObject obj)
    {
        // Tab objects must be named with the tab's integer value, e.g. "1" opens KhamNam.
        int index = MzConverter.SafeConvertStringToInt(obj.name);
        SelectTab(index);
    }
    #endregion


    #region CHE TAO

    void CheckConditionCheTao()
    {
		BtnCheTao.isEnabled = CheTaoItemSelected.itemScript != null && itemCheTaoRequire != null;
    }
    
    /// <summary>
    /// Clearing the chosen item means each visit starts with an empty slot. The required-material
    /// slot is refilled from the current inventory, and its label uses the item data name, so it
    /// still shows when the player owns none.
    /// </summary>
    void LoadViewCheTao()
    {
        CheTaoItemSelected.ClearData();

        CheTaoRequire.transform.Find("Label").GetComponent<UILabel>().text = GameManager.gameData.GetItemData(GameManager.gameData.huyentinh_config.material_create).name;
        itemCheTaoRequire = GameManager.playerUser.GetItemByParentId(GameManager.gameData.huyentinh_config.material_create);
        CheTaoRequire.LoadData(itemCheTaoRequire);

        CheckConditionCheTao();
    }
    
    /// <summary>
    /// Offers only unequipped, non-mount equipment whose qualityNum is 4 and whose level is exactly
    /// 80. An item at level 79 or quality 3 is left out.
    /// </summary>
    public void OnClickBtnSelectCheTaoItem()
    {
	    List<ItemScript> listItem = new List<ItemScript>();
	    for (int i = 0; i < GameManager.playerUser.listItem.Count; i++)
	    {
		    ItemScript itemScript = GameManager.playerUser.listItem[i];
		    if (itemScript.IsEquipment && itemScript.qualityNum == 4 
				    && !itemScript.equipped && itemScript.itemType != ItemScript.ItemType.MOUNT
				    && itemScript.level == 80)
		    {
			    listItem.Add(itemScript);
		    }
	    }
        PopupMenuController.staticScript.PopupSelectItem.ShowPopup(listItem
		        , (select) => {
			        CheTaoItemSelected.LoadData(select);
			        CheckConditionCheTao();
		        });
    }
    
    public void OnClickBtnCheTaoItem ()
    {
        if (CheTaoItemSelected.itemScript != null && itemCheTaoRequire != null)
        {
            // Having the stack is not enough. With quantity 0 the player gets a not-enough message
            // naming the material, and no request is sent.
            if(itemCheTaoRequire.quantity > 0)
            {
				JSONObject jsonResult = new JSONObject();
				jsonResult.AddField("item_id", CheTaoItemSelected.itemScript.id);
	            StartCoroutine(RequestManager.staticScript.RequestPost(
					GameAPI.UrlHuyenTinhCreate
					, jsonResult.ToString()
					, CheTaoItemSuccess
					));
			}
			else 
			{
				SystemManager.staticScript.DialogMessage.ShowMessage (string.Format(GameText.NotEnoughQuantityItem, itemCheTaoRequire.GetItemName));
			}
        }
    }

    /// <summary>
    /// Removes the selected item locally and consumes exactly one create material to mirror the
    /// server, then adds the reward. The view reload and the info popup wait for the craft effect
    /// to finish, and the reload also empties the selected slot.
    /// </summary>
    void CheTaoItemSuccess(string result)
    {
            RewardScript reward = MzConverter.JsonToObject<RewardScript>(result);
            GameManager.playerUser.RemoveItem(CheTaoItemSelected.itemScript);
            GameManager.playerUser.UsingItem(itemCheTaoRequire, 1);
            GameManager.playerUser.AddReward(reward);
	        HudEffectController.staticScript.CraftItemEffect.ShowByName(reward.item, () =>
	        {
		        LoadViewCheTao();
		        PopupMenuController.staticScript.PopupEquipmentInfo.ShowPopup(reward.item);
	        });
    }

    #endregion


    #region KHAM NAM
    
    void CheckConditionKhamNam()
    {
        // All four slots must be filled, including the player's stack of the option material. The
        // stack's size is checked only when the button is pressed.
        BtnKhamNam.isEnabled = KhamNamItemSelected.itemScript != null && KhamNamHuyenTinh.itemScript != null && KhamNamDa.itemScript != null && itemKhamNanRequire != null;
    }
    
    void LoadViewKhamNam()
    {
        // All three pick slots are cleared, so coming back to this tab discards earlier choices.
        KhamNamItemSelected.ClearData();
        KhamNamHuyenTinh.ClearData();
        KhamNamDa.ClearData();
        
        KhamNamRequire.transform.Find("Label").GetComponent<UILabel>().text = GameManager.gameData.GetItemData(GameManager.gameData.huyentinh_config.material_option).name + " x" + GameManager.gameData.huyentinh_config.material_option_qtt;
        itemKhamNanRequire = GameManager.playerUser.GetItemByParentId(GameManager.gameData.huyentinh_config.material_option);
        KhamNamRequire.LoadData(itemKhamNanRequire);

        CheckConditionKhamNam();
    }
    
    public void OnClickBtnSelectKhamNamItem()
    {
        List<ItemScript> listItem = new List<ItemScript>();
        for (int i = 0; i < GameManager.playerUser.listItem.Count; i++)
        {
            ItemScript itemScript = GameManager.playerUser.listItem[i];
            // Only items flagged by IsRealFukingHuyenTinh that are unequipped, not mounts, and
            // still have a free socket are offered.
            if (itemScript.IsRealFukingHuyenTinh && !itemScript.equipped && itemScript.itemType != ItemScript.ItemType.MOUNT
                && itemScript.socketAvailable > 0)
            {
                listItem.Add(itemScript);
            }
        }
        PopupMenuController.staticScript.PopupSelectItem.ShowPopup(listItem
		        , (select) => {
			        KhamNamItemSelected.LoadData(select);
			        // The stone list depends on the selected item's type, so a stone chosen
			        // earlier may no longer fit and is dropped.
			        KhamNamDa.ClearData();
			        CheckConditionKhamNam();
		        });
    }
    
    public void OnClickBtnSelectKhamNamHuyenTinh()
    {
        List<ItemScript> listItem = new List<ItemScript>();
        for (int i = 0; i < GameManager.playerUser.listItem.Count; i++)
        {
            ItemScript itemScript = GameManager.playerUser.listItem[i];
            if(itemScript.itemType == ItemScript.ItemType.HUYENTINH)
            {
                listItem.Add(itemScript);
            }
        }
        PopupMenuController.staticScript.PopupSelectItem.ShowPopup(listItem
		        , (select) => {
			        KhamNamHuyenTinh.LoadData(select);
			        CheckConditionKhamNam();
		        });
    }
    
    public void OnClickBtnSelectKhamNamStone()
    {
        // The stone filter below reads the selected item's type, so it cannot run until an item is
        // chosen.
        if (KhamNamItemSelected.itemScript == null)
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MES_HT_SELECTITEMFIRST);
            return;
        }

        List<ItemScript> listItem = new List<ItemScript>();
        for (int i = 0; i < GameManager.playerUser.listItem.Count; i++)
        {
            ItemScript itemScript = GameManager.playerUser.listItem[i];
            // A stone is offered only if its valid_equip list holds the selected item's ItemType
            // enum name, as produced by ToString.
            if(itemScript.itemType == ItemScript.ItemType.HUYENTINHSTONE 
                && itemScript.itemData.valid_equip.Exists(x=>x.Equals(KhamNamItemSelected.itemScript.itemType.ToString())))
            {
                listItem.Add(itemScript);
            }
        }
        PopupMenuController.staticScript.PopupSelectItem.ShowPopup(listItem
		        , (select) => {
			        KhamNamDa.LoadData(select);
			        CheckConditionKhamNam();
		        });
    }
    
    public void OnClickBtnKhamNamItem()
    {
        if (KhamNamItemSelected.itemScript != null && KhamNamHuyenTinh.itemScript != null && KhamNamDa.itemScript != null && itemKhamNanRequire != null)
        {
                // E.g. with material_option_qtt at 5, a stack of 4 shows the not-enough message
                // and sends nothing.
                if(itemKhamNanRequire.quantity >= qttRequireKhamNam)
                {
					JSONObject jsonResult = new JSONObject();
                    jsonResult.AddField("item_id", KhamNamItemSelected.itemScript.id);
                    jsonResult.AddField("huyentinh_id", KhamNamHuyenTinh.itemScript.id);
                    jsonResult.AddField("stone_id", KhamNamDa.itemScript.id);
                    StartCoroutine(RequestManager.staticScript.RequestPost(
						GameAPI.UrlHuyenTinhCombine
						, jsonResult.ToString()
	                    , KhamNamItemSuccess
						));
			    }
			    else
                {
				    SystemManager.staticScript.DialogMessage.ShowMessage (string.Format(GameText.NotEnoughQuantityItem, itemKhamNanRequire.GetItemName));
                }
        }
        else
        {
            // Any empty slot, including owning none of the option material, lands here with a
            // generic material message.
            SystemManager.staticScript.DialogMessage.ShowMessage (string.Format(GameText.NotEnoughQuantityItem, GameText.ITEM_MATERIAL));
        }
    }

    /// <summary>
    /// Mirrors the server locally: the equipment is removed, one crystal and one stone are consumed
    /// along with qttRequireKhamNam of the option material, and the reward is added. The effect
    /// receives the codes of all four inputs, read after the inventory calls. Only when the effect
    /// ends is the view reset and the resulting item shown.
    /// </summary>
    void KhamNamItemSuccess(string result)
    {
            RewardScript reward = MzConverter.JsonToObject<RewardScript>(result);
            GameManager.playerUser.RemoveItem (KhamNamItemSelected.itemScript);
            GameManager.playerUser.UsingItem (KhamNamHuyenTinh.itemScript, 1);
            GameManager.playerUser.UsingItem (KhamNamDa.itemScript, 1);
            GameManager.playerUser.UsingItem (itemKhamNanRequire, qttRequireKhamNam);
            GameManager.playerUser.AddReward (reward);
	        HudEffectController.staticScript.SocketItemEffect.ShowByListName(reward.item, new List<string>()
			        {
				        KhamNamItemSelected.itemScript.code
				        , KhamNamHuyenTinh.itemScript.code
				        , KhamNamDa.itemScript.code
				        , itemKhamNanRequire.code
			        }, () =>
	        {
		        LoadViewKhamNam();
		        PopupMenuController.staticScript.PopupEquipmentInfo.ShowPopup(reward.item);
	        });
    }
    #endregion
    
    #region UPGRADE

    void LoadUpgradeView ()
    {
        // Resets the filter to show-all each time the tab opens. The selected item and the
        // highlight are kept.
        OnSelectFilter(6);
    }
    
    public void OnClickBtnFilter()
    {
        PopupMenuController.staticScript.PopupFilterItemTrade.ShowPopup(GameText.LBL_FILTER, _listFilter, OnSelectFilter);
    }

    /// <summary>
    /// Called both from the filter popup and internally. The index must be within _listFilter's
    /// range of 0 to 6.
    /// </summary>
    void OnSelectFilter (int index)
    {
        filterQuality = index;
        BtnFilter.transform.GetChild(0).GetComponent<UILabel>().text = _listFilter[index];
            
        // The detail panel is reloaded first, so it reflects the current selection even when that
        // item is outside the new filter.
        ReloadViewItem ();
        RefreshScroll ();
    }

    void RefreshScroll ()
    {
        List<ItemScript> listItem = new List<ItemScript>();
        for (int i = 0; i < GameManager.playerUser.listItem.Count; i++)
        {
            ItemScript itemScript = GameManager.playerUser.listItem[i];
            // Only crystal and stone types are listed, and index 6 skips the quality comparison.
            if(itemScript.itemType == ItemScript.ItemType.HUYENTINHSTONE || itemScript.itemType == ItemScript.ItemType.HUYENTINH)
            {
                if(filterQuality == 6 || itemScript.qualityNum == filterQuality)
                {
                    listItem.Add(itemScript);
                }
            }
        }
        // The list is sorted before the scroll is loaded, so the scroll shows items in the
        // comparer's order.
        listItem.Sort(Common.CompareItemQualityLevel);
        ItemScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll(listItem);
    }
    
    public void OnClickItem(GameObject obj)
    {
        // The clicked cell carries its ItemScript on InventroyObjectScript.
        upgradeSelectedItem = obj.GetComponent<InventroyObjectScript>().itemScript;
        // Reparenting the highlight to the cell and zeroing its local position centers it there,
        // so it moves with the cell when the list scrolls.
        Highlight.transform.parent =  obj.transform;
        Highlight.transform.localPosition = Vector3.zero;
        Highlight.SetActive(true);
        ReloadViewItem ();
    }
    
    void ReloadViewItem ()
    {
        if(upgradeSelectedItem != null)
        {
            UpgradeItemSelected.LoadData(upgradeSelectedItem);
            // Shows the name above owned/needed, e.g. "Name\n4/3" when four are owned.
            LblName.text = string.Format("{0}\n{1}/{2}", upgradeSelectedItem.GetItemName, upgradeSelectedItem.quantity, qttUpgrade);
            Highlight.SetActive(true);
        }
        else
        {
            UpgradeItemSelected.ClearData();
            LblName.text = string.Empty;
            Highlight.SetActive(false);
        }
        // Enabled only for a loaded item with at least 3 copies; 2 copies leave it disabled.
        BtnNangCap.isEnabled = UpgradeItemSelected.itemScript != null && UpgradeItemSelected.itemScript.quantity >= 3;
    }
    
    public void OnClickBtnUpgradeMaterial()
    {
        if(UpgradeItemSelected.itemScript != null && UpgradeItemSelected.itemScript.quantity >= 3)
        {
            JSONObject jsonResult = new JSONObject();
            // The item's type picks both the endpoint and the JSON key: item_id for a crystal and
            // stone_id for a stone. Any other type sends nothing.
            if(UpgradeItemSelected.itemScript.itemType == ItemScript.ItemType.HUYENTINH)
            {
                jsonResult.AddField("item_id", UpgradeItemSelected.itemScript.id);
                StartCoroutine(RequestManager.staticScript.RequestPost(
	                GameAPI.UrlHuyenTinhUpgradeHuyenTinh
					, jsonResult.ToString()
					, UpgradeMaterialSuccess
					));
            }
            else
            if(UpgradeItemSelected.itemScript.itemType == ItemScript.ItemType.HUYENTINHSTONE)
            {
                jsonResult.AddField("stone_id", UpgradeItemSelected.itemScript.id);
                StartCoroutine(RequestManager.staticScript.RequestPost(
	                GameAPI.UrlHuyenTinhUpgradeStone
					, jsonResult.ToString()
					, UpgradeMaterialSuccess
					));
            }
        }
    }

    /// <summary>
    /// Both outcomes consume copies of the selected item: qttUpgrade on success, or
    /// qtt_upgrade_fail from config on failure. The reward is added only on success, and then the
    /// detail panel and the list are refreshed so the new quantity and any new item appear.
    /// </summary>
    void UpgradeMaterialSuccess(string result)
    {
            UpgradeHuyenTinhResponse reward = MzConverter.JsonToObject<UpgradeHuyenTinhResponse>(result);
            if(reward.success)
            {
                GameManager.playerUser.UsingItem(upgradeSelectedItem, qttUpgrade);
	            GameManager.playerUser.AddReward(reward.GetReward());

				SystemManager.staticScript.DialogMessage.ShowMessage(GameText.LBL_SUCCESS);
            }
            else
            {
                GameManager.playerUser.UsingItem(upgradeSelectedItem, GameManager.gameData.huyentinh_config.qtt_upgrade_fail);
         		SystemManager.staticScript.DialogMessage.ShowMessage(GameText.LBL_FAILURE);
            }
            if(upgradeSelectedItem != null)
            {
                ReloadViewItem ();
		        RefreshScroll ();
            }
            else
            {
                // Re-applying the current filter reloads the empty detail panel and rebuilds the
                // list.
                OnSelectFilter (filterQuality);
            }
    }
    
    /// <summary>
    /// Shape of the upgrade response, where item or stone carries the upgraded result.
    /// </summary>
    public class UpgradeHuyenTinhResponse
    {
        public bool success;
        public ItemScript item;
        public ItemScript stone;
        
        /// <summary>
        /// Wraps the result in a RewardScript for AddReward, preferring item over stone. If both
        /// are null, the reward holds no item.
        /// </summary>
        public RewardScript GetReward ()
        {
            RewardScript re = new RewardScript ();
            if (item != null)
            {
                re.item = item;
            }
            else if (stone != null)
            {
                re.item = stone;
            }
            return re;
        }

    }
}
#endregion
