/*
 * Drives the inventory screen. A tab (currentMenu) picks which of the player's items listItem
 * selects, a type or quality filter can narrow that set, and the result feeds an infinite scroll
 * whose entries report clicks back here. Clicking an entry highlights it and slides in an info box
 * whose buttons sell, upgrade, use or share the focused item. Sell, use and expand actions post to
 * the server and, on success, mirror the change in GameManager.playerUser before rebuilding the
 * list. sellingItem, qualitySell and usingQuantity carry request data over to the matching
 * response handler.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventoryMenuController : MzMenuController
{
	/// <summary>
	/// Active tab. It is None after DisableMenu, so the next LoadInventoryMenu call always passes
	/// its change check and rebuilds the list.
	/// </summary>
	private InventoryMenuController.InventoryMenu currentMenu;

	public GameObject TabEquipment;

	public GameObject TabMisc;

	public GameObject BoxInfo;

	public GameObject BtnSell;

	public GameObject BtnUpgrade;

	public GameObject BtnUsing;

	public GameObject InfoScroll;

	public GameObject InfoIcon;

	public GameObject LblName;

	public GameObject LblDescription;

	public GameObject ItemScroll;

	public GameObject LblInventory;

	public GameObject BtnFilter;

	public GameObject BtnSellQuality;

	public GameObject Highlight;

	public GameObject SharePanel;

	/// <summary>
	/// Type filter applied to the list, where None means the tab's default listItem set. Every tab
	/// change resets it to None. Quality filtering leaves it unchanged, so RefreshInventory
	/// restores whichever type filter was last set, or none.
	/// </summary>
	private ItemScript.ItemType filterType;

	/// <summary>
	/// Item shown in the info box and the target of the sell, upgrade, use and share buttons.
	/// LoadItemInfo sets it, and the sell handlers clear it.
	/// </summary>
	private ItemScript focusItem;

	/// <summary>
	/// Quantity submitted in OnSubmitItem, kept so UseItemSuccess can pass the same amount to
	/// UsingItem once the server answers.
	/// </summary>
	private int usingQuantity;

	/// <summary>
	/// Scroll entry clicked last. The infinite scroll reuses entries, so OnUpdateScroll checks the
	/// entry's current item against focusItem before keeping the highlight on it.
	/// </summary>
	private GameObject focusObj;

	/// <summary>
	/// BoxInfo is tweened over flyTime seconds to showPos when an item is focused and to hidePos
	/// when focus is cleared. DisableMenu snaps it to hidePos without a tween.
	/// </summary>
	private Vector3 showPos = new Vector3(-270f, 0f, 0f);

	private Vector3 hidePos = new Vector3(-1000f, 0f, 0f);

	private float flyTime = 0.2f;

	/// <summary>
	/// Quality string of the pending sell-by-quality request, read by SellItemByQualitySuccess to
	/// remove the matching items locally.
	/// </summary>
	private string qualitySell = string.Empty;

	/// <summary>
	/// Item captured when either sell request is sent. Both sell success handlers act on it rather
	/// than on focusItem.
	/// </summary>
	private ItemScript sellingItem;

	/// <summary>
	/// Builds a new list on each access by scanning playerUser.listItem. Equipment keeps unequipped
	/// equipment. Misc keeps non-equipment that is neither HUYENTINH nor HUYENTINHSTONE. HuyenTinh
	/// keeps exactly those two types. None and Quest give an empty list. The order follows
	/// playerUser.listItem, which is why callers call OrderListItem first.
	/// </summary>
	public List<ItemScript> listItem
	{
		get
		{
			List<ItemScript> list = new List<ItemScript>();
			InventoryMenuController.InventoryMenu inventoryMenu = this.currentMenu;
			if (inventoryMenu != InventoryMenuController.InventoryMenu.Equipment)
			{
				if (inventoryMenu != InventoryMenuController.InventoryMenu.Misc)
				{
					if (inventoryMenu == InventoryMenuController.InventoryMenu.HuyenTinh)
					{
						for (int i = 0; i < GameManager.playerUser.listItem.Count; i++)
						{
							if (GameManager.playerUser.listItem[i].itemType == ItemScript.ItemType.HUYENTINH || GameManager.playerUser.listItem[i].itemType == ItemScript.ItemType.HUYENTINHSTONE)
							{
								list.Add(GameManager.playerUser.listItem[i]);
							}
						}
					}
				}
				else
				{
					for (int j = 0; j < GameManager.playerUser.listItem.Count; j++)
					{
						if (!GameManager.playerUser.listItem[j].IsEquipment && GameManager.playerUser.listItem[j].itemType != ItemScript.ItemType.HUYENTINH && GameManager.playerUser.listItem[j].itemType != ItemScript.ItemType.HUYENTINHSTONE)
						{
							list.Add(GameManager.playerUser.listItem[j]);
						}
					}
				}
			}
			else
			{
				for (int k = 0; k < GameManager.playerUser.listItem.Count; k++)
				{
					if (GameManager.playerUser.listItem[k].IsEquipment && !GameManager.playerUser.listItem[k].equipped)
					{
						list.Add(GameManager.playerUser.listItem[k]);
					}
				}
			}
			return list;
		}
	}

	/// <summary>
	/// The base is always called with 0, whatever subMenu is. Focus is cleared and the info box
	/// hidden before the tab loads. subMenu 2, 3 and 4 open Misc, HuyenTinh and Quest; any other
	/// value, including 0 and 1, opens Equipment. Only the Equipment and Misc tab toggles are
	/// switched on visually.
	/// </summary>
	public override void EnableMenu(int subMenu = 0)
	{
		base.EnableMenu(0);
		this.focusObj = null;
		this.focusItem = null;
		GameManager.playerUser.OrderListItem();
		this.LoadItemInfo(null);
		switch (subMenu)
		{
		case 2:
			this.LoadInventoryMenu(InventoryMenuController.InventoryMenu.Misc);
			break;
		case 3:
			this.LoadInventoryMenu(InventoryMenuController.InventoryMenu.HuyenTinh);
			break;
		case 4:
			this.LoadInventoryMenu(InventoryMenuController.InventoryMenu.Quest);
			break;
		default:
			this.LoadInventoryMenu(InventoryMenuController.InventoryMenu.Equipment);
			break;
		}
		if (this.currentMenu == InventoryMenuController.InventoryMenu.Equipment)
		{
			this.TabEquipment.GetComponent<UIToggle>().Set(true);
		}
		if (this.currentMenu == InventoryMenuController.InventoryMenu.Misc)
		{
			this.TabMisc.GetComponent<UIToggle>().Set(true);
		}
	}

	public override void DisableMenu()
	{
		base.DisableMenu();
		// Resetting to None makes the next EnableMenu reload the list, even when the same tab is
		// reopened.
		this.currentMenu = InventoryMenuController.InventoryMenu.None;
		this.BoxInfo.transform.localPosition = this.hidePos;
		PopupMenuController.staticScript.PopupSellGroupItem.ClosePopup();
		PopupMenuController.staticScript.PopupItemFilter.ClosePopup();
		PopupMenuController.staticScript.PopupUsingItem.ClosePopup();
		PopupMenuController.staticScript.PopupItemUpgrade.ClosePopup();
	}

	/// <summary>
	/// Reorders the player's items, then rebuilds the scroll from the active type filter or the
	/// tab's list, which also clears the info box. It then updates the size label.
	/// </summary>
	private void RefreshInventory()
	{
		GameManager.playerUser.OrderListItem();
		if (this.filterType != ItemScript.ItemType.None)
		{
			this.LoadListItem(GameManager.playerUser.GetListItemByType(this.filterType, false));
		}
		else
		{
			this.LoadListItem(this.listItem);
		}
		this.RefreshInventorySize();
	}

	private void RefreshInventorySize()
	{
		// Shows used over total slots, for example 37 items in a size-50 inventory gives "37/50".
		this.LblInventory.GetComponent<UILabel>().text = GameManager.playerUser.getNumberItemInventory.ToString() + "/" + GameManager.playerUser.inventory.size;
		HudController.staticScript.RefreshNotiFullInventory();
	}

	private void LoadListItem(List<ItemScript> listItem)
	{
		// OnUpdateScroll is the per-entry callback. Every reload calls LoadItemInfo(null), so any
		// change to the list drops the selected item.
		this.ItemScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll<ItemScript>(listItem, new InfiniteScroll.FunctionInfiniteObject(this.OnUpdateScroll));
		this.LoadItemInfo(null);
	}

	private void SetHighlight(GameObject sender)
	{
		this.Highlight.SetActive(true);
		// Reparenting keeps the highlight on the entry while the scroll moves. The world position
		// is then copied so the two line up.
		this.Highlight.transform.parent = sender.transform;
		this.Highlight.transform.position = sender.transform.position;
	}

	private void OnUpdateScroll(GameObject obj)
	{
		// Runs for each scroll entry as it is refreshed, but only the remembered focusObj is
		// checked. If that reused object now holds a different item the highlight is hidden;
		// otherwise it is re-attached.
		if (this.focusObj == obj)
		{
			if (obj.GetComponent<InventroyObjectScript>().itemScript == this.focusItem)
			{
				this.SetHighlight(obj);
			}
			else
			{
				this.Highlight.SetActive(false);
			}
		}
	}

	private void LoadInventoryMenu(InventoryMenuController.InventoryMenu menu)
	{
		// Choosing the tab that is already active does nothing, so a repeat tab click keeps the
		// current filter and list.
		if (this.currentMenu != menu)
		{
			this.currentMenu = menu;
			// Only the Equipment tab shows the filter and sell-by-quality buttons. BtnSellQuality
			// may be unassigned, hence the null checks, and Quest leaves both buttons as they
			// were.
			if (menu == InventoryMenuController.InventoryMenu.Equipment)
			{
				this.BtnFilter.SetActive(true);
				if (this.BtnSellQuality != null)
				{
					this.BtnSellQuality.SetActive(true);
				}
				this.BtnFilter.transform.Find("Label").GetComponent<UILabel>().text = GameText.ITEM_EQUIPMENT;
			}
			else if (menu == InventoryMenuController.InventoryMenu.Misc)
			{
				this.BtnFilter.SetActive(false);
				if (this.BtnSellQuality != null)
				{
					this.BtnSellQuality.SetActive(false);
				}
			}
			else if (menu == InventoryMenuController.InventoryMenu.HuyenTinh)
			{
				this.BtnFilter.SetActive(false);
				if (this.BtnSellQuality != null)
				{
					this.BtnSellQuality.SetActive(false);
				}
			}
			// Any type filter from the previous tab is dropped before the list is rebuilt.
			this.filterType = ItemScript.ItemType.None;
			this.RefreshInventory();
		}
	}

	/// <summary>
	/// A non-null item fills the info box and slides it in. Null clears the labels, hides all
	/// action buttons and the highlight, and slides the box out. The share panel and upgrade button
	/// appear only for equipment, the use button only for usable items, and the sell button for any
	/// item.
	/// </summary>
	private void LoadItemInfo(ItemScript item)
	{
		this.focusItem = item;
		if (item != null)
		{
			this.SharePanel.SetActive(item.IsEquipment);
			this.InfoIcon.SetActive(true);
			this.InfoIcon.GetComponent<ItemObjectScript>().LoadItem(item, true, string.Empty);
			this.InfoIcon.GetComponent<ItemObjectScript>().LblQuantity.SetActive(false);
			this.LblName.GetComponent<UILabel>().text = item.GetItemName;
			this.LblDescription.GetComponent<UILabel>().text = item.GetItemDescription;
			this.BtnUpgrade.SetActive(item.IsEquipment);
			this.BtnUsing.SetActive(item.IsUsable);
			if (item.IsEquipment)
			{
				// Equipment shows its full option text in the scroll, while other items show their
				// plain description field.
				this.InfoScroll.transform.Find("Label").GetComponent<UILabel>().text = item.GetFullOptionDescription;
				this.BtnSell.SetActive(true);
			}
			else
			{
				this.InfoScroll.transform.Find("Label").GetComponent<UILabel>().text = item.description;
				this.BtnSell.SetActive(true);
			}
			// Returns the scroll to its start so the new text isn't left at the previous item's
			// offset.
			this.InfoScroll.GetComponent<UIScrollView>().ResetPosition();
			TweenPosition.Begin(this.BoxInfo, this.flyTime, this.showPos);
		}
		else
		{
			this.InfoIcon.SetActive(false);
			this.LblName.GetComponent<UILabel>().text = string.Empty;
			this.LblDescription.GetComponent<UILabel>().text = string.Empty;
			this.InfoScroll.transform.Find("Label").GetComponent<UILabel>().text = string.Empty;
			this.BtnSell.SetActive(false);
			this.BtnUpgrade.SetActive(false);
			this.BtnUsing.SetActive(false);
			this.Highlight.SetActive(false);
			TweenPosition.Begin(this.BoxInfo, this.flyTime, this.hidePos);
		}
	}

	private void FilterByQuality(int quality)
	{
		// Starts from the tab's unfiltered listItem, so a quality filter replaces any type filter
		// rather than combining with it. The button label is drawn in the quality's colour.
		this.BtnFilter.transform.Find("Label").GetComponent<UILabel>().text = Common.StrColorQuality(ItemScript.GetQualityDescription(quality), quality);
		List<ItemScript> list = new List<ItemScript>();
		for (int i = 0; i < this.listItem.Count; i++)
		{
			if (this.listItem[i].qualityNum == quality)
			{
				list.Add(this.listItem[i]);
			}
		}
		this.LoadListItem(list);
	}

	private void FilterByType(ItemScript.ItemType type)
	{
		// None restores the tab's full list and the default label. Any other type loads
		// GetListItemByType(type, false) and stores the type so RefreshInventory keeps it.
		if (type == ItemScript.ItemType.None)
		{
			this.BtnFilter.transform.Find("Label").GetComponent<UILabel>().text = GameText.ITEM_EQUIPMENT;
			this.LoadListItem(this.listItem);
			this.filterType = ItemScript.ItemType.None;
		}
		else
		{
			this.BtnFilter.transform.Find("Label").GetComponent<UILabel>().text = ItemScript.GetItemTypeDescription(type);
			this.LoadListItem(GameManager.playerUser.GetListItemByType(type, false));
			this.filterType = type;
		}
	}

	private void SellAnItem()
	{
		this.sellingItem = this.focusItem;
		JSONObject jSONObject = new JSONObject();
		// Only the item id is sent, and SellItemSuccess removes the whole item from the player's
		// list.
		jSONObject.AddField("item_id", this.focusItem.id);
		string jsonString = jSONObject.ToString();
		base.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlSellAnItem, jsonString, new RequestResponseSuccess(this.SellItemSuccess), null, -1));
	}

	private void SellAnItemWithQuantity(int quantity)
	{
		this.sellingItem = this.focusItem;
		JSONObject jSONObject = new JSONObject();
		jSONObject.AddField("item_id", this.focusItem.id);
		jSONObject.AddField("quantity", quantity);
		string jsonString = jSONObject.ToString();
		// The lambda captures quantity so the success handler deducts exactly the amount that was
		// sold.
		base.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlSellAnItem, jsonString, delegate(string _result)
		{
			this.SellItemWithQuantitySuccess(_result, quantity);
		}, (RequestResponseSuccess)null, -1));
	}

	/// <summary>
	/// The item stored when the request was sent is removed, since focusItem may have changed by
	/// the time the response arrives.
	/// </summary>
	private void SellItemSuccess(string result)
	{
		GameManager.playerUser.RemoveItem(this.sellingItem);
		this.sellingItem = null;
		this.focusItem = null;
		// Silver, coin and nganphieu changes from the response are applied to the player, then
		// RefreshInventory rebuilds the list without the sold item.
		InventoryMenuController.SellItemResponceData sellItemResponceData = MzConverter.JsonToObject<InventoryMenuController.SellItemResponceData>(result);
		GameManager.playerUser.SetSilverChange(sellItemResponceData.silver_change, true);
		GameManager.playerUser.SetCoinChange(sellItemResponceData.coin_change, true);
		GameManager.playerUser.SetNganPhieuChange(sellItemResponceData.nganphieu_change, true);
		this.RefreshInventory();
	}

	private void SellItemWithQuantitySuccess(string result, int quantity)
	{
		// Passes the sold quantity to UsingItem instead of removing the item outright, as the
		// whole-item sale does.
		GameManager.playerUser.UsingItem(this.sellingItem, quantity);
		this.sellingItem = null;
		this.focusItem = null;
		InventoryMenuController.SellItemResponceData sellItemResponceData = MzConverter.JsonToObject<InventoryMenuController.SellItemResponceData>(result);
		GameManager.playerUser.SetSilverChange(sellItemResponceData.silver_change, true);
		GameManager.playerUser.SetCoinChange(sellItemResponceData.coin_change, true);
		GameManager.playerUser.SetNganPhieuChange(sellItemResponceData.nganphieu_change, true);
		this.RefreshInventory();
	}

	private void SellItemByQuality(string quality)
	{
		// A null or empty selection from the popup sends nothing.
		if (!string.IsNullOrEmpty(quality))
		{
			this.qualitySell = quality;
			JSONObject jSONObject = new JSONObject();
			jSONObject.AddField("quality", quality);
			string jsonString = jSONObject.ToString();
			base.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlSellByQuality, jsonString, new RequestResponseSuccess(this.SellItemByQualitySuccess), null, -1));
		}
	}

	private void SellItemByQualitySuccess(string result)
	{
		// Unlike single sales, only silver_change is used here. It is applied through
		// LoadSilverRemain and shown in a dialog.
		GameManager.playerUser.RemoveItemByQuality(this.qualitySell);
		this.qualitySell = string.Empty;
		InventoryMenuController.SellItemResponceData sellItemResponceData = MzConverter.JsonToObject<InventoryMenuController.SellItemResponceData>(result);
		sellItemResponceData.silver_change.LoadSilverRemain();
		SystemManager.staticScript.DialogMessage.ShowSilverChangeMessage(sellItemResponceData.silver_change);
		this.RefreshInventory();
	}

	private void RequestExpandInventory()
	{
		base.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlExpandInventory, new RequestResponseSuccess(this.ExpandSucceed), null, -1));
	}

	private void ExpandSucceed(string result)
	{
		// The server returns the new inventory size object, which replaces the local one.
		InventoryMenuController.InventoryExpandResponce inventoryExpandResponce = MzConverter.JsonToObject<InventoryMenuController.InventoryExpandResponce>(result);
		GameManager.playerUser.inventory = inventoryExpandResponce.inventory;
		// The 100-coin cost checked in OnClickExpandInventory is deducted locally and shown as a
		// change of -100.
		GameManager.playerUser.player.coin -= 100;
		SystemManager.staticScript.DialogMessage.ShowCoinChangeMessage(new CoinChange
		{
			change = -100
		});
		this.RefreshInventorySize();
	}

	public void OnClickItemInventory(GameObject sender)
	{
		// focusObj is stored before the info loads so OnUpdateScroll can keep tracking this entry
		// when the scroll reuses it.
		this.focusObj = sender;
		ItemScript itemScript = sender.GetComponent<InventroyObjectScript>().itemScript;
		this.SetHighlight(sender);
		this.LoadItemInfo(itemScript);
	}

	public void OnClickOpenFilterBox()
	{
		// The popup calls back into FilterByType or FilterByQuality, depending on which option the
		// player picks.
		PopupMenuController.staticScript.PopupItemFilter.ShowPopup(new PopupItemFilterController.OnClickFilterType(this.FilterByType), new PopupItemFilterController.OnClickFilterQuality(this.FilterByQuality));
	}

	public void OnClickTabEquipment()
	{
		this.LoadInventoryMenu(InventoryMenuController.InventoryMenu.Equipment);
	}

	public void OnClickTabMisc()
	{
		this.LoadInventoryMenu(InventoryMenuController.InventoryMenu.Misc);
	}

	public void OnClickTabHuyenTinh()
	{
		this.LoadInventoryMenu(InventoryMenuController.InventoryMenu.HuyenTinh);
	}

	public void OnClickBtnSellGroupItem()
	{
		PopupMenuController.staticScript.PopupSellGroupItem.ShowPopup(new PopupSellGroupItemController.OnClickSell(this.SellItemByQuality));
	}

	public void OnClickBtnSellItem()
	{
		// Equipment sells the whole item after a confirmation. Misc opens the quantity popup and
		// sells the chosen amount. Other tabs do nothing.
		if (this.currentMenu == InventoryMenuController.InventoryMenu.Equipment)
		{
			SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.SellItemConfirm, new ConfirmMessageController.OnConfirm(this.SellAnItem), null);
		}
		else if (this.currentMenu == InventoryMenuController.InventoryMenu.Misc)
		{
			PopupMenuController.staticScript.PopupUsingItem.ShowPopup(this.focusItem, new PopupUsingItemController.SubmitItem(this.SellAnItemWithQuantity));
		}
	}

	public void OnClickBtnUpgradeItem()
	{
		if (this.focusItem.IsRealFukingHuyenTinh && this.focusItem.socketAvailable > 0)
		{
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.CannotUpgradeHuyenTinhWithSocketAvailable);
		}
		else
		{
			// RefreshInventory is bound to the popup's close event so the list shows the upgrade
			// result once the popup closes. EventDelegate.Set replaces any handler registered
			// earlier.
			EventDelegate.Set(PopupMenuController.staticScript.PopupItemUpgrade.EventOnClosePopup, new EventDelegate.Callback(this.RefreshInventory));
			PopupMenuController.staticScript.PopupItemUpgrade.ShowPopupUpgrade(this.focusItem);
		}
	}

	public void OnClickBtnUseItem()
	{
		PopupMenuController.staticScript.PopupUsingItem.ShowPopup(this.focusItem, new PopupUsingItemController.SubmitItem(this.OnSubmitItem));
	}

	private void OnSubmitItem(int currentQuantity)
	{
		// Stored for UseItemSuccess, which applies this amount to focusItem after the server
		// confirms.
		this.usingQuantity = currentQuantity;
		JSONObject jSONObject = new JSONObject();
		jSONObject.AddField("item_id", this.focusItem.id);
		jSONObject.AddField("quantity", currentQuantity);
		base.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlUseItem, jSONObject.ToString(), new RequestResponseSuccess(this.UseItemSuccess), null, -1));
	}

	private void UseItemSuccess(string result)
	{
		// Applies the server's response in turn: the rewards list, the single reward (also shown
		// in a popup), added boss turns, training-skill turns, the bonus fields and a skill. It
		// then calls UsingItem with the submitted quantity and rebuilds the list.
		InventoryMenuController.UsingItemResponse usingItemResponse = MzConverter.JsonToObject<InventoryMenuController.UsingItemResponse>(result);
		if (!MzUtilities.IsNullOrEmpty<RewardScript>(usingItemResponse.rewards))
		{
			for (int i = 0; i < usingItemResponse.rewards.Count; i++)
			{
				GameManager.playerUser.AddReward(usingItemResponse.rewards[i]);
			}
		}
		if (usingItemResponse.reward != null)
		{
			GameManager.playerUser.AddReward(usingItemResponse.reward);
			PopupMenuController.staticScript.PopupReward.ShowPopup(usingItemResponse.reward, string.Empty, string.Empty);
		}
		GameManager.playerUser.player.turn_boss += usingItemResponse.turn_boss_added;
		// The message appears only when a training skill exists and the response added at least
		// one turn.
		if (GameManager.playerUser.skill_train != null && usingItemResponse.turn_train_skill_added > 0)
		{
			GameManager.playerUser.skill_train.turn -= usingItemResponse.turn_train_skill_added;
			SystemManager.staticScript.DialogMessage.ShowMessage(string.Format("Đã thêm {0} lượt truyền công", usingItemResponse.turn_train_skill_added));
		}
		HudController.staticScript.RefreshTurnBoss();
		// Created on demand so the bonus assignments below have a target.
		if (GameManager.playerUser.playerBonusItem == null)
		{
			GameManager.playerUser.playerBonusItem = new PlayerTimeBonus();
		}
		// Only bonus fields present in the response overwrite the stored ones; absent fields keep
		// their previous values.
		if (usingItemResponse.bonus.exp != null)
		{
			GameManager.playerUser.playerBonusItem.exp = usingItemResponse.bonus.exp;
		}
		if (usingItemResponse.bonus.silver != null)
		{
			GameManager.playerUser.playerBonusItem.silver = usingItemResponse.bonus.silver;
		}
		if (usingItemResponse.bonus.lucky != null)
		{
			GameManager.playerUser.playerBonusItem.lucky = usingItemResponse.bonus.lucky;
		}
		if (usingItemResponse.bonus.exp_skill != null)
		{
			GameManager.playerUser.playerBonusItem.exp_skill = usingItemResponse.bonus.exp_skill;
		}
		if (usingItemResponse.skill != null)
		{
			GameManager.playerUser.SetSkill(usingItemResponse.skill);
		}
		GameManager.playerUser.UsingItem(this.focusItem, this.usingQuantity);
		this.RefreshInventory();
	}

	public void OnClickExpandInventory()
	{
		// A full inventory only shows a message. Otherwise the 100-coin check gates the confirm
		// dialog that triggers RequestExpandInventory.
		if (GameManager.playerUser.inventory.isMaxSize)
		{
			SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.MaxSizeInventory, null);
		}
		else if (HomeMenuController.staticScript.CheckingEnoughCoin(100))
		{
			SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.ExpandInventoryConfirm, new ConfirmMessageController.OnConfirm(this.RequestExpandInventory), null);
		}
	}

	public void OnClickBtnShare()
	{
		HudController.staticScript.ShareAnItem(this.focusItem);
	}

	/// <summary>
	/// Shape parsed from both sell responses. The sell-by-quality handler reads only silver_change.
	/// </summary>
	private class SellItemResponceData
	{
		public SilverChange silver_change;

		public CoinChange coin_change;

		public NganPhieu_Change nganphieu_change;
	}

	public enum InventoryMenu
	{
		/// <summary>
		/// None marks a closed menu. EnableMenu maps subMenu 2 to 4 onto Misc, HuyenTinh and Quest.
		/// </summary>
		None,
		Equipment,
		Misc,
		HuyenTinh,
		Quest
	}

	private class InventoryExpandResponce
	{
		public InventorySize inventory;
	}

	/// <summary>
	/// Use-item response. UseItemSuccess checks rewards, reward, skill and each bonus field for
	/// null before applying them.
	/// </summary>
	public class UsingItemResponse
	{
		public List<RewardScript> rewards
		{
			get;
			set;
		}

		public RewardScript reward
		{
			get;
			set;
		}

		public int turn_boss_added
		{
			get;
			set;
		}

		public int turn_train_skill_added
		{
			get;
			set;
		}

		public PlayerTimeBonus bonus
		{
			get;
			set;
		}

		public SkillScript skill
		{
			get;
			set;
		}
	}
}
