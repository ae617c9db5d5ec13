/*
 * Runs a popup that upgrades one item, with several tabs chosen through currentMenu.
 * ShowPopupUpgrade stores the item and opens the first tab. Any change to currentMenu calls
 * RefreshInfo, which drops the per-item server data (itemData) and sends control to one per-tab
 * refresh method. Tabs that need server figures post a request through a RequestManager coroutine
 * and fill their labels in the callback. Action buttons first check local silver and item counts,
 * then post the action; the success callback updates the player's inventory, swaps in the returned
 * item and refreshes. The CuongHoaPhu and ThuyTinh tabs keep their fetched view data across
 * refreshes.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupUpgradeItemController : MzPopupController
{
    /// <summary>
    /// Each value selects the group that RefreshInfo draws. None and KhamNan have no refresh
    /// branch, so selecting either only hides both InfoObj and OtherTabObj.
    /// </summary>
    public enum UpgradeMenu
    {
        None, CuongHoa, TayLuyen, KhamNan, CuongHoaPhu, ThuyTinh, CuongHoaCaoCap
    }
    /// <summary>
    /// Sprite animation that is reset to white and replayed after every successful enhance,
    /// enhance-max or advance enhance.
    /// </summary>
    public GameObject UpgradeEffect;
    public GameObject Image;
    public GameObject LblName;
    /// <summary>
    /// Together with LblOldValue and LblNewValue, shows the upgradable option's name, its current
    /// value and, in green, the value after the next level.
    /// </summary>
    public GameObject LblProperty;
    public GameObject LblOldValue;
    public GameObject LblNewValue;
    /// <summary>
    /// Status line that each tab fills with a hint, a "max level" text or a "can't upgrade" text.
    /// </summary>
    public GameObject LblHint;

    /// <summary>
    /// Has both a UIToggle and a UIButton. Other code executes its onClick handlers and sets the
    /// toggle to force the popup back to the first tab.
    /// </summary>
    public GameObject TabUpgrade;

    public GameObject EnhanceGroup;
    public GameObject Arrow;
    /// <summary>
    /// Cost rows for a single enhance: silver, charm and crystal. The crystal row is hidden when
    /// the crystal cost is zero. Child 0 of the charm and crystal rows holds an ItemObjectScript
    /// icon.
    /// </summary>
    public GameObject LblEnhanceCost1;
    public GameObject LblEnhanceCost2;
    public GameObject LblEnhanceCost3;
    /// <summary>
    /// Same three rows for enhance-max, filled from the max_* amounts.
    /// </summary>
    public GameObject LblEnhanceMaxCost1;
    public GameObject LblEnhanceMaxCost2;
    public GameObject LblEnhanceMaxCost3;
    public GameObject BtnEnhance;
    public GameObject BtnEnhanceMax;

    public GameObject RerollGroup;
    /// <summary>
    /// LblRerollCost1 shows silver and LblRerollCost2 shows coin for the reroll tab.
    /// </summary>
    public GameObject LblRerollCost1;
    public GameObject LblRerollCost2;
    public GameObject BtnRerollNormal;
    public GameObject BtnRerollCoin;

    /// <summary>
    /// InfoObj is shown for CuongHoa, TayLuyen and CuongHoaCaoCap. OtherTabObj is shown for
    /// CuongHoaPhu and ThuyTinh.
    /// </summary>
    public GameObject InfoObj;
    public GameObject OtherTabObj;

    public GameObject TabCuongHoaPhu;
    public GameObject TabThuyTinh;
    /// <summary>
    /// Row i shows entry i of _upgradeChp.ListCharmData and price i of priceUpgradeCharm. It needs
    /// at least as many rows as the server returns entries.
    /// </summary>
    public List<Transform> ListGroupChp;
    /// <summary>
    /// Row i shows entry i of the selected group's ListCrystalData and price i of
    /// priceUpgradeCrystal.
    /// </summary>
    public List<Transform> ListGroupThuyTinh;
    /// <summary>
    /// 1-based level of the last charm upgrade request. The callback uses type - 1 to pick the
    /// consumed item id.
    /// </summary>
    private int typeChpUpgrade;
    /// <summary>
    /// 1-based crystal level of the last crystal upgrade request, read the same way by
    /// OnRequestUpgradeThuyTinhSuccess.
    /// </summary>
    private int typeThuyTinhUpgrade;
    /// <summary>
    /// Index into groupThuyTinhInfo, taken from the name of the active toggle in
    /// ThuyTinhToggleGroup.
    /// </summary>
    private int groupThuyTinhSelect;
    /// <summary>
    /// Assigned only by the view callback. After the first fetch, every later visit to the tab
    /// redraws from this cache while reading live silver and inventory.
    /// </summary>
    private UpgradeCuongHoaPhuData _upgradeChp;


    [Header("Advance Enhance")]
    [SerializeField] private GameObject AdvanceGroup;
    /// <summary>
    /// Its value is sent as "protect" with an advance enhance. When it is on,
    /// GameSetting.AdvanceEnhanceDurex protect items are deducted locally after success.
    /// </summary>
    [SerializeField] private UIToggle ToggleDurex;
    [SerializeField] private UILabel LblSuccessChance;
    [SerializeField] private GameObject LblAdvanceCost1;
    [SerializeField] private GameObject LblAdvanceCost2;
    [SerializeField] private GameObject LblAdvanceCost3;
    [SerializeField] private UIButton BtnAdvanceEnhance;
    /// <summary>
    /// The item being upgraded. Each success callback replaces it with the item the server returns.
    /// </summary>
    private ItemScript itemScript;
    /// <summary>
    /// Server figures for the current item's next upgrade (costs, item ids, preview item).
    /// RefreshInfo resets it to null, so each tab draw fetches fresh figures before any cost row is
    /// filled.
    /// </summary>
    private ItemUpgradeData itemData;
    /// <summary>
    /// Starts at CuongHoa so the first RefreshInfo from ShowPopupUpgrade draws the enhance group.
    /// </summary>
    private UpgradeMenu _currentMenu = UpgradeMenu.CuongHoa;
    /// <summary>
    /// Three groups in a fixed order. The index must match the integer name of the matching toggle,
    /// and name is sent as "type" in crystal requests.
    /// </summary>
    private List<GroupThuyTinhDetail> groupThuyTinhInfo = new List<GroupThuyTinhDetail>()
    {
        new GroupThuyTinhDetail(){name="GREEN"},
        new GroupThuyTinhDetail(){name="BLUE"},
        new GroupThuyTinhDetail(){name="PURPLE"}
    };

    /// <summary>
    /// Group id passed to UIToggle.GetActiveToggle to find which crystal group toggle is on.
    /// </summary>
    private const int ThuyTinhToggleGroup = 5032;

    /// <summary>
    /// Per-group cache for the ThuyTinh tab. data stays null until its view request returns.
    /// </summary>
    private class GroupThuyTinhDetail
    {
        public string name { get; set; }
        public UpgradeThuyTinhData data { get; set; }
        /// <summary>
        /// Set true once data has been fetched. RefreshGroupThuyTinh then redraws from cache
        /// instead of calling GetInfoGroup again.
        /// </summary>
        public bool updateData { get; set; }
    }

    /// <summary>
    /// Plain enhance is allowed only while level_upgrade is below this. The advance tab requires at
    /// least this level.
    /// </summary>
    int MaxLevelEnhance { get { return GameSetting.ItemMaxLevelEnhance; } }

    /// <summary>
    /// Advance enhance stops once level_upgrade reaches this value.
    /// </summary>
    int MaxLevelAdvanceEnhance { get { return GameSetting.ItemMaxLevelAdvanceEnhance; } }


    /// <summary>
    /// The setter refreshes only when the value changes, so clicking the current tab again does not
    /// refetch.
    /// </summary>
    public UpgradeMenu currentMenu
    {
        get { return _currentMenu; }
        set
        {
            if (_currentMenu != value)
            {
                _currentMenu = value;
                RefreshInfo();
            }
        }
    }

    /// <summary>
    /// Prices are read by zero-based row index, that is charm level minus one.
    /// </summary>
    private List<int> priceUpgradeCharm
    {
        get { return GameManager.gameData.prices.upgrade_charm; }
    }

    private List<int> priceUpgradeCrystal
    {
        get { return GameManager.gameData.prices.upgrade_crystal; }
    }

    /// <summary>
    /// Server preview of the item after the next upgrade. Reading it needs itemData to be loaded,
    /// otherwise itemData.next_item dereferences null.
    /// </summary>
    private ItemScript newItemScript
    {
        get { return itemData.next_item; }
    }

    /// <summary>
    /// Must be called before any other entry point, since it sets itemScript, which nearly every
    /// method dereferences.
    /// </summary>
    public void ShowPopupUpgrade(ItemScript item)
    {
        base.OnShowPopup();
        // EventDelegate.Set replaces the button's existing handlers, so opening the popup again
        // does not stack duplicate callbacks.
        EventDelegate.Set(BtnAdvanceEnhance.GetComponent<UIButton>().onClick, new EventDelegate.Callback(AdvanceEnhanceItem));
       
        itemData = null;
        // Activated before RefreshInfo because LoadInfoUpgradeItem skips its request while the
        // object is inactive in the hierarchy.
        gameObject.SetActive(true);
        itemScript = item;
        RefreshInfo();
        TabUpgrade.GetComponent<UIToggle>().Set(true);
        // Runs the tab button's bound click handlers as if the user had pressed it.
        EventDelegate.Execute(TabUpgrade.GetComponent<UIButton>().onClick);
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        gameObject.SetActive(false);
    }

    private void LoadInfoUpgradeItem()
    {
        JSONObject jsonObject = new JSONObject();
        jsonObject.AddField("item_id", itemScript.id);
        string json = jsonObject.ToString();
        
        // Unity cannot start a coroutine on an inactive GameObject, so the request is skipped
        // while the popup is hidden. The labels then stay blank until the next RefreshInfo.
        if(gameObject.activeInHierarchy)
        {
            StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlEnhanceItemView, json, LoadUpgradeItemSucceed));
        }
    }

    /// <summary>
    /// Callback of the enhance view request. It stores the parsed figures, then writes the option
    /// name, current value and the preview's value before filling the cost rows.
    /// </summary>
    void LoadUpgradeItemSucceed(string result)
    {
        itemData = MzConverter.JsonToObject<ItemUpgradeData>(result);
        
        LblProperty.GetComponent<UILabel>().text = itemScript.GetUpgradeBasicOptionName;
        LblOldValue.GetComponent<UILabel>().text = itemScript.GetUpgradeBasicOptionValue;
        LblNewValue.GetComponent<UILabel>().text = "[00ff00]" + newItemScript.GetUpgradeBasicOptionValue + "[-]";
        RefreshCostUpgradeItem();
    }

    /// <summary>
    /// Checks silver through HomeMenuController and closes the popup on a shortage. Charm and
    /// crystal counts are then checked against next_charm and next_crystal, with an unowned item
    /// counting as 0. For example, owning 3 charms when next_charm is 5 shows a message and sends
    /// no request.
    /// </summary>
    void EnhanceItem()
    {
        if (!HomeMenuController.staticScript.CheckingEnoughSilver(itemData.next_silver))
        {
            ClosePopup();
            return;
        }
        int charmNum = 0;
        var charmItemCheck = GameManager.playerUser.GetItemByParentId(itemData.charm_id);
        if (charmItemCheck != null)
            charmNum = charmItemCheck.quantity;
        if (charmNum < itemData.next_charm)
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.NotEnoughQuantityItem, itemData.CharmData.name));
            return;
        }

        int crystalNum = 0;
        var crystalItemCheck = GameManager.playerUser.GetItemByParentId(itemData.crystal_id);
        if (crystalItemCheck != null)
            crystalNum = crystalItemCheck.quantity;
        if (crystalNum < itemData.next_crystal)
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.NotEnoughQuantityItem, itemData.CrystalData.name));
            return;
        }
        JSONObject jsonObject = new JSONObject();
        jsonObject.AddField("item_id", itemScript.id);
        string json = jsonObject.ToString();
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlEnhanceItem, json,UpgradeItemSucceed));
    }

    /// <summary>
    /// Same checks as EnhanceItem, but against the max_* amounts. A silver shortage here just does
    /// nothing, without closing the popup.
    /// </summary>
    void EnhanceMaxItem()
    {
        if (HomeMenuController.staticScript.CheckingEnoughSilver(itemData.max_silver))
        {
            int charmNum = 0;
            var charmItemCheck = GameManager.playerUser.GetItemByParentId(itemData.charm_id);
            if (charmItemCheck != null)
                charmNum = charmItemCheck.quantity;
            if (charmNum < itemData.max_charm)
            {
                SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.NotEnoughQuantityItem, itemData.CharmData.name));
                return;
            }

            int crystalNum = 0;
            var crystalItemCheck = GameManager.playerUser.GetItemByParentId(itemData.crystal_id);
            if (crystalItemCheck != null)
                crystalNum = crystalItemCheck.quantity;
            if (crystalNum < itemData.max_crystal)
            {
                SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.NotEnoughQuantityItem, itemData.CrystalData.name));
                return;
            }
            JSONObject jsonObject = new JSONObject();
            jsonObject.AddField("item_id", itemScript.id);
            string json = jsonObject.ToString();
            StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlEnhanceMaxItem, json, UpgradeItemSucceedMax));
        }
    }

    /// <summary>
    /// The order matters. The comparison message and the charm and crystal deductions use the
    /// itemData that was current when the request was sent. Only after that is itemData replaced by
    /// the parsed result and the view refreshed.
    /// </summary>
    void UpgradeItemSucceed(string result)
    {
        List<string> list_item_green = new List<string>();
        if (itemData.next_silver > 0)
            list_item_green.Add(string.Format(GameText.LBL_SILVER + ": [ff0000]-{0}[-]", itemData.next_silver));

        if (itemData.next_charm > 0)
            list_item_green.Add(string.Format("{0}: [ff0000]-{1}[-]", itemData.CharmData.name, itemData.next_charm));

        if (itemData.next_crystal > 0)
            list_item_green.Add(string.Format("{0}: [ff0000]-{1}[-]", itemData.CrystalData.name, itemData.next_crystal));

        UpgradeEffect.GetComponent<UISprite>().color = Color.white;
        UpgradeEffect.GetComponent<UISpriteAnimation>().ResetToBeginning();
        UpgradeEffect.GetComponent<UISpriteAnimation>().Play();

        // Compares the preview next_item with itemScript before itemScript is overwritten below.
        SystemManager.staticScript.DialogMessage.ShowMessage(itemData.next_item.CompareItem(itemScript), true);
        var item = MzConverter.JsonToObject<ItemUpgradeData>(result);
        itemScript = item.item;
        GameManager.playerUser.SetSilverChange(item.silver_change, false);
        GameManager.playerUser.ReplaceItem(itemScript);
        // Deducts locally the amounts the server charged, read from the pre-request itemData. That
        // is why these lines must stay before itemData = item.
        GameManager.playerUser.UsingItem(GameManager.playerUser.GetItemByParentId(itemData.charm_id), itemData.next_charm);
        GameManager.playerUser.UsingItem(GameManager.playerUser.GetItemByParentId(itemData.crystal_id), itemData.next_crystal);
        itemData = item;
        RefreshInfo();
        HudController.staticScript.RefreshHud();
    }
    /// <summary>
    /// Enhance-max version of UpgradeItemSucceed. It shows the charged costs instead of an item
    /// comparison and deducts the max_* amounts.
    /// </summary>
    void UpgradeItemSucceedMax(string result)
    {
        List<string> list_item_green = new List<string>();
        if (itemData.max_silver > 0)
            list_item_green.Add(string.Format(GameText.LBL_SILVER + ": [ff0000]-{0}[-]", itemData.max_silver));

        if (itemData.max_charm > 0)
            list_item_green.Add(string.Format("{0}: [ff0000]-{1}[-]", itemData.CharmData.name, itemData.max_charm));

        if (itemData.max_crystal > 0)
            list_item_green.Add(string.Format("{0}: [ff0000]-{1}[-]", itemData.CrystalData.name, itemData.max_crystal));

        // Lists only costs above zero. For example, with max_crystal 0 the dialog shows just the
        // silver and charm lines.
        SystemManager.staticScript.DialogMessage.ShowMessage(list_item_green, true);
        UpgradeEffect.GetComponent<UISprite>().color = Color.white;
        UpgradeEffect.GetComponent<UISpriteAnimation>().ResetToBeginning();
        UpgradeEffect.GetComponent<UISpriteAnimation>().Play();
        var item = MzConverter.JsonToObject<ItemUpgradeData>(result);
        itemScript = item.item;
        GameManager.playerUser.SetSilverChange(item.silver_change, false); 
        GameManager.playerUser.ReplaceItem(itemScript);
        GameManager.playerUser.UsingItem(GameManager.playerUser.GetItemByParentId(itemData.charm_id), itemData.max_charm);
        GameManager.playerUser.UsingItem(GameManager.playerUser.GetItemByParentId(itemData.crystal_id), itemData.max_crystal);
        itemData = item;
        RefreshInfo();
        HudController.staticScript.RefreshHud();
    }

    /// <summary>
    /// No silver check is made here. Charm, crystal and material counts must each reach their
    /// next_* amount. The request carries the item id and the protect toggle state.
    /// </summary>
    void AdvanceEnhanceItem()
    {
        int charmNum = 0;
        var charmItemCheck = GameManager.playerUser.GetItemByParentId(itemData.charm_id);
        if (charmItemCheck != null)
            charmNum = charmItemCheck.quantity;
        if (charmNum < itemData.next_charm)
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.NotEnoughQuantityItem, itemData.CharmData.name));
            return;
        }

        int crystalNum = 0;
        var crystalItemCheck = GameManager.playerUser.GetItemByParentId(itemData.crystal_id);
        if (crystalItemCheck != null)
            crystalNum = crystalItemCheck.quantity;
        if (crystalNum < itemData.next_crystal)
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.NotEnoughQuantityItem, itemData.CrystalData.name));
            return;
        }

        int materialNum = 0;
        var materialItemCheck = GameManager.playerUser.GetItemByParentId(itemData.material_id);
        if (materialItemCheck != null)
            materialNum = materialItemCheck.quantity;
        if (materialNum < itemData.next_material)
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.NotEnoughQuantityItem, itemData.MaterialData.name));
            return;
        }
        JSONObject jsonObject = new JSONObject();
        jsonObject.AddField("item_id", itemScript.id);
        jsonObject.AddField("protect", ToggleDurex.value);
        string json = jsonObject.ToString();
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlAdvanceEnhanceItem, json, AdvanceEnhanceItemSuccess));
    }

    /// <summary>
    /// Compares the returned item against the old itemScript, not the preview. Apart from the
    /// protect items, it deducts charm, crystal and material using the pre-request itemData. No
    /// silver change is applied here.
    /// </summary>
    void AdvanceEnhanceItemSuccess(string result)
    {
        List<string> list_item_green = new List<string>();
        
        if (itemData.next_charm > 0)
            list_item_green.Add(string.Format("{0}: [ff0000]-{1}[-]", itemData.CharmData.name, itemData.next_charm));

        if (itemData.next_crystal > 0)
            list_item_green.Add(string.Format("{0}: [ff0000]-{1}[-]", itemData.CrystalData.name, itemData.next_crystal));

        if (itemData.next_material > 0)
            list_item_green.Add(string.Format("{0}: [ff0000]-{1}[-]", itemData.MaterialData.name, itemData.next_material));

        UpgradeEffect.GetComponent<UISprite>().color = Color.white;
        UpgradeEffect.GetComponent<UISpriteAnimation>().ResetToBeginning();
        UpgradeEffect.GetComponent<UISpriteAnimation>().Play();
        var item = MzConverter.JsonToObject<ItemUpgradeData>(result);
        SystemManager.staticScript.DialogMessage.ShowMessage(item.item.CompareItem(itemScript), true);
        itemScript = item.item;
        GameManager.playerUser.ReplaceItem(itemScript);
        // Protect items are deducted only when the toggle was on, by the fixed
        // GameSetting.AdvanceEnhanceDurex count.
        if (ToggleDurex.value)
            GameManager.playerUser.UsingItem(GameManager.playerUser.GetItemByParentId(itemData.protect_id), GameSetting.AdvanceEnhanceDurex);
        GameManager.playerUser.UsingItem(GameManager.playerUser.GetItemByParentId(itemData.charm_id), itemData.next_charm);
        GameManager.playerUser.UsingItem(GameManager.playerUser.GetItemByParentId(itemData.crystal_id), itemData.next_crystal);
        GameManager.playerUser.UsingItem(GameManager.playerUser.GetItemByParentId(itemData.material_id), itemData.next_material);
        itemData = item;
        RefreshInfo();
        HudController.staticScript.RefreshHud();
    }

    /// <summary>
    /// Builds "owned / needed" strings, green when owned covers the need and red otherwise. Silver
    /// uses "#,0" grouping, so 12500 prints as "12,500". The same routine runs for the
    /// single-enhance rows and for the max rows.
    /// </summary>
    void RefreshCostUpgradeItem()
    {
        LblHint.GetComponent<UILabel>().text = GameText.UpItem_Hint1;
        int charmNum = 0;
        var charmItemCheck = GameManager.playerUser.GetItemByParentId(itemData.charm_id);
        if (charmItemCheck != null)
            charmNum = charmItemCheck.quantity;
        string strSilver = (GameManager.playerUser.player.silver >= itemData.next_silver ? "[00ff00]" : "[ff0000]")
            + GameManager.playerUser.player.StrSilver + "[-] / [00ff00]" + itemData.next_silver.ToString("#,0");
        string strCharm = (charmNum >= itemData.next_charm ? "[00ff00]" : "[ff0000]")
            + charmNum + "[-] / [00ff00]" + itemData.next_charm;
        LblEnhanceCost1.SetActive(true);
        LblEnhanceCost2.SetActive(true);
        LblEnhanceCost1.GetComponent<UILabel>().text = strSilver;
        LblEnhanceCost2.GetComponent<UILabel>().text = strCharm;
        // Child 0 of the cost label carries the icon of the required item.
        LblEnhanceCost2.transform.GetChild(0).GetComponent<ItemObjectScript>().LoadItem(itemData.itemCharm, false);
        if (itemData.next_crystal > 0)
        {
            LblEnhanceCost3.SetActive(true);
            int crystalNum = 0;
            var crystalItemCheck = GameManager.playerUser.GetItemByParentId(itemData.crystal_id);
            if (crystalItemCheck != null)
                crystalNum = crystalItemCheck.quantity;
            string strCrystal = (crystalNum >= itemData.next_crystal ? "[00ff00]" : "[ff0000]")
                + crystalNum + "[-] / [00ff00]" + itemData.next_crystal;
            LblEnhanceCost3.GetComponent<UILabel>().text = strCrystal;
            LblEnhanceCost3.transform.GetChild(0).GetComponent<ItemObjectScript>().LoadItem(itemData.itemCrystal, false);
        }
        else
        {
            LblEnhanceCost3.SetActive(false);
        }
        // The enhance button is enabled from the charm count alone; silver is checked only when it
        // is pressed.
        BtnEnhance.GetComponent<UIButton>().isEnabled = charmNum >= itemData.next_charm;



        // Reuses charmNum and the string variables for the enhance-max rows.
        strSilver = (GameManager.playerUser.player.silver >= itemData.max_silver ? "[00ff00]" : "[ff0000]")
            + GameManager.playerUser.player.StrSilver + "[-] / [00ff00]" + itemData.max_silver.ToString("#,0");
        strCharm = (charmNum >= itemData.max_charm ? "[00ff00]" : "[ff0000]")
            + charmNum + "[-] / [00ff00]" + itemData.max_charm;
        LblEnhanceMaxCost1.SetActive(true);
        LblEnhanceMaxCost2.SetActive(true);
        LblEnhanceMaxCost1.GetComponent<UILabel>().text = strSilver;
        LblEnhanceMaxCost2.GetComponent<UILabel>().text = strCharm;
        LblEnhanceMaxCost2.transform.GetChild(0).GetComponent<ItemObjectScript>().LoadItem(itemData.itemCharm, false);
        if (itemData.max_crystal > 0)
        {
            LblEnhanceMaxCost3.SetActive(true);
            int crystalNum = 0;
            var crystalItemCheck = GameManager.playerUser.GetItemByParentId(itemData.crystal_id);
            if (crystalItemCheck != null)
                crystalNum = crystalItemCheck.quantity;
            string strCrystal = (crystalNum >= itemData.max_crystal ? "[00ff00]" : "[ff0000]")
                + crystalNum + "[-] / [00ff00]" + itemData.max_crystal;
            LblEnhanceMaxCost3.GetComponent<UILabel>().text = strCrystal;
            LblEnhanceMaxCost3.transform.GetChild(0).GetComponent<ItemObjectScript>().LoadItem(itemData.itemCrystal, false);
        }
        else
        {
            LblEnhanceMaxCost3.SetActive(false);
        }
        BtnEnhanceMax.GetComponent<UIButton>().isEnabled = charmNum >= itemData.next_charm;
    }

    /// <summary>
    /// Clearing itemData here makes every tab draw fetch new server figures. With no item set,
    /// nothing is drawn.
    /// </summary>
    void RefreshInfo()
    {
        itemData = null;
        Arrow.SetActive(false);
        if (itemScript != null)
        {
            InfoObj.SetActive(currentMenu == UpgradeMenu.CuongHoa || currentMenu == UpgradeMenu.TayLuyen || currentMenu == UpgradeMenu.CuongHoaCaoCap);
            OtherTabObj.SetActive(currentMenu == UpgradeMenu.CuongHoaPhu || currentMenu == UpgradeMenu.ThuyTinh);
            if (currentMenu == UpgradeMenu.CuongHoa)
                RefreshGroupCuongHoa();
            else if (currentMenu == UpgradeMenu.TayLuyen)
                RefreshGroupTayLuyen();
            else if (currentMenu == UpgradeMenu.CuongHoaPhu)
                RefreshGroupCuongHoaPhu();
            else if (currentMenu == UpgradeMenu.ThuyTinh)
                RefreshGroupThuyTinh();
            else if (currentMenu == UpgradeMenu.CuongHoaCaoCap)
                RefreshGroupAdvanceEnhance();
        }
    }

    /// <summary>
    /// Hides all cost rows first, then takes one of three paths. At max level it shows the current
    /// value and disables both buttons. If the item can't be upgraded, it sets a hint. Otherwise it
    /// fetches the view, whose callback fills the rows.
    /// </summary>
    void RefreshGroupCuongHoa()
    {
        EnhanceGroup.SetActive(true);
        RerollGroup.SetActive(false);
        AdvanceGroup.SetActive(false);
        Arrow.SetActive(true);
        Image.GetComponent<ItemObjectScript>().LoadItem(itemScript, true);
        LblName.GetComponent<UILabel>().text = itemScript.GetItemName;
        LblProperty.GetComponent<UILabel>().text = "";
        LblOldValue.GetComponent<UILabel>().text = "";
        LblNewValue.GetComponent<UILabel>().text = "";
        LblEnhanceCost1.SetActive(false);
        LblEnhanceCost2.SetActive(false);
        LblEnhanceCost3.SetActive(false);
        LblEnhanceMaxCost1.SetActive(false);
        LblEnhanceMaxCost2.SetActive(false);
        LblEnhanceMaxCost3.SetActive(false);
        BtnEnhance.GetComponent<UIButton>().isEnabled = true;
        if (itemScript.level_upgrade >= MaxLevelEnhance)
        {
            LblProperty.GetComponent<UILabel>().text = itemScript.GetUpgradeBasicOptionName;
            LblOldValue.GetComponent<UILabel>().text = itemScript.GetUpgradeBasicOptionValue;
            Arrow.SetActive(false);
            LblNewValue.GetComponent<UILabel>().text = "";
            LblHint.GetComponent<UILabel>().text = GameText.UpItem_MaxUpgradeLevel;
            BtnEnhance.GetComponent<UIButton>().isEnabled = false;
            BtnEnhanceMax.GetComponent<UIButton>().isEnabled = false;
        }
        else if (itemData == null)
        { 
            if(!itemScript.IsUpgradeable)
                LblHint.GetComponent<UILabel>().text = GameText.UpItem_CantUpgrade;
            else
                LoadInfoUpgradeItem();
        }
        else
        {
            LblProperty.GetComponent<UILabel>().text = itemScript.GetUpgradeBasicOptionName;
            LblOldValue.GetComponent<UILabel>().text = itemScript.GetUpgradeBasicOptionValue;
            LblNewValue.GetComponent<UILabel>().text = "[00ff00]" + newItemScript.GetUpgradeBasicOptionValue + "[-]";
            RefreshCostUpgradeItem();
        }
    }

    /// <summary>
    /// The silver cost scales with item level: a reroll silver price of 1000 on a level 12 item
    /// gives 12000, shown as "12,000". The coin cost is flat. The cast to int drops any fraction of
    /// the silver price.
    /// </summary>
    void RefreshGroupTayLuyen()
    {
        EnhanceGroup.SetActive(false);
        RerollGroup.SetActive(true);
        AdvanceGroup.SetActive(false);
        int silverPrice = (int)GameManager.gameData.prices.reroll_item.silver * itemScript.level;
        string strSilver = (GameManager.playerUser.player.silver < silverPrice ? "[ff0000]" : "[00ff00]")
            + GameManager.playerUser.player.StrSilver + "[-] / [00ff00]" + silverPrice.ToString("#,0");
        string strCoin = (GameManager.playerUser.player.coin < GameManager.gameData.prices.reroll_item.coin ? "[ff0000]" : "[00ff00]")
            + GameManager.playerUser.player.coin + "[-] / [00ff00]" + GameManager.gameData.prices.reroll_item.coin;

        // Swaps the icon under the coin label to a fixed sprite name and resizes it to its native
        // pixels.
        LblRerollCost2.transform.GetChild(0).GetComponent<UISprite>().spriteName = "icon_vang";
        LblRerollCost2.transform.GetChild(0).GetComponent<UISprite>().MakePixelPerfect();
        LblRerollCost1.GetComponent<UILabel>().text = strSilver;
        LblRerollCost2.GetComponent<UILabel>().text = strCoin;

        LblHint.GetComponent<UILabel>().text = GameText.UpItem_Hint2;
        Image.GetComponent<ItemObjectScript>().LoadItem(itemScript, true);
        LblName.GetComponent<UILabel>().text = itemScript.GetItemName;
        LblProperty.GetComponent<UILabel>().text = itemScript.GetMagicPropertyDes;
        LblOldValue.GetComponent<UILabel>().text = "";
        LblNewValue.GetComponent<UILabel>().text = "";
    }

    /// <summary>
    /// The first visit fetches the charm view with a GET request. Later visits redraw rows from
    /// _upgradeChp.
    /// </summary>
    void RefreshGroupCuongHoaPhu()
    {
        EnableGroupTab();
        if (_upgradeChp == null)
            StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlUpgradeCharmView,OnRequestViewCuongHoaPhuSuccess));
        else
            ReloadGroupChp();
    }

    private void OnRequestViewCuongHoaPhuSuccess(string result)
    {
        _upgradeChp = MzConverter.JsonToObject<UpgradeCuongHoaPhuData>(result);
        ReloadGroupChp();
    }

    /// <summary>
    /// Draws one row per server entry. ListGroupChp and priceUpgradeCharm must be at least that
    /// long.
    /// </summary>
    private void ReloadGroupChp()
    {
        for (int i = 0; i < _upgradeChp.ListCharmData.Count; i++)
        {
            LoadGroupChpDetail(i);
        }
    }

    /// <summary>
    /// A row's buttons are enabled only when silver covers the price and the owned required item
    /// reaches charm_require. For example, owning 7 with a charm_require of 5 and enough silver
    /// enables both buttons.
    /// </summary>
    private void LoadGroupChpDetail(int i)
    {
        Transform group = ListGroupChp[i];
        UpgradeChpDetailData data = _upgradeChp.ListCharmData[i];
        
        group.Find("LblName").GetComponent<UILabel>().text = data.ItemName;
        group.Find("ItemMain").GetComponent<ItemObjectScript>().LoadItem(data.item, true);
        group.Find("ItemRequire").GetComponent<ItemObjectScript>().LoadItem(data.itemRequire, false);

        bool isCanUpgrade = true;
        if(priceUpgradeCharm[i] > GameManager.playerUser.player.silver)
        {
            isCanUpgrade = false;
        }
        group.Find("LblSilver").GetComponent<UILabel>().text = (isCanUpgrade ? "[ffffff]" : " [ff0000]") + (GameManager.playerUser.player.StrSilver + "[-]/") + priceUpgradeCharm[i];
        int itemQuantity
            = 0;
        var itemCheck = GameManager.playerUser.GetItemByParentId(data.itemRequire.parent_id);
        if(itemCheck != null)
            itemQuantity = itemCheck.quantity;
        // The owned count takes the entry's own Color when it is enough, and red otherwise.
        group.Find("LblItemRequire").GetComponent<UILabel>().text = (itemQuantity >= _upgradeChp.charm_require ? data.Color : "[ff0000]") + itemQuantity + "[-]/" + data.Color + _upgradeChp.charm_require;
        if (itemQuantity < _upgradeChp.charm_require)
            isCanUpgrade = false;
        group.Find("BtnUpgrade").GetComponent<UIButton>().isEnabled = isCanUpgrade;
        group.Find("BtnUpgradeAll").GetComponent<UIButton>().isEnabled = isCanUpgrade;
    }

    /// <summary>
    /// The active toggle's GameObject name is parsed as the group index, so toggles must be named
    /// "0", "1" and "2"; int.Parse throws on any other name. The group is fetched once, then
    /// redrawn from cache.
    /// </summary>
    void RefreshGroupThuyTinh()
    {
        EnableGroupTab();
        int groupSelected = int.Parse(UIToggle.GetActiveToggle(ThuyTinhToggleGroup).gameObject.name);
        UIToggle.GetActiveToggle(ThuyTinhToggleGroup).value = true;
        groupThuyTinhSelect = groupSelected;
        if (!groupThuyTinhInfo[groupSelected].updateData)
        {
            GetInfoGroup(groupThuyTinhInfo[groupSelected].name);
        }
        else 
            ReloadGroupThuyTinh();
    }

    /// <summary>
    /// Needs the selected group's data to be loaded. It is reached only after a fetch or once
    /// updateData is true.
    /// </summary>
    void ReloadGroupThuyTinh()
    {
        var data = groupThuyTinhInfo[groupThuyTinhSelect].data.ListCrystalData;
        for (int i = 0; i < data.Count; i++)
        {
            LoadGroupThuyTinhDetail(i);
        }

    }

    /// <summary>
    /// Crystal version of LoadGroupChpDetail. It uses priceUpgradeCrystal and the selected group's
    /// crystal_require.
    /// </summary>
    void LoadGroupThuyTinhDetail(int i)
    {
        Transform group = ListGroupThuyTinh[i];
        UpgradeChpDetailData data = groupThuyTinhInfo[groupThuyTinhSelect].data.ListCrystalData[i];

        group.Find("LblName").GetComponent<UILabel>().text = data.ItemName;
        group.Find("ItemMain").GetComponent<ItemObjectScript>().LoadItem(data.item, true);
        group.Find("ItemRequire").GetComponent<ItemObjectScript>().LoadItem(data.itemRequire, false);

        bool isCanUpgrade = true;
        if (priceUpgradeCrystal[i] > GameManager.playerUser.player.silver)
        {
            isCanUpgrade = false;
        }
        group.Find("LblSilver").GetComponent<UILabel>().text = (isCanUpgrade ? "[ffffff]" : " [ff0000]") + (GameManager.playerUser.player.StrSilver + "[-]/") + priceUpgradeCrystal[i];
        int itemQuantity
            = 0;
        var itemCheck = GameManager.playerUser.GetItemByParentId(data.itemRequire.parent_id);
        if (itemCheck != null)
            itemQuantity = itemCheck.quantity;
        group.Find("LblItemRequire").GetComponent<UILabel>().text = (itemQuantity >= groupThuyTinhInfo[groupThuyTinhSelect].data.crystal_require ? data.Color : "[ff0000]") + itemQuantity + "[-]/" + data.Color + groupThuyTinhInfo[groupThuyTinhSelect].data.crystal_require;
        if (itemQuantity < groupThuyTinhInfo[groupThuyTinhSelect].data.crystal_require)
            isCanUpgrade = false;
        group.Find("BtnUpgrade").GetComponent<UIButton>().isEnabled = isCanUpgrade;
        group.Find("BtnUpgradeAll").GetComponent<UIButton>().isEnabled = isCanUpgrade;
    }

    /// <summary>
    /// Sends the group name as "type". The reply is stored by OnRequestViewCrystalSuccess.
    /// </summary>
    void GetInfoGroup(string group)
    {
        JSONObject jsonObject = new JSONObject();
        jsonObject.AddField("type", group);

        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlUpgradeCrystalView, jsonObject.ToString(), OnRequestViewCrystalSuccess));
    }

    /// <summary>
    /// The reply is stored in whichever group groupThuyTinhSelect names when it arrives. That group
    /// is then marked loaded, so later selections reuse the cached data.
    /// </summary>
    private void OnRequestViewCrystalSuccess(string result)
    {
        var crystalData = MzConverter.JsonToObject<UpgradeThuyTinhData>(result);
        groupThuyTinhInfo[groupThuyTinhSelect].data = crystalData;
        groupThuyTinhInfo[groupThuyTinhSelect].updateData = true;
        ReloadGroupThuyTinh();
    }

    /// <summary>
    /// Shows only the tab panel that matches the current menu.
    /// </summary>
    void EnableGroupTab()
    {
        TabCuongHoaPhu.SetActive(currentMenu == UpgradeMenu.CuongHoaPhu);
        TabThuyTinh.SetActive(currentMenu == UpgradeMenu.ThuyTinh);
    }

    /// <summary>
    /// Resets the advance group, then requires level_upgrade of at least MaxLevelEnhance. Below
    /// that it warns the user and bounces back to the first tab. At MaxLevelAdvanceEnhance or above
    /// it shows the final value. Otherwise it fetches the advance view.
    /// </summary>
    void RefreshGroupAdvanceEnhance()
    {
        EnhanceGroup.SetActive(false);
        RerollGroup.SetActive(false);
        AdvanceGroup.SetActive(true);
        Arrow.SetActive(true);
        Image.GetComponent<ItemObjectScript>().LoadItem(itemScript, true);
        LblName.GetComponent<UILabel>().text = itemScript.GetItemName;
        LblProperty.GetComponent<UILabel>().text = "";
        LblOldValue.GetComponent<UILabel>().text = "";
        LblNewValue.GetComponent<UILabel>().text = "";
        LblAdvanceCost1.SetActive(false);
        LblAdvanceCost2.SetActive(false);
        LblAdvanceCost3.SetActive(false);
        BtnAdvanceEnhance.GetComponent<UIButton>().isEnabled = false;

        if(itemScript.level_upgrade < MaxLevelEnhance)
        {
            SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.UpItem_NotEnoughLevelAdvanceEnhance);
            // Running the tab's click handlers moves the popup off this tab, and setting the
            // toggle keeps the tab strip in step.
            EventDelegate.Execute(TabUpgrade.GetComponent<UIButton>().onClick);
            TabUpgrade.GetComponent<UIToggle>().Set(true);
            return;
        }

        if (itemScript.level_upgrade >= MaxLevelAdvanceEnhance)
        {
            LblProperty.GetComponent<UILabel>().text = itemScript.GetUpgradeBasicOptionName;
            LblOldValue.GetComponent<UILabel>().text = itemScript.GetUpgradeBasicOptionValue;
            Arrow.SetActive(false);
            LblNewValue.GetComponent<UILabel>().text = "";
            LblHint.GetComponent<UILabel>().text = GameText.UpItem_MaxUpgradeLevel;
            BtnAdvanceEnhance.GetComponent<UIButton>().isEnabled = false;
        }
        else if (itemData == null)
        {
            if (!itemScript.IsUpgradeable)
                LblHint.GetComponent<UILabel>().text = GameText.UpItem_CantUpgrade;
            else
                LoadInfoAdvanceEnhanceItem();
        }
        else
        {
            LblProperty.GetComponent<UILabel>().text = itemScript.GetUpgradeBasicOptionName;
            LblOldValue.GetComponent<UILabel>().text = itemScript.GetUpgradeBasicOptionValue;
            LblNewValue.GetComponent<UILabel>().text = "[00ff00]" + newItemScript.GetUpgradeBasicOptionValue + "[-]";
            RefreshCostEnhanceAdvance();
        }
    }

    /// <summary>
    /// Labels the protect toggle with the owned protect count and the fixed amount needed. It then
    /// shows all three cost rows and the server's success chance.
    /// </summary>
    void RefreshCostEnhanceAdvance()
    {
        LblHint.GetComponent<UILabel>().text = string.Empty;
        int protectNum = 0;
        var protectItemCheck = GameManager.playerUser.GetItemByParentId(itemData.protect_id);
        if (protectItemCheck != null)
            protectNum = protectItemCheck.quantity;
        ToggleDurex.transform.Find("Label").GetComponent<UILabel>().text = string.Format(GameText.UpItem_Durex, protectNum, GameSetting.AdvanceEnhanceDurex);

        LblAdvanceCost1.SetActive(true);
        int charmNum = 0;
        var charmItemCheck = GameManager.playerUser.GetItemByParentId(itemData.charm_id);
        if (charmItemCheck != null)
            charmNum = charmItemCheck.quantity;
        string strCharm = (charmNum >= itemData.next_charm ? "[00ff00]" : "[ff0000]")
            + charmNum + "[-] / [00ff00]" + itemData.next_charm;
        LblAdvanceCost1.GetComponent<UILabel>().text = strCharm;
        LblAdvanceCost1.transform.GetChild(0).GetComponent<ItemObjectScript>().LoadItem(itemData.itemCharm, false);
 
        LblAdvanceCost2.SetActive(true);
        int crystalNum = 0;
        var crystalItemCheck = GameManager.playerUser.GetItemByParentId(itemData.crystal_id);
        if (crystalItemCheck != null)
            crystalNum = crystalItemCheck.quantity;
        string strCrystal = (crystalNum >= itemData.next_crystal ? "[00ff00]" : "[ff0000]")
            + crystalNum + "[-] / [00ff00]" + itemData.next_crystal;
        LblAdvanceCost2.GetComponent<UILabel>().text = strCrystal;
        LblAdvanceCost2.transform.GetChild(0).GetComponent<ItemObjectScript>().LoadItem(itemData.itemCrystal, false);

        LblAdvanceCost3.SetActive(true);
        int materialNum = 0;
        var materialItemCheck = GameManager.playerUser.GetItemByParentId(itemData.material_id);
        if (materialItemCheck != null)
            materialNum = materialItemCheck.quantity;
        string strMaterial = (materialNum >= itemData.next_material ? "[00ff00]" : "[ff0000]")
            + materialNum + "[-] / [00ff00]" + itemData.next_material;
        LblAdvanceCost3.GetComponent<UILabel>().text = strMaterial;
        LblAdvanceCost3.transform.GetChild(0).GetComponent<ItemObjectScript>().LoadItem(itemData.itemMaterial, false);


        LblSuccessChance.text = string.Format(GameText.UpItem_SuccessChance, itemData.success_chance);
        // Enabled only when charm, crystal and material all suffice. The protect toggle does not
        // affect this.
        BtnAdvanceEnhance.GetComponent<UIButton>().isEnabled = charmNum >= itemData.next_charm && crystalNum >= itemData.next_crystal && materialNum >= itemData.next_material; 
    }

    /// <summary>
    /// Only the coin path checks locally: coin first, then silver equal to the reroll silver price
    /// times item level. Either shortage closes the popup. The non-coin path posts with use_coin
    /// false and no local check.
    /// </summary>
    void RerollItem(bool useCoin)
    {
        int silver = 0;
        if (useCoin)
        {
            silver = (int)GameManager.gameData.prices.reroll_item.silver * itemScript.level;
            if (!HomeMenuController.staticScript.CheckingEnoughCoin(GameManager.gameData.prices.reroll_item.coin))
            {
                ClosePopup();
                return;
            }
            if (!HomeMenuController.staticScript.CheckingEnoughSilver(silver))
            {
                ClosePopup();
                return;
            }
        }
        JSONObject jsonObject = new JSONObject();
        jsonObject.AddField("item_id", itemScript.id);
        jsonObject.AddField("use_coin", useCoin);
        string json = jsonObject.ToString();
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlRerollItem, json, RerollItemSucceed));
    }

    /// <summary>
    /// Swaps in the rerolled item, applies the silver and coin changes only when the server sent
    /// them, then redraws the tab.
    /// </summary>
    void RerollItemSucceed(string result)
    {
        var item = MzConverter.JsonToObject<ItemUpgradeData>(result);
        GameManager.playerUser.ReplaceItem(item.item);
        if(item.silver_change != null)
        GameManager.playerUser.SetSilverChange(item.silver_change,true);
        if (item.coin_change != null)
            GameManager.playerUser.SetCoinChange(item.coin_change,true);
        itemScript = item.item;
        RefreshInfo();
    }


    /// <summary>
    /// First action button. On CuongHoa it enhances once, if the item is upgradable and below max
    /// level; on TayLuyen it rerolls without coin. Other menus ignore it.
    /// </summary>
    public void OnClickBtnSubmit1()
    {
        if (currentMenu == UpgradeMenu.CuongHoa)
        {
            if (itemScript.IsUpgradeable && itemScript.level_upgrade < MaxLevelEnhance)
                EnhanceItem();
        }
        else if (currentMenu == UpgradeMenu.TayLuyen)
        {
            RerollItem(false);
        }
    }

    /// <summary>
    /// Second action button. It runs enhance-max on CuongHoa, or a coin reroll on TayLuyen.
    /// </summary>
    public void OnClickBtnSubmit2()
    {
        if (currentMenu == UpgradeMenu.CuongHoa)
        {
            if (itemScript.IsUpgradeable && itemScript.level_upgrade < MaxLevelEnhance)
                EnhanceMaxItem();
        }
        else if (currentMenu == UpgradeMenu.TayLuyen)
        {
            RerollItem(true);
        }
    }

    /// <summary>
    /// Picks the menu from the clicked GameObject's name, and names not listed are ignored. Reroll
    /// needs the item's Breaking option flag; without it the popup falls back to CuongHoa with a
    /// message. The advanced tab needs level_upgrade of at least MaxLevelEnhance.
    /// </summary>
    public void OnClickSwitchMenu(GameObject sender)
    {
        switch (sender.name)
        {
            case "BtnUpgrade": currentMenu = UpgradeMenu.CuongHoa; break;
            case "BtnReroll":
                if (itemScript.itemHasOptionType[(int)ItemScript.ItemOptionType.Breaking])
                {
                    currentMenu = UpgradeMenu.TayLuyen;
                }
                else
                {
                    currentMenu = UpgradeMenu.CuongHoa;
                    SystemManager.staticScript.DialogMessage.ShowMessage(GameText.CannotRerollItem);
                }
                break;
            case "BtnGem": currentMenu = UpgradeMenu.KhamNan; break;
            case "BtnCuongHoaPhu": currentMenu = UpgradeMenu.CuongHoaPhu; break;
            case "BtnThuyTinh": currentMenu = UpgradeMenu.ThuyTinh; break;
            case "BtnUpgradeAdvance":
                if (itemScript.level_upgrade < MaxLevelEnhance)
                {
                    SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.UpItem_NotEnoughLevelAdvanceEnhance);
                    EventDelegate.Execute(TabUpgrade.GetComponent<UIButton>().onClick);
                    TabUpgrade.GetComponent<UIToggle>().Set(true);
                    return;
                }
                currentMenu = UpgradeMenu.CuongHoaCaoCap;
                break;
        }

    }

    /// <summary>
    /// The button's GameObject name must be the 1-based charm level as an integer.
    /// </summary>
    public void OnBtnUpgradeChpClick(GameObject obj)
    {
        UpgradeCuongHoaPhu(int.Parse(obj.name));
    }
    public void OnBtnUpgradeAllChpClick(GameObject obj)
    {
        UpgradeAllCuongHoaPhu(int.Parse(obj.name));
    }

    public void OnBtnGroupThuyTinhClick()
    {
        RefreshGroupThuyTinh();
    }

    public void OnBtnUpgradeCrystalClick(GameObject obj)
    {
        UpgradeThuyTinh(int.Parse(obj.name));
    }

    public void OnBtnUpgradeAllCrystalClick(GameObject obj)
    {
        UpgradeAllThuyTinh(int.Parse(obj.name));
    }

    /// <summary>
    /// Remembers the level for the callback, then posts the selected group's name and the crystal
    /// level.
    /// </summary>
    void UpgradeThuyTinh(int type)
    {
        typeThuyTinhUpgrade = type;
        JSONObject jsonObject = new JSONObject();
        jsonObject.AddField("type", groupThuyTinhInfo[groupThuyTinhSelect].name);
        jsonObject.AddField("crystal_level", type);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlUpgradeCrystal, jsonObject.ToString(), OnRequestUpgradeThuyTinhSuccess));
    }

    /// <summary>
    /// Upgrade count is owned / crystal_require by integer division, capped by silver / price. For
    /// example, owning 23 with a require of 5 allows 4 upgrades costing 4 × 1000 = 4000. With 2500
    /// silver the count drops to 2, for a total of 2000. The confirm popup then calls
    /// ConfirmUpgradeAllThuyTinh.
    /// </summary>
    void UpgradeAllThuyTinh(int type)
    {
        int itemQuantity = 0;
        string itemName = string.Empty;
        var itemCheck = GameManager.playerUser.GetItemByParentId(groupThuyTinhInfo[groupThuyTinhSelect].data.ListCrystalData[type - 1].itemRequire.parent_id);
        if (itemCheck != null)
        {
            itemQuantity = itemCheck.quantity;
            itemName = itemCheck.GetItemName;
        }

        long value = itemQuantity / groupThuyTinhInfo[groupThuyTinhSelect].data.crystal_require;
        long total = value * priceUpgradeCrystal[type - 1];
        if (GameManager.playerUser.player.silver < total)
        {
            value = GameManager.playerUser.player.silver / priceUpgradeCrystal[type - 1];
            total = value * priceUpgradeCrystal[type - 1];
        }
        PopupMenuController.staticScript.PopupUpgradeMaterial.ShowPopup(groupThuyTinhInfo[groupThuyTinhSelect].data.ListCrystalData[type - 1].item,
            itemCheck, total, value, groupThuyTinhInfo[groupThuyTinhSelect].data.crystal_require, () => ConfirmUpgradeAllThuyTinh(type));
    
    }
    /// <summary>
    /// Bulk version of UpgradeThuyTinh. It posts to the "all" endpoint and shares the same
    /// callback.
    /// </summary>
    void ConfirmUpgradeAllThuyTinh(int type)
    {
        typeThuyTinhUpgrade = type;
        JSONObject jsonObject = new JSONObject();
        jsonObject.AddField("type", groupThuyTinhInfo[groupThuyTinhSelect].name);
        jsonObject.AddField("crystal_level", type);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlUpgradeCrystalAll, jsonObject.ToString(), OnRequestUpgradeThuyTinhSuccess));
    }

    /// <summary>
    /// The reward is added whenever present. On success, the local deduction is the first reward
    /// item's added_quantity times crystal_require: 4 added at a require of 5 removes 20. On
    /// failure total stays 0, so nothing is deducted locally.
    /// </summary>
    private void OnRequestUpgradeThuyTinhSuccess(string result)
    {
        UpgradeThuyTinhData grThuyTinhData = groupThuyTinhInfo[groupThuyTinhSelect].data;
        int total = 0;
        var data = MzConverter.JsonToObject<UpgradeChpResultData>(result);
        if (data.reward != null)
            GameManager.playerUser.AddReward(data.reward);
        if (data.success)
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_YOURREWARD + " " + data.reward.listItemShow[0].added_quantity + " " + data.reward.listItemShow[0].GetItemName);
            if (data.reward != null)
            total = data.reward.items[0].added_quantity * grThuyTinhData.crystal_require;
        }
        else
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.VT_UpgradeFail);
        // typeThuyTinhUpgrade - 1 selects which crystal id's stock is reduced.
        GameManager.playerUser.UsingItem(GameManager.playerUser.GetItemByParentId(grThuyTinhData.list_crystal_id[typeThuyTinhUpgrade - 1]), total);
        ReloadGroupThuyTinh();
    }

    /// <summary>
    /// Stores the 1-based level for OnRequestUpgradeChpSuccess and posts it as charm_level.
    /// </summary>
    void UpgradeCuongHoaPhu(int type)
    {
        typeChpUpgrade = type;
        JSONObject jsonObject = new JSONObject();
        jsonObject.AddField("charm_level", type);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlUpgradeCharm, jsonObject.ToString(), OnRequestUpgradeChpSuccess));
    }

    /// <summary>
    /// Same count and silver cap as UpgradeAllThuyTinh, using charm_require and priceUpgradeCharm.
    /// </summary>
    void UpgradeAllCuongHoaPhu(int type)
    {
        int itemQuantity = 0;
        string itemName = string.Empty;
        var itemCheck = GameManager.playerUser.GetItemByParentId(_upgradeChp.ListCharmData[type - 1].itemRequire.parent_id);
        if (itemCheck != null)
        {
            itemQuantity = itemCheck.quantity;
            itemName = itemCheck.GetItemName;
        }
       
        long value = itemQuantity / _upgradeChp.charm_require;
        long total = value * priceUpgradeCharm[type - 1];
        if (GameManager.playerUser.player.silver < total)
        {
            value = GameManager.playerUser.player.silver / priceUpgradeCharm[type - 1];
            total = value * priceUpgradeCharm[type - 1];
        }
        PopupMenuController.staticScript.PopupUpgradeMaterial.ShowPopup(_upgradeChp.ListCharmData[type - 1].item,
            itemCheck, total, value, _upgradeChp.charm_require, () =>ConfirmUpgradeAllChp(type));
    }

    /// <summary>
    /// Posts the bulk charm upgrade. It shares its callback with the single upgrade.
    /// </summary>
    void ConfirmUpgradeAllChp(int type)
    {
        typeChpUpgrade = type;
        JSONObject jsonObject = new JSONObject();
        jsonObject.AddField("charm_level", type);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlUpgradeCharmAll, jsonObject.ToString(), OnRequestUpgradeChpSuccess));
    }

    /// <summary>
    /// Charm version of OnRequestUpgradeThuyTinhSuccess. The deduction is added_quantity times
    /// charm_require, taken from list_charm_id[typeChpUpgrade - 1], followed by a row redraw.
    /// </summary>
    void OnRequestUpgradeChpSuccess(string result)
    {
        int total = 0;
        var data = MzConverter.JsonToObject<UpgradeChpResultData>(result);
        if (data.reward != null)
            GameManager.playerUser.AddReward(data.reward);
        if (data.success)
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_YOURREWARD + " " + data.reward.listItemShow[0].added_quantity + " " + data.reward.listItemShow[0].GetItemName);
            if (data.reward != null)
            total = data.reward.items[0].added_quantity * _upgradeChp.charm_require;
        }
        else
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.VT_UpgradeFail);
        GameManager.playerUser.UsingItem(GameManager.playerUser.GetItemByParentId(_upgradeChp.list_charm_id[typeChpUpgrade - 1]), total);
        ReloadGroupChp();
    }

    /// <summary>
    /// Advance version of LoadInfoUpgradeItem. It posts the item id without checking whether the
    /// popup is active.
    /// </summary>
    void LoadInfoAdvanceEnhanceItem()
    {
        
        JSONObject jsonObject = new JSONObject();
        jsonObject.AddField("item_id", itemScript.id);
        string json = jsonObject.ToString();
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlAdvanceEnhanceItemView, json, LoadAdvanceEnhanceItemSuccess));
    }

    /// <summary>
    /// Stores the advance figures, writes the value labels from the preview item, then fills the
    /// three advance cost rows.
    /// </summary>
    void LoadAdvanceEnhanceItemSuccess(string result)
    {
        itemData = MzConverter.JsonToObject<ItemUpgradeData>(result);

        LblProperty.GetComponent<UILabel>().text = itemScript.GetUpgradeBasicOptionName;
        LblOldValue.GetComponent<UILabel>().text = itemScript.GetUpgradeBasicOptionValue;
        LblNewValue.GetComponent<UILabel>().text = "[00ff00]" + newItemScript.GetUpgradeBasicOptionValue + "[-]";
        RefreshCostEnhanceAdvance();
    }

    /// <summary>
    /// Result shape shared by the charm and crystal upgrade endpoints: a success flag plus an
    /// optional reward.
    /// </summary>
    private class UpgradeChpResultData
    {
        public bool success { get; set; }
        public RewardScript reward { get; set; }
    }

}
