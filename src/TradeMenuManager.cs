/*
 * Drives the trading screen, which has four tabs: equipment listings, material listings, the
 * player's own consignment slots, and a currency exchange. Switching tabs goes through the _Stt
 * setter. The setter shows the matching panels and starts that tab's load. Server responses land
 * in ListItemDisplay or ListItemKyGui, then pass through listItemResult and fillterItem.
 * ViewTempPage and RefreshPage draw them into the fixed ListItemShop slots, one page at a time.
 * Buying, cancelling a consignment and exchanging are all posted through RequestManager
 * coroutines, and their callbacks update the player's balance, inventory and the visible list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

public class TradeMenuManager : MzMenuController {

    /// <summary>
    /// Assigned in Awake, so it points at the most recently awakened instance.
    /// </summary>
    public static TradeMenuManager StaticScript;

    /// <summary>
    /// The numbers 1 to 4 are explicit; the tab logic compares against these members and never
    /// against raw integers.
    /// </summary>
    public enum TradeType
    {
        Item = 1, Material = 2, KyGui = 3, Exchange = 4
    }

    public GameObject BtnItemTop;
    public GameObject ItemMateMenu;
    public GameObject KyGuiMenu;
    public GameObject ExchangeMenu;


    public GameObject GroupBtnLeft;

    public GameObject LbNull;
    public GameObject ListBtnLeft;
    public GameObject LbPage;
    public UILabel lblNganPhieu;
    
    public GameObject FtItemType;
    public GameObject FtQuality;
    public GameObject FtClass;
    public GameObject FtLevel;
    public GameObject FtGender;
    public GameObject FtMetaPower;
    public GameObject FtPrice;

    public List<GameObject> ListItemShop;
    public List<GameObject> ListItemDisplayKyGoi;

    /// <summary>
    /// Full server listing for the shop, sorted by Common.CompareTradeItemScript; it is replaced
    /// wholesale by every successful list request.
    /// </summary>
    private List<TradeItemScript> ListItemDisplay = new List<TradeItemScript>();
    private List<TradeItemScript> ListItemAll = new List<TradeItemScript>();
    /// <summary>
    /// The player's own consignments from the server; RefreshListKyGui pads it with empty and VIP
    /// slots before display.
    /// </summary>
    private List<TradeItemScript> ListItemKyGui = new List<TradeItemScript>();
    /// <summary>
    /// The last filtered list passed to ViewTempPage; paging buttons redraw from this list, so a
    /// page change keeps the current filter and sort.
    /// </summary>
    private List<TradeItemScript> listItemTemplate;

    public GameObject BtnRefresh;
    public GameObject BtnPrevPage;
    public GameObject BtnNextPage;

    [Header("Exchange Ref")]
    public UIInput InputExchange;
    public UILabel LblKnbEx;
    public GameObject BtnAddEx;
    public GameObject BtnReduceEx;
    
    /// <summary>
    /// Backing field for _Stt; assigning it directly skips the panel switching and reloads that the
    /// setter performs.
    /// </summary>
    TradeType _tType = TradeType.Item;

    /// <summary>
    /// One entry per FilterTypeEnum member, in the same order as the enum. LoadListItemWithFilter
    /// passes each entry's position as the index that fillterItem dispatches on, so the order
    /// matters. Value is the chosen position in the matching ListFilterData lists, and 0 means no
    /// filtering.
    /// </summary>
    public List<FilterNow> ListFilterNow = new List<FilterNow>(){
        new FilterNow(){FilterType=FilterTypeEnum.Item, Value=0, Title=GameText.Trade_Type},
        new FilterNow(){FilterType=FilterTypeEnum.Quality, Value=0, Title=GameText.Trade_Quality},
        new FilterNow(){FilterType=FilterTypeEnum.Class, Value=0, Title=GameText.Trade_Class},
        new FilterNow(){FilterType=FilterTypeEnum.Level, Value=0, Title=GameText.Trade_Level},
        new FilterNow(){FilterType=FilterTypeEnum.Gender, Value=0, Title=GameText.Trade_Gender},
        new FilterNow(){FilterType=FilterTypeEnum.MetaPower, Value=0, Title=GameText.Trade_Power},
        new FilterNow(){FilterType=FilterTypeEnum.Price, Value=0, Title=GameText.Trade_Price}
    };
    /// <summary>
    /// listDetail holds the popup labels and listKeys holds the values compared against items; the
    /// two lists are parallel. SetFilterValue and fillterItem index this list by
    /// (int)FilterTypeEnum, so entries must stay in enum order.
    /// </summary>
    public List<FilterDetail> ListFilterData = new List<FilterDetail>(){
        new FilterDetail(){Type=FilterTypeEnum.Item, listDetail= new List<string>(){GameText.ITEM_TYPE_ALL,GameText.ITEM_TYPE_HELM,GameText.ITEM_TYPE_GLOVE,GameText.ITEM_TYPE_NECKLACE,GameText.ITEM_TYPE_JEWELRY,GameText.ITEM_TYPE_RING,GameText.ITEM_TYPE_ARMOR,GameText.ITEM_TYPE_BELT,GameText.ITEM_TYPE_MOUNT,GameText.ITEM_TYPE_WEAPON,GameText.ITEM_TYPE_BOOTS},
            listKeys=new List<object>(){"ALL","HELM","GLOVE","NECKLACE","JEWELRY","RING","ARMOR","BELT","MOUNT","WEAPON","BOOTS"} },
        new FilterDetail(){Type=FilterTypeEnum.Quality, listDetail = new List<string>(){GameText.LBL_ALL,GameText.ITEM_WHITE,GameText.ITEM_GREEN,GameText.ITEM_BLUE,GameText.ITEM_PURPLE,GameText.ITEM_YELLOW,GameText.ITEM_RED,GameText.ITEM_PLATINUM},
            listKeys=new List<object>(){"ALL","WHITE" ,"GREEN" ,"BLUE" ,"PURPLE" ,"YELLOW" ,"RED","PLATINUM"} },
        new FilterDetail(){Type=FilterTypeEnum.Class, listDetail = new List<string>(){GameText.LBL_ALL,GameText.CLASS_THIEULAM,GameText.CLASS_NGAMY,GameText.CLASS_DUONGMON,GameText.CLASS_CAIBANG,GameText.CLASS_VODANG,GameText.CLASS_NGUDOC,GameText.CLASS_THIENNHAN,GameText.CLASS_THUYYEN },
            listKeys = new List<object>(){CharacterClass.None,CharacterClass.ThieuLam,CharacterClass.NgaMy,CharacterClass.DuongMon,CharacterClass.CaiBang,CharacterClass.VoDang,CharacterClass.NguDoc,CharacterClass.ThienNhan,CharacterClass.ThuyYen } },
        new FilterDetail(){Type=FilterTypeEnum.Level, listDetail = new List<string>(){GameText.LBL_ALL,"0-20","21-40","41-60","61-80","81-100","101-120","121-140" },
            listKeys=new List<object>(){0,1,2,3,4,5,6,7} },
        new FilterDetail(){Type=FilterTypeEnum.Gender, listDetail = new List<string>(){GameText.LBL_ALL, GameText.LBL_MALE,GameText.LBL_FEMALE },
            listKeys=new List<object>(){Gender.None,Gender.Male,Gender.Female} },
        new FilterDetail(){Type=FilterTypeEnum.MetaPower,listDetail = new List<string>(){GameText.LBL_NONE,GameText.Lbl_Ascending,GameText.Lbl_Descending },
            listKeys=new List<object>(){"NONE","UP","DOWN" } },
        new FilterDetail(){Type=FilterTypeEnum.Price, listDetail = new List<string>(){GameText.LBL_NONE,GameText.Lbl_Ascending,GameText.Lbl_Descending },
            listKeys=new List<object>(){"NONE","UP","DOWN" }}
    };

    /// <summary>
    /// The integer value of each member is used as an index into both filter lists and as the index
    /// argument of fillterItem.
    /// </summary>
    public enum FilterTypeEnum
    {
        Item, Quality, Class, Level, Gender, MetaPower, Price
    }

    /// <summary>
    /// Setting this property, even to its current value, re-runs every side effect. EnableMenu
    /// relies on that when the player returns to the menu.
    /// </summary>
    TradeType _Stt
    {
        get
        {
            return _tType;
        }
        set
        {
            _tType = value;

            // The left button group, empty label and listing panel are shared by the Item and
            // Material tabs.
            GroupBtnLeft.SetActive(value == TradeType.Material || value == TradeType.Item);
            LbNull.SetActive(value == TradeType.Material || value == TradeType.Item);
            ItemMateMenu.SetActive(value == TradeType.Material || value == TradeType.Item);
            KyGuiMenu.SetActive(value == TradeType.KyGui);
            ExchangeMenu.SetActive(value == TradeType.Exchange);

            // Only the Item tab shows these six filters. FtPrice is not touched here, so the price
            // filter is the one left for materials.
            FtItemType.SetActive(value == TradeType.Item);
            FtQuality.SetActive(value == TradeType.Item);
            FtClass.SetActive(value == TradeType.Item);
            FtLevel.SetActive(value == TradeType.Item);
            FtGender.SetActive(value == TradeType.Item);
            FtMetaPower.SetActive(value == TradeType.Item);

            // Each branch loads the content of its own tab. The Item and Material tabs also get
            // their filters reset to "all".
            if (value == TradeType.Material || value == TradeType.Item)
            {
                RefreshListFilter();
            }
            else if (value == TradeType.KyGui)
            {
                // The request is asynchronous, so RefreshListKyGui first draws the previously held
                // list. onLoadListSuccuess redraws once the response arrives.
                LoadItemKyGui();
                RefreshListKyGui();
            }
            else if (value == TradeType.Exchange)
            {
                RefreshExchangeView();
            }

            // Runs on every tab change so the grid lays out again after children were activated or
            // deactivated.
            ListBtnLeft.GetComponent<UIGrid>().Reposition();
        }

    }

    /// <summary>
    /// The listing the player confirmed for purchase. ConfirmBuyItem, TryBuyItemWithPassword and
    /// BuyItemTradeSuccess all read it, so it must be set before the confirm dialog opens.
    /// </summary>
    TradeItemScript focusBuy { get; set; }

    /// <summary>
    /// ListItemDisplayKyGoi is serialized, so this assignment replaces whatever list the inspector
    /// provided with an empty one.
    /// </summary>
    void Awake()
    {
        StaticScript = this;
        ListItemKyGui = new List<TradeItemScript>();
        ListItemDisplayKyGoi = new List<GameObject>();
    }

    /// <summary>
    /// Running clock in milliseconds that Update advances. Countdown labels subtract it from each
    /// listing's enddate.
    /// </summary>
    public double timeCount { get; set; }

    /// <summary>
    /// Refreshes the countdown label of every visible row each frame, both on the shop page and in
    /// the consignment scroll.
    /// </summary>
    void Update()
    {
        if (ItemMateMenu.active && ListItemShop.Count != 0)
        {
            timeCount += Time.deltaTime * 1000;
            foreach (var item in ListItemShop)
            {
                if (item.active)
                {
                    SetTimeToGroup(item.GetComponent<TradeItemObject>().shopItem.enddate, item.GetComponent<TradeItemObject>().lblTime);
                }
            }
        }

        // When both panels are active, each branch adds the frame's elapsed time, so timeCount
        // advances twice in that frame.
        if (KyGuiMenu.active && ListItemKyGui.Count != 0)
        {
            timeCount += Time.deltaTime * 1000;
            foreach (var item in KyGuiMenu.GetComponent<InfiniteScroll>().listItemInScroll)
            {
                if (item.active)
                {
                    SetTimeToGroup(item.GetComponent<TradeItemObject>().shopItem.enddate, item.GetComponent<TradeItemObject>().lblTime);
                }
            }
        }
    }

    /// <summary>
    /// "#,0" groups thousands under the current culture; for example, 1234567 becomes "1,234,567"
    /// with an English culture.
    /// </summary>
    private void RefreshCurrentNganPhieu()
    {
		lblNganPhieu.text = GameManager.playerUser.player.nganphieu.ToString("#,0");
    }

    /// <summary>
    /// Clears the page, resets every filter to "all" and shows the unfiltered list for the current
    /// tab. The buttons are re-enabled here, which also lifts the gender lock set by a class
    /// choice.
    /// </summary>
    private void RefreshListFilter()
    {
        BtnRefresh.SetActive(false);
        BtnPrevPage.SetActive(false);
        BtnNextPage.SetActive(false);
        //Clear Old Page and Disable Page Button
        for (int i = 0; i < ListItemShop.Count; i++)
        {
            ListItemShop[i].SetActive(false);
        }

        //Reset Filter Data
        for (int i = 0; i < ListFilterNow.Count; i++)
        {
            // Both the value and the button label return to their initial state; Title holds the
            // filter's heading text rather than an option label.
            ListFilterNow[i].Value = 0;
            var obj = GetFilterObj(ListFilterNow[i].FilterType);
            if (obj != null)
            {
                obj.transform.GetChild(0).GetComponent<UILabel>().text = ListFilterNow[i].Title;
                obj.GetComponent<UIButton>().enabled = true;
            }
        }

        // The Item tab asks listItemResult for equipment and the Material tab asks for
        // non-equipment. ViewTempPage then brings back the paging buttons that were hidden above.
        List<TradeItemScript> listResult = new List<TradeItemScript>();
        if (_tType == TradeType.Item)
        {
            listResult = listItemResult(true);
        }
        if (_tType == TradeType.Material)
        {
            listResult = listItemResult(false);
        }

        ViewTempPage(listResult);
    }

    /// <summary>
    /// Builds the consignment slot list: one Mine entry per own item, then New placeholders up to
    /// maxKyGui, then one Vip entry. For example, with maxKyGui 5 and two own items, the list is
    /// two Mine, three New, and a Vip entry if the player has not reached the last VIP level.
    /// </summary>
    private void RefreshListKyGui()
    {
        List<TradeItemScript> itemList = new List<TradeItemScript>();
        for (int i = 0; i < ListItemKyGui.Count; i++)
        {
            itemList.Add(ListItemKyGui[i]);
            itemList[i]._type = TradeItemScript.Type.Mine;
        }
        // No placeholders are added when the player already has maxKyGui or more items listed.
        if (itemList.Count < maxKyGui)
        {
            for (int i = itemList.Count; i < maxKyGui; i++)
            {
                itemList.Add(new TradeItemScript()
                {
                    _type = TradeItemScript.Type.New
                });
            }
        }

        // The Vip slot appears only while the player's vip level is below the number of VIP levels
        // in the game data.
        if (GameManager.playerUser.player.vip < GameManager.gameData.vips.Count)
        {
            itemList.Add(new TradeItemScript()
            {
                _type = TradeItemScript.Type.Vip
            });
        }
        KyGuiMenu.GetComponent<InfiniteScroll>().LoadInfiniteScroll(itemList);
    }

    /// <summary>
    /// Each time the menu opens, it re-requests the shop listing and recomputes the slot count from
    /// the player's VIP level before showing a tab.
    /// </summary>
    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);

        RequestGetListItemTrade();
        // Indexes nextvip by the player's vip level, so the table needs an entry for every level
        // the player can hold.
        maxKyGui = GameManager.gameData.game_config.nextvip[GameManager.playerUser.player.vip];
        RefreshCurrentNganPhieu();
        // isComback is set when the player left to pick an item or to top up. Reassigning _Stt to
        // itself re-runs its setter, which reopens the same tab and reloads it; otherwise the menu
        // resets to the Item tab.
        if (isComback)
        {
            _Stt = _Stt;
        }
        else
        {
            _Stt = TradeType.Item;
            BtnItemTop.GetComponent<UIToggle>().value = true;
        }
        isComback = false;
    }

    /// <summary>
    /// The response replaces ListItemKyGui in onLoadListSuccuess. No failure callback is passed.
    /// </summary>
    void LoadItemKyGui()
    {
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlGetListItemUserPick, onLoadListSuccuess));
    }

    void onLoadListFail(RequestResult result)
    {

    }

    /// <summary>
    /// Replaces the consignment list with the server's items, sorted. It redraws only if the player
    /// is still on that tab; the next tab switch draws the stored list.
    /// </summary>
    void onLoadListSuccuess(string result)
    {
        var response = MzConverter.JsonToObject<TradeGetListPickItme>(result);
        ListItemKyGui = response.items;
        ListItemKyGui.Sort(Common.CompareTradeItemScript);
        if (_Stt == TradeType.KyGui)
        {
            RefreshListKyGui();
        }
    }

    /// <summary>
    /// Fetches the full shop listing; GetShopInfoSucceed stores it and redraws using the filters
    /// currently selected.
    /// </summary>
    void RequestGetListItemTrade()
    {
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlLoadListItemTrade, GetShopInfoSucceed));
    }
    /// <summary>
    /// Sorts before storing, so the default order of both tabs follows
    /// Common.CompareTradeItemScript.
    /// </summary>
    void GetShopInfoSucceed(string result)
    {
        var shopInfo = MzConverter.JsonToObject<TradeGetListResponse>(result);
        shopInfo.items.Sort(Common.CompareTradeItemScript);
        ListItemDisplay = shopInfo.items;
        LoadListItemWithFilter();
    }

    /// <summary>
    /// Applies the selected filters to a fresh copy of the listing and shows the result. Other tabs
    /// fall through both branches and nothing is redrawn.
    /// </summary>
    private void LoadListItemWithFilter()
    {
        if (_Stt == TradeType.Item)
        {
            List<TradeItemScript> resultItem = listItemResult();
            for (int i = 0; i < ListFilterNow.Count; i++)
            {
                // Filters run in ListFilterNow order, so narrowing by type, quality, class, level
                // and gender happens before the power or price sort. Entries with Value 0 are
                // skipped.
                if (ListFilterNow[i].Value != 0)
                {
                    resultItem = fillterItem(resultItem, i, ListFilterNow[i]);
                }
            }
            ViewTempPage(resultItem);
        }
        // Materials only use the price entry at position 6. That entry is applied even at Value 0,
        // which sorts the list by descending price.
        if (_Stt == TradeType.Material)
        {
            List<TradeItemScript> resultItem = listItemResult(false);
            resultItem = fillterItem(resultItem, 6, ListFilterNow[6]);
            ViewTempPage(resultItem);
        }
    }


    public override void DisableMenu()
    {
        base.DisableMenu();
    }

    /******************************* BUTTON ***********************************/
    public void OnBtnItemTopClick()
    {
        _Stt = TradeType.Item;
    }

    public void OnBtnMaterialTopClick()
    {
        _Stt = TradeType.Material;
    }

    public void OnBtnKyGuiTopClick()
    {
        _Stt = TradeType.KyGui;
    }

    public void OnBtnExchangeTopClick()
    {
        _Stt = TradeType.Exchange;
    }
    /*********************************** EVENT *******************************/
    public void OnBtnFilterClick(GameObject button)
    {
        if (button == null)
            return;
        // Dispatch is by the GameObject name, so renaming a filter button in the scene silently
        // stops it from opening its popup.
        switch (button.name)
        {
            case "BtnItemType":
                ShowView(FilterTypeEnum.Item);
                break;
            case "BtnQuanlity":
                ShowView(FilterTypeEnum.Quality);
                break;
            case "BtnClass":
                ShowView(FilterTypeEnum.Class);
                break;
            case "BtnLevel":
                ShowView(FilterTypeEnum.Level);
                break;
            case "BtnGender":
                ShowView(FilterTypeEnum.Gender);
                break;
            case "BtnMetaPower":
                ShowView(FilterTypeEnum.MetaPower);
                break;
            case "BtnPrice":
                ShowView(FilterTypeEnum.Price);
                break;
        }
    }

    /// <summary>
    /// The filter whose popup is open; OnFilterSelected reads it when the player picks an option.
    /// </summary>
    FilterDetail filterSelect;

    /// <summary>
    /// Looks up the option list and current state for the filter type and opens the selection
    /// popup. If the type has no entry, empty FilterDetail and FilterNow objects are used instead.
    /// </summary>
    void ShowView(FilterTypeEnum type)
    {

        FilterDetail filter = new FilterDetail();
        for (int i = 0; i < ListFilterData.Count; i++)
        {
            if (ListFilterData[i].Type == type)
            {
                filter = ListFilterData[i];
                break;
            }
        }

        FilterNow fnow = new FilterNow();
        for (int i = 0; i < ListFilterNow.Count; i++)
        {
            if (ListFilterNow[i].FilterType == type)
            {
                fnow = ListFilterNow[i];
                break;
            }
        }

        // filterSelect is assigned after ShowPopup returns. The selection callback fires only on a
        // later tap, so it sees the new value.
        PopupMenuController.staticScript.PopupFilterItemTrade.ShowPopup(fnow.Title, filter.listDetail, OnFilterSelected);
        filterSelect = filter;
    }

    /// <summary>
    /// Records the choice and updates the button label. It does not refresh the list; the player
    /// has to press the find button.
    /// </summary>
    void OnFilterSelected(int index)
    {
        SetFilterValue(filterSelect.Type, index);
        // The power sort and the price sort exclude each other: choosing a non-zero option for one
        // resets the other to 0.
        if (filterSelect.Type == FilterTypeEnum.MetaPower && index != 0)
        {
            SetFilterValue(FilterTypeEnum.Price, 0);
        }
        else if (filterSelect.Type == FilterTypeEnum.Price && index != 0)
        {
            SetFilterValue(FilterTypeEnum.MetaPower, 0);
        }
        else if (filterSelect.Type == FilterTypeEnum.Class)
        {
            // ThieuLam forces Gender index 1 (Male), and NgaMy forces index 2 (Female). In both
            // cases the gender button is locked. Any other class, "all" included, unlocks it but
            // keeps the last gender chosen.
            if ((CharacterClass)filterSelect.listKeys[index] == CharacterClass.ThieuLam)
            {
                SetFilterValue(FilterTypeEnum.Gender, 1);
                GameObject genderObj = GetFilterObj(FilterTypeEnum.Gender);
                if (genderObj != null)
                    genderObj.GetComponent<UIButton>().enabled = false;
            }
            else if ((CharacterClass)filterSelect.listKeys[index] == CharacterClass.NgaMy)
            {
                SetFilterValue(FilterTypeEnum.Gender, 2);
                GameObject genderObj = GetFilterObj(FilterTypeEnum.Gender);
                if (genderObj != null)
                    genderObj.GetComponent<UIButton>().enabled = false;

            }
            else
            {
                GameObject genderObj = GetFilterObj(FilterTypeEnum.Gender);
                if (genderObj != null)
                    genderObj.GetComponent<UIButton>().enabled = true;

            }
        }
    }

    /// <summary>
    /// Stores the chosen position and sets the button label to the matching listDetail text. The
    /// label is looked up by the enum value, so index must be within that filter's option list.
    /// </summary>
    void SetFilterValue(FilterTypeEnum type, int index)
    {
        for (int i = 0; i < ListFilterNow.Count; i++)
        {
            if (ListFilterNow[i].FilterType == type)
            {
                ListFilterNow[i].Value = index;
                GameObject filteObj = GetFilterObj(type);
                if (filteObj != null)
                    filteObj.transform.GetChild(0).GetComponent<UILabel>().text = ListFilterData[(int)type].listDetail[index];
                break;
            }
        }
    }

    /// <summary>
    /// Maps each filter type to its button object; an unknown value yields null, which callers
    /// check before use.
    /// </summary>
    GameObject GetFilterObj(FilterTypeEnum type)
    {
        switch (type)
        {
            case FilterTypeEnum.Item:
                return FtItemType;
            case FilterTypeEnum.Quality:
                return FtQuality;
            case FilterTypeEnum.Class:
                return FtClass;
            case FilterTypeEnum.Level:
                return FtLevel;
            case FilterTypeEnum.Gender:
                return FtGender;
            case FilterTypeEnum.MetaPower:
                return FtMetaPower;
            case FilterTypeEnum.Price:
                return FtPrice;
        }
        return null;
    }

    /// <summary>
    /// Re-applies all the selected filters to the current ListItemDisplay without contacting the
    /// server.
    /// </summary>
    public void OnBtnFindClick()
    {
        LoadListItemWithFilter();
    }

    /**** EVENT PAGE ****/
    public void OnBtnPrevPageClick()
    {
        // Going out of range is allowed here because RefreshPage clamps currentPage to the valid
        // pages.
        currentPage--;
        RefreshPage();
    }

    public void OnBtnNextPageClick()
    {
        currentPage++;
        RefreshPage();
    }

    /// <summary>
    /// maxKyGui is the number of consignment slots, set in EnableMenu. currentPage is zero-based.
    /// isComback tells EnableMenu to restore the previous tab.
    /// </summary>
    private int _maxKyGui;
    public int maxKyGui;
    int currentPage = 0;
    bool isComback = false;

    /// <summary>
    /// Sets the page and replaces ListItemDisplay, then redraws from listItemTemplate through
    /// RefreshPage.
    /// </summary>
    void ShowListItem(List<TradeItemScript> listItem, int page)
    {
        currentPage = page;

        ListItemDisplay = listItem;
        RefreshPage();
    }

    /// <summary>
    /// Stores the list as the paging source and draws the current page, keeping currentPage across
    /// calls and clamping it into range. A null list leaves the view unchanged.
    /// </summary>
    void ViewTempPage(List<TradeItemScript> listItem)
    {
        if (listItem != null)
        {
            listItemTemplate = listItem;
            // Rounds up, so 23 items with 10 slots give 2 + 1 = 3 pages. ListItemShop must not be
            // empty, since its count is the divisor.
            int totalPage = (listItem.Count / ListItemShop.Count) + (listItem.Count % ListItemShop.Count == 0 ? 0 : 1);
            // With an empty list, totalPage is 0, so currentPage drops to -1 and the next check
            // brings it back to 0; both paging buttons stay hidden.
            if (currentPage >= totalPage)
            {
                currentPage = totalPage - 1;
            }
            if (currentPage < 0)
            {
                currentPage = 0;
            }
            BtnPrevPage.SetActive(currentPage > 0);
            BtnNextPage.SetActive(currentPage < totalPage - 1);
            LbPage.GetComponent<UILabel>().text = string.Format("{0} {1}/{2}",GameText.Lbl_Page, currentPage + 1, totalPage);
            // First list index of the page; page 2 (zero-based) with 10 slots starts at item 20.
            int index = currentPage * ListItemShop.Count;
            int itemView = 0;
            for (int i = index; i < index + ListItemShop.Count; i++)
            {
                if (i < listItem.Count)
                {
                    ListItemShop[itemView].SetActive(true);
                    ListItemShop[itemView].GetComponent<TradeItemObject>().LoadItemInScroll(listItem[i]);
                    itemView++;
                }
            }
            // Slots past the end of the list, as on a short last page, are hidden so that stale
            // rows do not stay visible.
            if (itemView < ListItemShop.Count)
            {
                for (int i = itemView; i < ListItemShop.Count; i++)
                {
                    ListItemShop[i].SetActive(false);
                }
            }
            LbNull.SetActive(false);
        }

    }
    /// <summary>
    /// Redraws listItemTemplate at currentPage using the same clamping and slot filling as
    /// ViewTempPage; used after a page button moves currentPage.
    /// </summary>
    void RefreshPage()
    {
        if (listItemTemplate != null)
        {
            int totalPage = (listItemTemplate.Count / ListItemShop.Count) + (listItemTemplate.Count % ListItemShop.Count == 0 ? 0 : 1);
            if (currentPage >= totalPage)
            {
                currentPage = totalPage - 1;
            }
            if (currentPage < 0)
            {
                currentPage = 0;
            }
            BtnPrevPage.SetActive(currentPage > 0);
            BtnNextPage.SetActive(currentPage < totalPage - 1);
            LbPage.GetComponent<UILabel>().text = string.Format("{0} {1}/{2}", GameText.Lbl_Page, currentPage + 1, totalPage);
            int index = currentPage * ListItemShop.Count;
            int itemView = 0;
            for (int i = index; i < index + ListItemShop.Count; i++)
            {
                if (i < listItemTemplate.Count)
                {
                    ListItemShop[itemView].SetActive(true);
                    ListItemShop[itemView].GetComponent<TradeItemObject>().LoadItemInScroll(listItemTemplate[i]);
                    itemView++;
                }
            }
            if (itemView < ListItemShop.Count)
            {
                for (int i = itemView; i < ListItemShop.Count; i++)
                {
                    ListItemShop[i].SetActive(false);
                }
            }
            LbNull.SetActive(false);
        }
    }

    /// <summary>
    /// Acts according to the slot type: Normal buys a listing, Mine cancels the player's own
    /// consignment, New opens item picking and Vip opens the top-up screen.
    /// </summary>
    public void OnBtnBuyItem(GameObject obj)
    {
        TradeItemScript item = obj.GetComponent<TradeItemObject>().shopItem;
        if (item._type == TradeItemScript.Type.Normal)
        {
            // The balance check compares against price, while the confirm text shows
            // priceAfterDiscount.
            if (item.price > GameManager.playerUser.player.nganphieu)
            {
                SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.Trade_NotEnoughNp));
                return;
            }
            focusBuy = item;

            // The purchase itself starts only when the player confirms, through ConfirmBuyItem.
            string msg = string.Format(GameText.Trade_ConfirmBuy, item.GetItemName, item.priceAfterDiscount);
            SystemManager.staticScript.ConfirmMessage.ShowMessage(msg, ConfirmBuyItem);

        }
        // Cancelling posts the consignment id. The callback handles returned items, the slot list
        // and the balance together.
        if (item._type == TradeItemScript.Type.Mine)
        {
            TradeBuyItem request = new TradeBuyItem()
            {
                item_id = item.id,
                quantity = item.price
            };

            // On success, the shop listing is requested again, and every returned item is put back
            // into the player's inventory.
            StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlCancelExchange, JsonMapper.ToJson(request), (result) =>
            {
                RequestGetListItemTrade();
                var response = MzConverter.JsonToObject<CancleTradeItemSuccess>(result);

                for (int i = 0; i < response.items.Count; i++)
                {
                    GameManager.playerUser.AddItem(response.items[i]);
                }
                // Removes only the first entry with a matching id, then redraws the slots so the
                // freed slot shows as New.
                for (int i = 0; i < ListItemKyGui.Count; i++)
                {
                    if (ListItemKyGui[i].id.Equals(item.id))
                    {
                        ListItemKyGui.RemoveAt(i);
                        break;
                    }
                }
                RefreshListKyGui();
                // The false flag is passed for a cancel, while a purchase passes true in
                // BuyItemTradeSuccess.
                GameManager.playerUser.SetNganPhieuChange(response.nganphieu_change, false);
                RefreshCurrentNganPhieu();
                SystemManager.staticScript.DialogMessage.ShowNganPhieuChangeMessage(response.nganphieu_change);
            }, null));
        }
        // The New and Vip cases leave the menu; isComback, set by ChooseItem, makes EnableMenu
        // reopen the same tab on return.
        if (item._type == TradeItemScript.Type.New)
        {
            ChooseItem();
        }
        if (item._type == TradeItemScript.Type.Vip)
        {
            HudController.staticScript.OnClickNapKnb();
        }

    }

    public void showCashShop()
    {
        PopupMenuController.staticScript.PopupVip.ShowPopup(0,true);
    }

    void CancelTradeFailure(RequestResult result)
    {
    }
    void BuyItemTradeFailure(RequestResult result)
    {
    }
    /// <summary>
    /// Applies the balance change, drops the bought listing from the local list and adds the item
    /// to the inventory, then re-fetches the listing so the view matches the server.
    /// </summary>
    void BuyItemTradeSuccess(string result)
    {
        TradeBuyItemSuccess response = MzConverter.JsonToObject<TradeBuyItemSuccess>(result);
        GameManager.playerUser.SetNganPhieuChange(response.nganphieu_change, true);
        ListItemDisplay.Remove(focusBuy);
        GameManager.playerUser.AddItem(response.item);
        RefreshCurrentNganPhieu();
        RequestGetListItemTrade();
    }

    /// <summary>
    /// Shows details for the tapped slot. Equipment listings open a comparison against what the
    /// player's main character has equipped.
    /// </summary>
    public void OnBtnViewItemInfo(GameObject obj)
    {
        TradeItemScript item = obj.GetComponent<TradeItemObject>().shopItem;
        if (item._type == TradeItemScript.Type.Normal )
        {
            if (!item.IsEquipment)
            {
                PopupMenuController.staticScript.PopupItemInfo.ShowPopup(item, PopupItemInfoController.ItemInfoType.DetailInfo);
            }
            else
            {
                // The equipped list is indexed by itemType minus one, so each equipment type value
                // must map to its slot position.
                ItemScript equipOfPlayer = GameManager.playerUser.mainChar.listEquipItemScript[(int)item.itemType - 1];
                PopupMenuController.staticScript.PopupCompare.ShowPopup(equipOfPlayer, item);
            }
        }
        if (item._type == TradeItemScript.Type.Mine)
        {
            // For the player's own consignment, the inventory copy with the same id is preferred;
            // the trade entry is used when no copy is found.
            var myItem = GameManager.playerUser.GetItemById(item.id);
            if (myItem != null)
            {
                PopupMenuController.staticScript.PopupItemInfo.ShowPopup(myItem, PopupItemInfoController.ItemInfoType.DetailInfo);
            }
            else
            {
                PopupMenuController.staticScript.PopupItemInfo.ShowPopup(item, PopupItemInfoController.ItemInfoType.DetailInfo);
            }
        }
        if (item._type == TradeItemScript.Type.New)
        {
            ChooseItem();
        }
        if (item._type == TradeItemScript.Type.Vip)
        {
            // Unlike the buy path, viewing a Vip slot marks the menu to restore its tab before
            // opening the top-up screen.
            isComback = true;
            HudController.staticScript.OnClickNapKnb();
        }
    }

    /// <summary>
    /// Opens the item picker and flags the return so that EnableMenu restores the consignment tab.
    /// </summary>
    void ChooseItem()
    {
        HomeMenuController.staticScript.EnablePickItemTrade();
        isComback = true;
    }
    /// <summary>
    /// Reloads the consignment list only when that tab is not showing.
    /// </summary>
    public void BuyItem(ItemScript item, int quantity, int price)
    {
        if (_Stt != TradeType.KyGui)
        {
            LoadItemKyGui();
            RefreshListKyGui();
        }
    }

    /// <summary>
    /// Resets the amount to 0 and redraws the balance and buttons; it runs on entering the tab and
    /// after each exchange.
    /// </summary>
    void RefreshExchangeView()
    {
        currentNpEx = 0;
        RefreshCurrentNganPhieu();
        RefreshExBtnState();
    }

    /// <summary>
    /// Amount of nganphieu chosen for exchange, kept within 0 and the player's balance by the
    /// buttons and by OnChangeValueExchange.
    /// </summary>
    int currentNpEx = 0;

    /// <summary>
    /// Writes the amount to both the input and the result label, which shows the same number. The
    /// add button shows only while the amount is below the balance, and reduce only while it is
    /// above 0.
    /// </summary>
    void RefreshExBtnState()
    {
        InputExchange.value = currentNpEx.ToString();
        LblKnbEx.text = currentNpEx.ToString();
        BtnAddEx.SetActive(GameManager.playerUser.player.nganphieu > currentNpEx);
        BtnReduceEx.SetActive(currentNpEx > 0);
    }

    public void OnClickAddExchangeValue()
    {
        currentNpEx++;
        RefreshExBtnState();
    }

    public void OnClickReduceExchangeValue()
    {
        currentNpEx--;
        RefreshExBtnState();
    }

    public void OnChangeValueExchange()
    {
        // Parsing runs only when the text differs from the stored amount, so writing the value
        // back in RefreshExBtnState does not repeat the work.
        if (currentNpEx != MzConverter.SafeConvertStringToInt(InputExchange.value))
        {
            currentNpEx = MzConverter.SafeConvertStringToInt(InputExchange.value);
            // Out-of-range input is clamped; with a balance of 50, typing 80 stores 50 and typing
            // -3 stores 0.
            if (currentNpEx > GameManager.playerUser.player.nganphieu)
                currentNpEx = GameManager.playerUser.player.nganphieu;
            if (currentNpEx < 0)
                currentNpEx = 0;
            RefreshExBtnState();
        }
    }

    public void OnClickBtnExchangeNganPhieu()
    {
        string msg = String.Format(GameText.Trade_NpToKnb, currentNpEx, currentNpEx);
        // The lambda reads currentNpEx when the player confirms, not when the dialog opens.
        SystemManager.staticScript.ConfirmMessage.ShowMessage(msg, () => { RequestExchangeNganPhieu(currentNpEx); });
    }

    /// <summary>
    /// Sends the amount as a single "nganphieu" field; no failure callback is passed.
    /// </summary>
    void RequestExchangeNganPhieu(int amount)
    {
        JSONObject dataRequest = new JSONObject();
        dataRequest.AddField("nganphieu", amount);

        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlExchangeNganPhieu,
            dataRequest.ToString(), RequestExchangeNganPhieuSuccess, null));
    }

    /// <summary>
    /// The server answers with a reward, which is added to the player and shown before the tab
    /// resets to 0.
    /// </summary>
    void RequestExchangeNganPhieuSuccess(string result)
    {
        var reward= MzConverter.JsonToObject<RewardScript>(result);
        GameManager.playerUser.AddReward(reward);
        PopupMenuController.staticScript.PopupReward.ShowPopup(reward);
        RefreshExchangeView();
    }

    /// <summary>
    /// Writes the remaining time of a listing to its label. The remaining time is enddate minus
    /// timeCount, both in milliseconds, and the label becomes empty once it reaches zero.
    /// </summary>
    void SetTimeToGroup(double countdown, UILabel lblTime, string format = "")
    {
        if (string.IsNullOrEmpty(format))
        {
            format = GameText.Trade_BeginIn;
        }
        // A negative remainder is treated as zero, so an expired listing falls through to the
        // empty text.
        var timemilisec = countdown - timeCount;
        TimeSpan ts = TimeSpan.FromMilliseconds(timemilisec < 0 ? 0 : timemilisec);
        string strCountdown = string.Empty, strState = GameText.Trade_OnGoing;
        // For example, 5,400,000 ms remaining gives 1h 30m, which is formatted by
        // MzConverter.TimeSpanToStringRemain2.
        if (ts.TotalSeconds > 0)
        {
            strCountdown = MzConverter.TimeSpanToStringRemain2(ts);
            strState = string.Format(format, (ts.Hours < 1 ? string.Empty : ts.Hours.ToString("00") + "h ") + ts.Minutes.ToString("00") + "\"");
        }
        lblTime.text = strCountdown;
    }


    #region Filter

    /// <summary>
    /// Positions 0 to 4 keep the items matching the selected key in a new list. Positions 5 and 6
    /// sort the input list in place and return that same list. Any other position returns an empty
    /// list.
    /// </summary>
    List<TradeItemScript> fillterItem(List<TradeItemScript> list, int index, FilterNow filterMode)
    {
        List<TradeItemScript> result = new List<TradeItemScript>();
        if (index == 0 || index == 1 || index == 1 || index == 2 || index == 3 || index == 4)
        {
            foreach (TradeItemScript item in list)
            {
                switch (filterMode.FilterType)
                {
                    case FilterTypeEnum.Item:

                        // Matches by string, so the enum name of itemType must equal the key text,
                        // as "HELM" does.
                        if (item.itemType.ToString() == ListFilterData[(int)FilterTypeEnum.Item].listKeys[filterMode.Value].ToString())
                            result.Add(item);

                        break;
                    case FilterTypeEnum.Quality:

                        if (item.quality.ToString() == ListFilterData[(int)FilterTypeEnum.Quality].listKeys[filterMode.Value].ToString())
                            result.Add(item);

                        break;
                    case FilterTypeEnum.Class:

                        // Items with no class requirement pass every class filter.
                        if (item.itemData.characterClass == CharacterClass.None)
                        {
                            result.Add(item);
                        }
                        else
                        {
                            if (item.itemData.characterClass == (CharacterClass)ListFilterData[(int)FilterTypeEnum.Class].listKeys[filterMode.Value])
                                result.Add(item);
                        }
                        break;
                    case FilterTypeEnum.Level:

                        if (levelIndexItem(item.level).ToString() == ListFilterData[(int)FilterTypeEnum.Level].listKeys[filterMode.Value].ToString())
                            result.Add(item);

                        break;
                    case FilterTypeEnum.Gender:

                        // Choosing "all" keeps everything. Choosing a gender keeps items of that
                        // gender and items with no gender requirement.
                        switch ((Gender)ListFilterData[(int)FilterTypeEnum.Gender].listKeys[filterMode.Value])
                        {
                            case Gender.None:
                                result.Add(item);
                                break;
                            case Gender.Male:
                                if (item.itemData.gender == Gender.Male || item.itemData.gender == Gender.None)
                                    result.Add(item);
                                break;
                            case Gender.Female:
                                if (item.itemData.gender == Gender.Female || item.itemData.gender == Gender.None)
                                    result.Add(item);
                                break;
                        }
                        break;
                }
            }
        }

        if (index == 5)
        {
            // Value 1 sorts ascending, and both 0 and 2 sort descending. shortLucchienItem treats
            // up == true as ascending.
            result = shortLucchienItem(list, filterMode.Value == 1 ? true : false);
        }

        // Value 1 sorts by ascending price, and 0 and 2 sort by descending price.
        if (index == 6)
        {
            result = sortPrice(list, filterMode.Value == 1 ? true : false);
        }
        return result;
    }

    /// <summary>
    /// Returns a new list, so the later filtering and sorting never reorder ListItemDisplay. true
    /// keeps equipment types, and false keeps materials, miscellaneous and usable items.
    /// </summary>
    List<TradeItemScript> listItemResult(bool _item = true)
    {
        List<TradeItemScript> result = new List<TradeItemScript>();
        foreach (TradeItemScript item in ListItemDisplay)
        {
            if (_item)
            {
                if (item.itemType == ItemScript.ItemType.GLOVE || item.itemType == ItemScript.ItemType.HELM || item.itemType == ItemScript.ItemType.NECKLACE
                 || item.itemType == ItemScript.ItemType.JEWELRY || item.itemType == ItemScript.ItemType.RING || item.itemType == ItemScript.ItemType.ARMOR
                ||
                  item.itemType == ItemScript.ItemType.BELT || item.itemType == ItemScript.ItemType.MOUNT || item.itemType == ItemScript.ItemType.WEAPON || item.itemType == ItemScript.ItemType.GLOVE || item.itemType == ItemScript.ItemType.BOOTS)
                {
                    result.Add(item);
                }
            }
            else
            {
                // Any item type not named in either branch is left out of both tabs.
                if (item.itemType == ItemScript.ItemType.Material || item.itemType == ItemScript.ItemType.Miscellaneous || item.itemType == ItemScript.ItemType.USABLE_ITEM)
                    result.Add(item);
            }
        }
        return result;
    }

    /// <summary>
    /// Sorts the given list in place by meta_power and returns the same instance.
    /// </summary>
    List<TradeItemScript> shortLucchienItem(List<TradeItemScript> data, bool up = false)
    {

        if (up == false)
        {
            Comparison<TradeItemScript> compareLuchien = new Comparison<TradeItemScript>(CompareLucChienDowTradeScrip);
            data.Sort(compareLuchien);
        }
        else
        {
            Comparison<TradeItemScript> compareLuchien = new Comparison<TradeItemScript>(CompareLucChienUpTradeScrip);
            data.Sort(compareLuchien);
        }
        return data;
    }

    /// <summary>
    /// Negates the comparison, so a higher meta_power comes first; equal values compare as 0.
    /// </summary>
    int CompareLucChienDowTradeScrip(TradeItemScript m1, TradeItemScript m2)
    {
        var result = m1.meta_power.CompareTo(m2.meta_power);
        if (result != 0)
        {
            return -m1.meta_power.CompareTo(m2.meta_power);
        }
        return result;
    }

    /// <summary>
    /// A lower meta_power comes first; equal values still compare as 0.
    /// </summary>
    int CompareLucChienUpTradeScrip(TradeItemScript m1, TradeItemScript m2)
    {
        var result = m1.meta_power.CompareTo(m2.meta_power);
        if (result != 0)
        {
            return result;
        }
        return -m1.meta_power.CompareTo(m2.meta_power);
    }

    /// <summary>
    /// Sorts in place by price and returns the same list; up == true means ascending.
    /// </summary>
    List<TradeItemScript> sortPrice(List<TradeItemScript> data, bool up = false)
    {
        if (up == false)
        {
            Comparison<TradeItemScript> comparePrice = new Comparison<TradeItemScript>(ComparePriceDow);
            data.Sort(comparePrice);
        }
        else
        {
            Comparison<TradeItemScript> comparePrice = new Comparison<TradeItemScript>(ComparePriceUp);
            data.Sort(comparePrice);
        }
        return data;
    }

    /// <summary>
    /// Higher prices come first; equal prices compare as 0.
    /// </summary>
    int ComparePriceDow(TradeItemScript m1, TradeItemScript m2)
    {
        var result = m1.price.CompareTo(m2.price);
        if (result != 0)
        {
            return -m1.price.CompareTo(m2.price);
        }
        return result;
    }

    int ComparePriceUp(TradeItemScript m1, TradeItemScript m2)
    {
        var result = m1.price.CompareTo(m2.price);
        if (result != 0)
        {
            return result;
        }
        return -m1.price.CompareTo(m2.price);
    }

    /// <summary>
    /// Current state of one filter button; Value is the selected position in the matching
    /// FilterDetail lists.
    /// </summary>
    public class FilterNow
    {
        public FilterTypeEnum FilterType { get; set; }
        public int Value { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// Options of one filter: listDetail labels and listKeys values, at matching positions.
    /// </summary>
    public class FilterDetail
    {
        public FilterTypeEnum Type { get; set; }
        public List<string> listDetail { get; set; }
        public List<object> listKeys { get; set; }
    }

    /// <summary>
    /// Posts the purchase of focusBuy; a null or empty password is sent as an empty string. No
    /// failure callback is passed.
    /// </summary>
    private void TryBuyItemWithPassword(string password)
    {
        TradeBuyItem request = new TradeBuyItem()
        {
            item_id = focusBuy.id,
            password = string.IsNullOrEmpty(password) ? string.Empty : password
        };
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlBuyItemTrade, JsonMapper.ToJson(request), BuyItemTradeSuccess));
    }

    /// <summary>
    /// Listings flagged with a password ask the player for it first, and the typed value is passed
    /// to TryBuyItemWithPassword. Other listings buy at once.
    /// </summary>
    private void ConfirmBuyItem()
    {
        if (focusBuy.password)
        {
            PopupMenuController.staticScript.PopInputString.ShowPopup(new ResponWhenInputString(TryBuyItemWithPassword), "Nhập mật mã", string.Empty);
        }
        else
        {
            TryBuyItemWithPassword(string.Empty);
        }

    }

    /// <summary>
    /// Maps a level to its 20-level band number used as a Level filter key; for example, 45 gives
    /// 3, which is the "41-60" option. Levels at or below 0 and above 120 give 0.
    /// </summary>
    int levelIndexItem(int current)
    {
        int i = 0;
        if (current > 0 && current <= 20)
        {
            i = 1;
        }
        if (current > 20 && current <= 40)
        {
            i = 2;
        }
        if (current > 40 && current <= 60)
        {
            i = 3;
        }
        if (current > 60 && current <= 80)
        {
            i = 4;
        }
        if (current > 80 && current <= 100)
        {
            i = 5;
        }
        if (current > 100 && current <= 120)
        {
            i = 6;
        }
        return i;
    }

    #endregion
}
