// File path: Assets/Scripts/Npc/SkillClass/ThoRenController.cs
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs an NPC menu with four sub-panels, chosen by tab, and each panel's SubMenu index selects its
/// panel in listMenuObj and its toggle in listTabMenu. InitMenu binds the buttons. EnableMenu and
/// each tab click go through ResetInfoMenu, which shows the current panel and rebuilds its content.
/// Each panel follows the same flow: the player picks items or a group, a POST request goes out
/// through RequestManager, and the success callback updates GameManager.playerUser and redraws the
/// panel. The selection fields, such as _listitemScript, PgbkItemSelected and ItemBkSelected, are
/// read again by the reply handlers, so they decide what gets removed locally.
/// </summary>
public class ThoRenController : MzMenuController
{
    public static ThoRenController StaticScript;

    #region Trang bị rèn + phân giải
    [Header("Phan Giai Trang Bi")]
    [SerializeField]
    private List<Transform> listItemObject = new List<Transform>();		// Danh Sách Item
	[Header("Ren Trang Bi")]
	[SerializeField]
	private Transform groupGreen;		// Nhóm Xanh Lá
	[SerializeField]
	private Transform groupBlue;	// Nhóm Xanh Lam
	[SerializeField]
	private Transform groupPurple;	// Nhóm Tím
	
	/// <summary>
	/// Items placed in the first panel's slots, parallel to listItemObject. A null entry, or one
	/// with an empty id, counts as an empty slot. The size of six is replaced whenever the first
	/// panel is reset.
	/// </summary>
	private ItemScript[] _listitemScript = new ItemScript[6];
	/// <summary>
	/// listCodeItem, listIdItem and listItem are filled in OnBtnDungLuyenClick from the filled
	/// slots. The reply handler uses them, so they reflect what was sent, not the slots at reply
	/// time.
	/// </summary>
	private List<string> listCodeItem = new List<string>();
	private List<string> listIdItem = new List<string>();
	private List<ItemScript> listItem = new List<ItemScript>();
	/// <summary>
	/// Reward of the last successful request, kept for the callbacks that run after an effect
	/// finishes.
	/// </summary>
	private RewardScript lastReward = new RewardScript();
	/// <summary>
	/// Group index (0, 1 or 2) of the last combine request, read by OnRequestCombineItemSuccess to
	/// pick which material to deduct. It stays -1 until the first request.
	/// </summary>
	private int typeMaterialUsing = -1;
	
	/// <summary>
	/// Each value is used as an index into listMenuObj and listTabMenu, so both lists must follow
	/// this order.
	/// </summary>
	public enum SubMenu { PhanGiai, RenTrangBi, PhanGiaiBk, RenTrangBiBk }
	/// <summary>
	/// Starts at the first value and is kept across EnableMenu calls, so the menu reopens on the
	/// last tab used.
	/// </summary>
	private SubMenu CurrentSubMenu;
	#endregion

    #region Phan giai trang bi bach kim
    [Header("Phan Giai Trang Bi BK")]
    [SerializeField]
    private UIButton PgbkItemSelectedObj;		//Khung item muốn phân giải
    [SerializeField]
    private UIButton PgbkBtnPhanGiai;		//Nút phân giải
    private ItemScript PgbkItemSelected;	//Item trang bị selected
    #endregion

    #region Ren trang bi bach kim
    [Header("Ren Trang Bi BK")]
    [SerializeField]
    private UIButton RenBKItemSelectedObj;
    [SerializeField]
    private List<Transform> listRenBkMaterial;
    [SerializeField]
    private Transform RenBKItemReward;
    [SerializeField]
    private UIButton BtnRenBk;
    [SerializeField]
    private List<GameObject> listEffectRenBK;
    private ItemScript ItemBkSelected;
    #endregion

    #region Base Meu
    [SerializeField]
	private List<GameObject> listMenuObj;		// Danh sách menu
	[SerializeField]
	private List<UIToggle> listTabMenu;		// Danh sách tab menu
	[SerializeField]
	private GameObject BtnDungLuyen;	// Nút dùng luyện
	[SerializeField]
	private GameObject LblSilver;		// Tiền tệ dùng luyện
	[SerializeField]
	private GameObject prefapItem;		// Prefap item
    /// <summary>
    /// Slot index recorded by OnItemClick, so OnSelectedItem knows where to put the chosen item.
    /// </summary>
    private int indexSelect;
    #endregion
    
    /// <summary>
    /// EventDelegate.Set replaces the existing handler list, so binding again does not stack
    /// duplicate handlers.
    /// </summary>
    public override void InitMenu()
    {
        for (int i = 0; i < listTabMenu.Count; i++)
        {
            // Copied into a local inside the loop so each closure keeps its own tab object.
            var obj = listTabMenu[i].gameObject;
            EventDelegate.Set(listTabMenu[i].GetComponent<UIButton>().onClick, delegate
            {
                OnClickTabMenu(obj);
            });
        }
        //Init Event PGBK
        EventDelegate.Set(PgbkItemSelectedObj.onClick, OnClickSelectPhanGiaiBKItem);
        EventDelegate.Set(PgbkBtnPhanGiai.onClick, OnClickPgbkBtnPhanGiai);
        //Init Event Ren BK
        EventDelegate.Set(RenBKItemSelectedObj.onClick, OnClickSelectRenBkItem);
        EventDelegate.Set(BtnRenBk.onClick, OnClickBtnRenTrangBiBK);


        base.InitMenu();
	}
    /// <summary>
    /// Rebuilds the current panel on every open so counts and slots match the present inventory.
    /// </summary>
    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);
        ResetInfoMenu();
    }
    private void OnClickTabMenu(GameObject obj)
    {
        // Chooses the panel by the button's GameObject name. An unmatched name leaves
        // CurrentSubMenu as it was, so the previous panel is redrawn.
        switch (obj.name)
        {
            case "BtnPhanGiai":
                CurrentSubMenu = SubMenu.PhanGiai;
                break;
            case "BtnRenTrangBi":
                CurrentSubMenu = SubMenu.RenTrangBi;
                break;
            case "BtnPhanGiaiBK":
                CurrentSubMenu = SubMenu.PhanGiaiBk;
                break;
            case "BtnRenTrangBiBK":
                CurrentSubMenu = SubMenu.RenTrangBiBk;
                break;
        }
        ResetInfoMenu();
    }
    /// <summary>
    /// Hides every panel, shows and toggles the one at the CurrentSubMenu index, then reloads that
    /// panel. For the first panel a fresh slot array is allocated, which empties any slots filled
    /// earlier.
    /// </summary>
    private void ResetInfoMenu()
    {
        //Reset tab menu
        for (int i = 0; i < listTabMenu.Count; i++)
        {
            listMenuObj[i].SetActive(false);
        }
        listMenuObj[(int)CurrentSubMenu].SetActive(true);

        for (int i = 0; i < listTabMenu.Count; i++)
        {
            listTabMenu[i].Set(false);
        }
        listTabMenu[(int)CurrentSubMenu].Set(true);

        switch (CurrentSubMenu)
        {
            case SubMenu.PhanGiai:
                _listitemScript = new ItemScript[listItemObject.Count];
                ReloadListItem();
                break;
            case SubMenu.RenTrangBi:
                ReadyToEquievementItem();
                break;
            case SubMenu.PhanGiaiBk:
                ClearPhanGiaiBackKimView();
                LoadPhanGiaiBackKimView();
                break;
            case SubMenu.RenTrangBiBk:
                ClearRenBackKimView();
                LoadRenBackKimView();
                break;
        }
    }
    /// <summary>
    /// Fills the three group views and returns true when at least one group has enough material.
    /// For example, owning 3/5, 5/5 and 0/5 returns true.
    /// </summary>
    public bool ReadyToEquievementItem()
	{
		bool flag1 = LoadInfoGroupRen(groupGreen, GameManager.gameData.smithy_config.id_material_combine[0], GameManager.gameData.smithy_config.quantity_material_combine[0], 0);
		bool flag2 = LoadInfoGroupRen(groupBlue, GameManager.gameData.smithy_config.id_material_combine[1], GameManager.gameData.smithy_config.quantity_material_combine[1], 1);
		bool flag3 = LoadInfoGroupRen(groupPurple, GameManager.gameData.smithy_config.id_material_combine[2], GameManager.gameData.smithy_config.quantity_material_combine[2], 2);
		return (flag1 || flag2 || flag3);
	}
	#region Event Menu Phân Giải
	/// <summary>
	/// Redraws every slot and counts the filled ones. The cost is base_silver_material_combine
	/// times that count, so 3 filled slots at a base of 1000 cost 3000. The button is enabled only
	/// with a filled slot and enough silver. The cost label is hidden when every slot is empty.
	/// </summary>
	private void ReloadListItem()
	{
		bool flag1 = false;
		int num = 0;
		for (int i = 0; i < _listitemScript.Length; i++)
		{
			bool flag2 = LoadObjItem(listItemObject[i], _listitemScript[i]);
			
			if (!flag1)
			{
				if (flag2)
					flag1 = true;
			}
			
			if (flag2)
				num += 1;
		}
		
		int silver = GameManager.gameData.smithy_config.base_silver_material_combine * num;
		
		BtnDungLuyen.GetComponent<UIButton> ().isEnabled = (flag1 && GameManager.playerUser.player.silver >= silver);
		
		LblSilver.gameObject.SetActive(flag1);
		LblSilver.GetComponent<UILabel>().text = Common.ConverSilverToString(silver);
	}
    private bool lastClickAutoSetItem = false;
	/// <summary>
	/// Fills empty slots in order with candidates not already placed, and filled slots keep their
	/// items. For example, slots [A, empty, empty] with candidates [A, B, C, D] drop A from the
	/// candidates and become [A, B, C].
	/// </summary>
	public void OnBtnTuDongClick()
	{
        List<ItemScript> listItem = ListItemUsing;
		
		int j = 0;
		for (int i = 0; i < _listitemScript.Length; i++)
		{
			if (_listitemScript[i] != null && !string.IsNullOrEmpty(_listitemScript[i].id))
			{
				listItem.Remove(_listitemScript[i]);
			}
		}
		for (int i = 0; i < listItemObject.Count; i++)
		{
			if (listItem.Count > j)
			{
				if (_listitemScript[i] == null || string.IsNullOrEmpty(_listitemScript[i].id))
				{
					_listitemScript[i] = listItem[j];
					j++;
				}
			}
		}
		
		ReloadListItem();
        // Makes OnRequestCombineSuccess refill the slots after a successful combine; clicking a
        // slot by hand clears it.
        lastClickAutoSetItem = true;
    }
	public void OnBtnGoTrangBiClick()
	{
		ResetInfoMenu();
	}
	/// <summary>
	/// Only slots holding an item with an id are collected, and only their ids are posted, in an
	/// "ids" array.
	/// </summary>
	public void OnBtnDungLuyenClick()
	{
		listCodeItem.Clear();
		listIdItem.Clear();
		listItem.Clear();
		
		for (int i = 0; i < _listitemScript.Length; i++)
		{
			if (_listitemScript[i] != null && !string.IsNullOrEmpty(_listitemScript[i].id))
			{
				listCodeItem.Add(_listitemScript[i].code);
				listIdItem.Add(_listitemScript[i].id);
				listItem.Add(_listitemScript[i]);
			}
		}
		
		string s = "{\"ids\":" + MzConverter.ToJson(listIdItem) + "}";
		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlThoRenCombineMaterial, s, OnRequestCombineSuccess));
	}
	/// <summary>
	/// Expects at least one reward item. It plays the effect with the first reward item and the
	/// consumed codes, credits the reward, and removes each consumed item. It then resets the
	/// panel, which empties the slots, and refills them from the updated inventory if the last fill
	/// was automatic.
	/// </summary>
	private void OnRequestCombineSuccess(string result)
	{
		RewardScript reward = MzConverter.JsonToObject<RewardScript>(result);
		
		HudEffectController.staticScript.SocketItemEffect.ShowByListName(reward.items[0], listCodeItem, CallBackOnEffectFinish);

		GameManager.playerUser.AddReward(reward);
		lastReward = reward;
		for (int i = 0; i < listItem.Count; i++)
		{
			GameManager.playerUser.RemoveItem(listItem[i]);
		}
		
		ResetInfoMenu();

        if(lastClickAutoSetItem)
        {
            OnBtnTuDongClick();
        }
	}
	/// <summary>
	/// Groups reward items by id and sums added_quantity for each id. Two entries with the same id
	/// and quantities 2 and 3 give one line with x5, named after the first entry.
	/// </summary>
	private void CallBackOnEffectFinish()
	{
		List<string> listShow = new List<string>();
		List<string> listId = new List<string>();

		for (int i = 0; i < lastReward.items.Count; i++)
		{
			if (!listId.Exists(x => x.Equals(lastReward.items[i].id)))
				listId.Add(lastReward.items[i].id);
		}

		for (int i = 0; i < listId.Count; i++)
		{
			int quantity = 0;
			List<ItemScript> listCurrent = new List<ItemScript>();
			for (int j = 0; j < lastReward.items.Count; j++)
			{
				if (lastReward.items[j].id.Equals(listId[i]))
				{
					listCurrent.Add(lastReward.items[j]);
					quantity += lastReward.items[j].added_quantity;
				}
			}
			
			listShow.Add(GameText.Lbl_ReceivedReward + " x" + quantity + " " + listCurrent[0].GetItemName);
		}

		SystemManager.staticScript.DialogMessage.ShowMessage(listShow, true);
	}
	/// <summary>
	/// Runs after the craft effect and opens the info popup for the first reward item. It does
	/// nothing when there are no items.
	/// </summary>
	private void CallBackAfterCombineItem()
	{
		if(!lastReward.items.IsNullOrEmpty())
			PopupMenuController.staticScript.PopupEquipmentInfo.ShowPopup(lastReward.items[0]);
	}
	private void OnRequestCombineFail(string result)
	{
		
	}
	/// <summary>
	/// Offers only candidates not already in a slot, then records which slot was clicked by name.
	/// If no name matches, indexSelect keeps its previous value.
	/// </summary>
	public void OnItemClick(GameObject game)
	{
		List<ItemScript> listItem = ListItemUsing;
		for (int i = 0; i < _listitemScript.Length; i++)
		{
			if (_listitemScript[i] != null && !string.IsNullOrEmpty(_listitemScript[i].id))
			{
				listItem.Remove(_listitemScript[i]);
			}
		}
		
		PopupMenuController.staticScript.PopupSelectItem.ShowPopup(listItem, OnSelectedItem);

		for (int i = 0; i < listItemObject.Count; i++)
		{
			if (listItemObject[i].name.Equals(game.name))
			{
				indexSelect = i;
				break;
			}
		}
        lastClickAutoSetItem = false;
    }
	/// <summary>
	/// Candidates are unequipped, non-mount equipment with quality at least 1 and below 5. They are
	/// regrouped by integer quality from lowest to highest, and each group is sorted with
	/// CompareItemPowerSmall. Qualities [3, 1, 3, 2] come out in the order 1, 2, 3, 3, so auto-fill
	/// takes low qualities first.
	/// </summary>
	private List<ItemScript> ListItemUsing
	{
		get
		{
			List<ItemScript> listTemp = new List<ItemScript>();
			for (int i = 0; i < GameManager.playerUser.listItem.Count; i++)
			{
				var item = GameManager.playerUser.listItem[i];
				
				if (!item.IsEquipment)
					continue;
				
				if (item.qualityNum < 1)
					continue;

				if (item.qualityNum >= 5)
					continue;

				if (item.equipped)
					continue;

                if (item.itemType == ItemScript.ItemType.MOUNT)
                    continue;

                listTemp.Add(item);
			}
			listTemp.Sort(delegate(ItemScript a, ItemScript b) { return Common.CompareItemUpgrade(a, b);} );
			
			// Returning early on an empty list keeps the listQuality[0] reads below from running
			// on an empty list.
			if (listTemp == null || listTemp.Count == 0)
				return new List<ItemScript>();
			
			List<int> listQuality = new List<int>();
			for (int i = 0; i < listTemp.Count; i++)
			{
				if (!listQuality.Exists(x => x == (int)listTemp[i].qualityNum))
					listQuality.Add((int)listTemp[i].qualityNum);
			}
			
			int minQuality = listQuality[0];
			int maxQuality = listQuality[0];
			for (int i = 0; i < listQuality.Count; i++)
			{
				if (listQuality[i] < minQuality)
				{
					minQuality = listQuality[i];
				}
				if (listQuality[i] > maxQuality)
				{
					maxQuality = listQuality[i];
				}
			}
			
			List<List<ItemScript>> listOutput = new List<List<ItemScript>>();
			// Visits every integer between min and max, so a quality no item has just adds an
			// empty group.
			for (int i = minQuality; i <= maxQuality; i++)
			{
				List<ItemScript> listCheck = new List<ItemScript>();
				for (int j = 0; j < listTemp.Count; j++)
				{
					if ((int)listTemp[j].qualityNum == i)
					{
						listCheck.Add(listTemp[j]);
					}
				}
				
				listCheck.Sort(delegate(ItemScript a, ItemScript b) { return Common.CompareItemPowerSmall(a, b);} );
				listOutput.Add(listCheck);
			}
			
			List<ItemScript> listReturn = new List<ItemScript>();
			
			for (int i = 0; i < listOutput.Count; i++)
			{
				listReturn.AddRange(listOutput[i]);
			}
			
			return listReturn;
		}
	}
	/// <summary>
	/// Puts the picked item in the slot recorded by OnItemClick, replacing whatever was there, and
	/// redraws.
	/// </summary>
	private void OnSelectedItem(ItemScript item)
	{
		_listitemScript[indexSelect] = item;
		ReloadListItem();
	}
	/// <summary>
	/// Shows the child named like prefapItem when the item has an id; otherwise it hides that child
	/// and shows the optional "None" child. Returns whether an item is shown. Every panel uses it,
	/// and passing null clears a slot.
	/// </summary>
	private bool LoadObjItem(Transform objItem, ItemScript item)
	{
		bool falseItem = true;
		
		if (item != null && !string.IsNullOrEmpty(item.id))
		{
			falseItem = false;
			objItem.Find(prefapItem.name).GetComponent<ItemObjectScript> ().LoadItem(item, true);
		}
		
		objItem.Find(prefapItem.name).GetComponent<ItemObjectScript> ().gameObject.SetActive(!falseItem);
		
		if (objItem.Find("None") != null)
			objItem.Find("None").gameObject.SetActive(falseItem);
		
		return !falseItem;
	}
	#endregion

	#region Event Menu Rèn
	public void OnBtnGroupGreenClick()
	{
		CombineToItem(0);
	}
	public void OnBtnGroupBlueClick()
	{
		CombineToItem(1);
	}
	public void OnBtnGroupPurpleClick()
	{
		CombineToItem(2);
	}
	/// <summary>
	/// Stops with a message, and sends no request, when the inventory count has reached its size.
	/// The group index is sent as type_combine and also indexes the smithy material arrays.
	/// </summary>
	private void CombineToItem(int type)
	{
		if (GameManager.playerUser.getNumberItemInventory >= GameManager.playerUser.inventory.size)
		{
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.LOG_BATTLE_FULLINVENTORY);
			return;
		}
		
		JSONObject s = new JSONObject();
		s.AddField("type_combine", type);
		
		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlThoRenCombineItem, s.ToString(), OnRequestCombineItemSuccess, OnRequestCombineItemFail));
		// Stored for the reply handler, which needs the same index to deduct materials.
		typeMaterialUsing = type;
	}
	/// <summary>
	/// On success the crafted item is credited as a one-item reward, and CallBackAfterCombineItem
	/// runs when the craft effect ends. On failure a message is shown. In both cases the group's
	/// configured material quantity is deducted, and the panel is redrawn.
	/// </summary>
	private void OnRequestCombineItemSuccess(string result)
	{
		ThoRenCombineToItemResult info = MzConverter.JsonToObject<ThoRenCombineToItemResult>(result);

		if (info.is_success)
		{
			var reward = new RewardScript
			{
				items = new List<ItemScript> { info.item }
			};

			lastReward = reward;
			GameManager.playerUser.AddReward(reward);

			HudEffectController.staticScript.CraftItemEffect.ShowByName(reward.listItemShow[0], CallBackAfterCombineItem);
		}
		else
		{
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.CombineItemFailed);
		}

		// The material id and the quantity both come from the same typeMaterialUsing index, and
		// the material is found by parent id.
		ItemScript item = GameManager.playerUser.GetItemByParentId(GameManager.gameData.smithy_config.id_material_combine[typeMaterialUsing]);
		GameManager.playerUser.UsingItem(item, GameManager.gameData.smithy_config.quantity_material_combine[typeMaterialUsing]);
		HudController.staticScript.RefreshNotiFullInventory();
		
		ResetInfoMenu();
	}
	private void OnRequestCombineItemFail(RequestResult result)
	{
		
	}
	/// <summary>
	/// Shows the group's material name and icon, plus owned/required with the owned part red when
	/// short. A missing material counts as 0. The group button is enabled only when owned &gt;=
	/// required, so owning 3 of 5 shows a red 3 and a disabled button. Returns false, leaving the
	/// view untouched, when the material has no item data.
	/// </summary>
	private bool LoadInfoGroupRen(Transform group, string codeItem, int quantity, int type)
	{
		string colorCode = GetColorByType(type);
		
		ItemData itemData = GameManager.gameData.GetItemData(codeItem);
		if (itemData != null)
		{
			group.Find("LblName").GetComponent<UILabel>().text = colorCode + itemData.name;
			
			AtlasManager.LoadSprite(group.Find("Item").gameObject, itemData.code);
			
			ItemScript item = GameManager.playerUser.GetItemByParentId(codeItem);
			int itemQuan = 0;
			if (item != null)
				itemQuan = item.quantity;
				
			group.Find("LblQuantity").GetComponent<UILabel>().text = colorCode + (itemQuan < quantity ? "[ff0000]" : string.Empty) + itemQuan + "[-]" + colorCode + "/" + quantity;

			group.Find("BtnRen").GetComponent<UIButton>().isEnabled = itemQuan >= quantity;
			return itemQuan >= quantity;
		}
		return false;
	}
	/// <summary>
	/// Name color prefix for each group index; any other index gets an empty prefix.
	/// </summary>
	private string GetColorByType(int type)
	{
		switch (type)
		{
			case 0:
				return "[00ff00]";
			case 1:
				return "[00ADFF]";
			case 2:
				return "[ff00ff]";
		}
		return string.Empty;
	}
	#endregion

	public void OnClickBtnHelper()
	{
		PopupMenuController.staticScript.PopupHelper.ShowPopup (GameHelper.GetDesHelperByType (HelpsDetail.TypeHelp.THOREN));
	}

    #region Phân giải trang bị bạch kim
    private void ClearPhanGiaiBackKimView()
    {
        PgbkItemSelected = null;
        LoadObjItem(PgbkItemSelectedObj.transform, null);
    }
    private void LoadPhanGiaiBackKimView()
    {
        PgbkBtnPhanGiai.isEnabled = PgbkItemSelected != null;
        LoadObjItem(PgbkItemSelectedObj.transform, PgbkItemSelected);
    }
    /// <summary>
    /// Candidates are items whose parent_id is in listIdHkmp, plus any item with equipmentType
    /// HUYEN_TINH. Picking one stores it and redraws, which enables the button.
    /// </summary>
    private void OnClickSelectPhanGiaiBKItem()
    {
        List<ItemScript> listCanSelect = GameManager.playerUser.listItem.FindAll(x =>
            GameManager.gameData.listIdHkmp.Exists(y => y.Equals(x.parent_id)) ||
            x.equipmentType == ItemScript.EquipmentType.HUYEN_TINH);
        PopupMenuController.staticScript.PopupSelectItem.ShowPopup(listCanSelect, delegate(ItemScript item)
        {
            PgbkItemSelected = item;
            LoadPhanGiaiBackKimView();
        });
    }
    /// <summary>
    /// Relies on the button being enabled only while PgbkItemSelected is set.
    /// </summary>
    private void OnClickPgbkBtnPhanGiai()
    {
        JSONObject request = new JSONObject();
        request.AddField("equipment_id", PgbkItemSelected.id);

        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlPhanGiaiBachKim, request.ToString(), PgbkBtnPhanGiaiSuccess));
    }
    /// <summary>
    /// Removes the selected item locally, credits and shows the returned reward, then clears the
    /// selection so the button is disabled again.
    /// </summary>
    private void PgbkBtnPhanGiaiSuccess(string result)
    {
        GameManager.playerUser.RemoveItem(PgbkItemSelected);
        RewardScript reward = MzConverter.JsonToObject<RewardScript>(result);
        GameManager.playerUser.AddReward(reward);
        PopupMenuController.staticScript.PopupReward.ShowPopup(reward);
        ClearPhanGiaiBackKimView();
        LoadPhanGiaiBackKimView();
    }
    #endregion

    #region Rèn Bạch kim
    /// <summary>
    /// The count is green only when owned meets the requirement and is above zero. So 4/3 is green,
    /// while a cleared row's 0/0 is red.
    /// </summary>
    private void LoadRenBKMaterial(Transform obj, ItemData itemData,int quantity, int require)
    {
        obj.GetChild(0).GetComponent<ItemObjectScript>().LoadItemData(itemData);
        obj.GetChild(1).GetComponent<UILabel>().text = string.Format("{0}{1}/{2}[-]", (quantity >= require && quantity > 0) ? "[00ff00]" : "[ff0000]", quantity, require);
    }
    /// <summary>
    /// Empties the selected slot, every material row to 0/0, and the reward slot.
    /// </summary>
    private void ClearRenBackKimView()
    {
        ItemBkSelected = null;
        LoadObjItem(RenBKItemSelectedObj.transform, null);
        for (int i = 0; i < listRenBkMaterial.Count; i++)
        {
            LoadRenBKMaterial(listRenBkMaterial[i], null, 0, 0);
        }
        LoadObjItem(RenBKItemReward.transform, null);
    }
    /// <summary>
    /// Game-data configs, each linking a required equipment parent_id to material ids, quantities,
    /// material data and a result item.
    /// </summary>
    private List<PlatinumItemConfig> listPlatinumConfig
    {
        get { return GameManager.gameData.equipment_silver; }
    }
    /// <summary>
    /// Looks up the config whose equipment_require matches the selection. Material rows are filled
    /// by index from material, material_quantity and listMaterialData, so each needs at least as
    /// many entries as listRenBkMaterial. With no config, the view is cleared and an error is
    /// logged.
    /// </summary>
    private void LoadRenBackKimView()
    {
        BtnRenBk.isEnabled = ItemBkSelected != null;
        LoadObjItem(RenBKItemSelectedObj.transform, ItemBkSelected);
        if (ItemBkSelected != null)
        {
            PlatinumItemConfig config = listPlatinumConfig.Find(x => x.equipment_require.Equals(ItemBkSelected.parent_id));
            if (config == null)
            {
                ClearRenBackKimView();
                Debug.LogError("Missing config");
                return;
            }
            for (int i = 0; i < listRenBkMaterial.Count; i++)
            {
                int require = config.material_quantity[i];
                int quantity = 0;
                ItemScript item = GameManager.playerUser.GetItemByParentId(config.material[i]);
                if (item != null)
                {
                    quantity = item.quantity;
                }
                LoadRenBKMaterial(listRenBkMaterial[i], config.listMaterialData[i],quantity,require);
            }

            LoadObjItem(RenBKItemReward.transform, config.equipment_silver);
        }
        // The effect objects are shown only while an item is selected.
        for (int i = 0; i < listEffectRenBK.Count; i++)
        {
            listEffectRenBK[i].SetActive(ItemBkSelected != null);
        }
    }
    /// <summary>
    /// Only items whose parent_id is in listIdHkmp can be picked.
    /// </summary>
    private void OnClickSelectRenBkItem()
    {
        List<ItemScript> listCanSelect = GameManager.playerUser.listItem.FindAll(x =>
            GameManager.gameData.listIdHkmp.Exists(y => y.Equals(x.parent_id)));
        PopupMenuController.staticScript.PopupSelectItem.ShowPopup(listCanSelect, delegate (ItemScript item)
        {
            ItemBkSelected = item;
            LoadRenBackKimView();
        });
    }
    private void OnClickBtnRenTrangBiBK()
    {
        JSONObject request = new JSONObject();
        request.AddField("equipment_id", ItemBkSelected.id);

        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlRenBachKim, request.ToString(), RenTrangBiBKSuccess));
    }
    /// <summary>
    /// Looks the config up again from the same selection, deducts each configured material quantity
    /// and removes the selected item locally. It then credits and shows the returned reward and
    /// resets the panel to an empty selection.
    /// </summary>
    private void RenTrangBiBKSuccess(string result)
    {
        //Xóa nguyên liệu và xóa trang bị dể rèn
        PlatinumItemConfig config = listPlatinumConfig.Find(x => x.equipment_require.Equals(ItemBkSelected.parent_id));
        for (int i = 0; i < config.material.Count; i++)
        {
            ItemScript item = GameManager.playerUser.GetItemByParentId(config.material[i]);
            GameManager.playerUser.UsingItem(item, config.material_quantity[i]);
        }
        GameManager.playerUser.RemoveItem(ItemBkSelected);
        //Trả về phần thưởng
        RewardScript reward = MzConverter.JsonToObject<RewardScript>(result);
        GameManager.playerUser.AddReward(reward);
        //Hiệu Ứng
        PopupMenuController.staticScript.PopupReward.ShowPopup(reward);

        ClearRenBackKimView();
        LoadRenBackKimView();
    }
    #endregion
}

/// <summary>
/// Reply of the group combine request: is_success picks the success or failure branch, and item
/// becomes the reward.
/// </summary>
public class ThoRenCombineToItemResult
{
    public ItemScript item { get; set; }
    public bool is_success;
}
