/*
 * Drives a menu for unlocking spots across the floors of several types. EnableMenu builds the type
 * buttons and a pool of ten spot objects once, then fetches the player's activation records and
 * runs the click handlers of the first type button. OnClickBtnKmType turns a button name into a
 * type index and calls LoadKmType, which picks or creates that type's record. RefreshView then
 * rolls a finished floor over in RefreshRequireItem and draws the page through ChangePage and
 * LoadKmPage, placing spots from one of five fixed position tables. An upgrade posts to the
 * server, and its reply writes the new floor and spot count into the shared record before the view
 * is redrawn.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class KinhMachMenuController : MzMenuController
{
    public KinhMachMenuController() { }
    #region Properties

    /// <summary>
    /// Config list of types; a type's position here is the index that InitKinhMach writes into the
    /// name of its button.
    /// </summary>
    public List<KinhMachType> kmData
    {
        get
        {
            return GameManager.gameData.kinh_mach_config;
        }
    }

    /// <summary>
    /// Passes straight through to the player's list, so records added in LoadKmType and changes
    /// made to them go into the player data itself.
    /// </summary>
    public List<KinhMachActivated> kinh_mach_activated
    {
        get
        {
            return GameManager.playerUser.kinh_mach_activated;
        }
        set
        {
            GameManager.playerUser.kinh_mach_activated = value;
        }
    }

    #endregion

    #region Overrides

    /// <summary>
    /// The UI is built only on the first opening, guarded by isInit, but the records are fetched
    /// from the server on every opening.
    /// </summary>
    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);
        if (!isInit)
        {
            InitKinhMach();
        }
        JSONObject request = new JSONObject();
        request.AddField("character_id", GameManager.playerUser.mainChar.id);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlKinhMachView, request.ToString(), OnGetKinhMachViewSuccess));
    }


    public override void DisableMenu()
    {
        base.DisableMenu();
    }

    /// <summary>
    /// Replaces the player's whole activation list with the server's copy, then clicks the first
    /// type button from code; listKmType[0] needs kmData to hold at least one type.
    /// </summary>
    private void OnGetKinhMachViewSuccess(string result)
    {
        JSONObject results = new JSONObject(result);
        kinh_mach_activated = MzConverter.JsonToObject<List<KinhMachActivated>>(results.GetField("kinh_mach_activated").ToString());
        EventDelegate.Execute(listKmType[0].GetComponent<UIButton>().onClick);
    }

    #endregion

    #region Menu Button

    public GameObject HiddenObj;
    public GameObject SpotPrefab;
    public GameObject PageObj;
    public GameObject KmTypePrefab;
    public GameObject KmTypeColumn;
    public GameObject LblLevel;
    public GameObject LblProgress;
    public GameObject LblCost;
    public GameObject BtnPrev;
    public GameObject BtnNext;
    public GameObject BtnUpgrade;
    public GameObject KmDetail;
    public GameObject LblDetailName;
    public GameObject LblDetailDescription;

    #endregion

    #region Data

    /// <summary>
    /// currentActived is the same object held in kinh_mach_activated, so setting its index_floor or
    /// index_mach edits the player's data directly.
    /// </summary>
    private KinhMachType currentType;
    private KinhMachActivated currentActived;
    /// <summary>
    /// Zero-based index of the floor on screen; floor numbers shown to the player are currentPage +
    /// 1.
    /// </summary>
    private int currentPage = 0;
    private bool isInit = false;
    /// <summary>
    /// Spot count over all floors of the current type, at ten spots per floor; set in LoadKmType.
    /// </summary>
    private int totalSpot = 0;
    /// <summary>
    /// Reply of the upgrade call. index_floor is 1-based and index_mach is the count of unlocked
    /// spots on that floor, which is why OnUpgradeSuccess subtracts one from each.
    /// </summary>
    public class KmActiveResponse
    {
        public bool is_success;
        public int index_floor;
        public int index_mach;

        public KmActiveResponse() { }
    }

    #endregion

    #region Kinh Mach UI

    /// <summary>
    /// Each button is named after its index so that OnClickBtnKmType can parse the name back into a
    /// kmData index. The ten spots are parked under HiddenObj and reused on every page.
    /// </summary>
    private void InitKinhMach()
    {
        for (int i = 0; i < kmData.Count; i++)
        {
            GameObject btnObj = Instantiate(KmTypePrefab);
            btnObj.transform.parent = KmTypeColumn.transform;
            btnObj.transform.localScale = new Vector3(1, 1, 1);
            btnObj.name = i.ToString();
            btnObj.transform.Find("Label").GetComponent<UILabel>().text = kmData[i].name;
            listKmType.Add(btnObj);
        }
        // Ten matches the per-floor size used in the progress math, in RefreshRequireItem and in
        // each position table.
        for (int i = 0; i < 10; i++)
        {
            GameObject obj = Instantiate(SpotPrefab);
            obj.transform.parent = HiddenObj.transform;
            obj.transform.localPosition = new Vector3(1, 1, 1);
            obj.transform.localPosition = new Vector3(0, 0, 0);
            listSpot.Add(obj);
        }
        isInit = true;
        // The grid is repositioned only after all buttons exist, so it lays them out in one pass.
        KmTypeColumn.GetComponent<UIGrid>().Reposition();
    }

    #region Top Line

    private void SetLblLevel(string text)
    {
        LblLevel.GetComponent<UILabel>().text = text;
    }

    private void SetLblProgress(string text)
    {
        LblProgress.GetComponent<UILabel>().text = text;
    }

    #endregion

    #region Left Column

    /// <summary>
    /// Finds the record for the type, moves the view to its current floor and redraws.
    /// </summary>
    private void LoadKmType(KinhMachType type)
    {
        DebugManager.staticScript.DebugLog("Kinh Mach load type id: " + type.id);
        currentType = type;
        currentActived = null;
        // The loop has no break, so if two records share an id the later one is used.
        for (int i = 0; i < kinh_mach_activated.Count; i++)
        {
            if (kinh_mach_activated[i].id_kinh_mach.Equals(currentType.id))
            {
                currentActived = kinh_mach_activated[i];
            }
        }
        // A type with no record yet gets a new one, added to the player's list so later upgrades
        // update that object.
        if (currentActived == null)
        {
            currentActived = new KinhMachActivated();
            currentActived.id_kinh_mach = currentType.id;
            kinh_mach_activated.Add(currentActived);
        }
        // Example: a type with 3 floors gives totalSpot 30.
        totalSpot = type.kinh_mach.Count * 10;
        // index_floor is 1-based and currentPage 0-based, so floor 2 opens page 1; RefreshView
        // draws the page after a full floor has moved it on.
        currentPage = currentActived.index_floor - 1;
        RefreshView();
    }

    #endregion

    #region Main Column

    /// <summary>
    /// Local positions of the ten spots for a page of style 0; Vector2 entries become Vector3 with
    /// z 0. The other four tables serve styles 1 to 4.
    /// </summary>
    private List<Vector3> posPage1 = new List<Vector3>()
    {
        new Vector2(-226, 99),
        new Vector2(-302, 33),
        new Vector2(-226, -36),
        new Vector2(-119, 48),
        new Vector2(5, 36),
        new Vector2(-69, -49),
        new Vector2(81, -67),
        new Vector2(164, 23),
        new Vector2(273, -8),
        new Vector2(238, -92),
    };
    private List<Vector3> posPage2 = new List<Vector3>()
    {
        new Vector2(-300, -14),
        new Vector2(-216, 69),
        new Vector2(-110, -8),
        new Vector2(-78, 86),
        new Vector2(23, 120),
        new Vector2(95, 48),
        new Vector2(12, -25),
        new Vector2(116, -97),
        new Vector2(176, 0),
        new Vector2(273, -27),
    };
    private List<Vector3> posPage3 = new List<Vector3>()
    {
        new Vector2(-250, -69),
        new Vector2(-290, 10),
        new Vector2(-232, 91),
        new Vector2(-61, -45),
        new Vector2(-81, 50),
        new Vector2(18, 72),
        new Vector2(102, 11),
        new Vector2(178, -60),
        new Vector2(255, -27),
        new Vector2(268, 71),
    };
    private List<Vector3> posPage4 = new List<Vector3>()
    {
        new Vector2(-310, 104),
        new Vector2(-206, 47),
        new Vector2(-278, -41),
        new Vector2(-141, -80),
        new Vector2(-78, -2),
        new Vector2(-18, 97),
        new Vector2(97, 64),
        new Vector2(76, -34),
        new Vector2(192, -70),
        new Vector2(272, 17),
    };
    private List<Vector3> posPage5 = new List<Vector3>()
    {
        new Vector2(-291, 79),
        new Vector2(-262, -34),
        new Vector2(-79, -65),
        new Vector2(-19, 23),
        new Vector2(-141, 77),
        new Vector2(47, 123),
        new Vector2(122, 44),
        new Vector2(75, -53),
        new Vector2(198, -108),
        new Vector2(269, -12),
    };

    /// <summary>
    /// Pool of ten spot objects made in InitKinhMach and moved between PageObj and HiddenObj.
    /// </summary>
    private List<GameObject> listSpot = new List<GameObject>();
    /// <summary>
    /// Type buttons in kmData order.
    /// </summary>
    private List<GameObject> listKmType = new List<GameObject>();
    /// <summary>
    /// Lays out one floor. An unknown style keeps posPage1. Spots past the page's collect_mach
    /// count go back to HiddenObj, and shown spots get a link line sized and turned toward the next
    /// position.
    /// </summary>
    private void LoadKmPage(KinhMachPage page)
    {
        List<Vector3> list = posPage1;
        switch (page.style)
        {
            case 0:
                list = posPage1;
                break;
            case 1:
                list = posPage2;
                break;
            case 2:
                list = posPage3;
                break;
            case 3:
                list = posPage4;
                break;
            case 4:
                list = posPage5;
                break;
        }
        for (int i = 0; i < 10; i++)
        {
            if (i < page.collect_mach.Count)
            {
                listSpot[i].transform.parent = PageObj.transform;
                listSpot[i].transform.localPosition = list[i];
                // Only the tenth table position has no successor, so its link is hidden.
                if (i < list.Count - 1)
                {
                    // Example: from (-226, 99) to (-302, 33) the distance is about 100.7, so the
                    // width is 100, and atan2(-66, -76) gives a rotation of about -139 degrees.
                    float lineDistance = Vector2.Distance(list[i], list[i + 1]);
                    listSpot[i].GetComponent<KinhMachSpotObject>().Link.GetComponent<UIWidget>().width = (int)lineDistance;
                    float rotate = Mathf.Atan2(list[i + 1].y - list[i].y, list[i + 1].x - list[i].x) * Mathf.Rad2Deg;
                    listSpot[i].GetComponent<KinhMachSpotObject>().Link.transform.localRotation = Quaternion.Euler(0, 0, rotate);
                    listSpot[i].GetComponent<KinhMachSpotObject>().Link.SetActive(true);
                }
                else
                {
                    listSpot[i].GetComponent<KinhMachSpotObject>().Link.SetActive(false);
                }
                // LoadSpotData resets the spot to locked, so only the checks below unlock it.
                listSpot[i].GetComponent<KinhMachSpotObject>().LoadSpotData(page.collect_mach[i]);
                // Floors below the record's floor show every spot unlocked. On the record's own
                // floor the first index_mach spots are unlocked, and later floors stay locked.
                // Example: floor 2 with index_mach 3 unlocks all of page 0 and spots 0 to 2 of
                // page 1.
                if (currentPage + 1 < currentActived.index_floor)
                {
                    listSpot[i].GetComponent<KinhMachSpotObject>().SetActiveSpot(true);
                }
                else if (currentPage + 1 == currentActived.index_floor)
                {
                    if (i < currentActived.index_mach)
                        listSpot[i].GetComponent<KinhMachSpotObject>().SetActiveSpot(true);
                }
            }
            else
            {
                listSpot[i].transform.parent = HiddenObj.transform;
            }
        }
        // Example: floor 2 with index_mach 3 gives progress 13, shown as 13/totalSpot.
        int progress = ((currentActived.index_floor - 1) * 10 + (currentActived.index_mach));
        SetLblProgress(string.Format("{0} {1}/{2}", GameText.LBL_PROGRESS, progress, totalSpot));
    }

    /// <summary>
    /// Sets the floor label, then draws the page. The progress label written here is replaced by
    /// LoadKmPage, and prev or next is shown only when that neighbour floor exists.
    /// </summary>
    private void ChangePage(int page)
    {
        currentPage = page;
        SetLblLevel(string.Format("{0} {1}", GameText.God_AtFloor, currentPage + 1));
        SetLblProgress(string.Format("{0} 0/{1}", GameText.LBL_PROGRESS, totalSpot));
        LoadKmPage(currentType.kinh_mach[currentPage]);
        BtnPrev.SetActive(currentPage > 0);
        BtnNext.SetActive(currentPage < currentType.kinh_mach.Count - 1);
    }

    #endregion

    #region Right Column

    /// <summary>
    /// Set by RefreshRequireItem and charged to the player in OnUpgradeSuccess.
    /// </summary>
    ItemScript itemRequire;
    int quantityRequired;

    #endregion

    #region Events

    public void OnClickBtnKmType(GameObject obj)
    {
        int index = MzConverter.SafeConvertStringToInt(obj.name);
        // Sets the toggle so the button looks selected even when the click comes from code in
        // OnGetKinhMachViewSuccess.
        obj.GetComponent<UIToggle>().Set(true);
        LoadKmType(kmData[index]);
    }

    public void OnClickBtnPrev()
    {
        if (currentPage > 0)
        {
            ChangePage(currentPage - 1);
        }
    }

    public void OnClickBtnNext()
    {
        if (currentPage < currentType.kinh_mach.Count - 1)
        {
            ChangePage(currentPage + 1);
        }
    }

    /// <summary>
    /// The order matters: RefreshRequireItem may move the record and currentPage on to the next
    /// floor, and ChangePage must come after it to draw that floor.
    /// </summary>
    private void RefreshView()
    {
        RefreshRequireItem();
        ChangePage(currentPage);
    }


    /// <summary>
    /// Decides the cost of the next spot, or the max state.
    /// </summary>
    private void RefreshRequireItem()
    {
        bool isMaxFloor = false;
        //tự thay đổi trang nếu như hết chỗ
        if (currentActived.index_mach == 10)
        {
            // Only when a next floor exists does the record move to spot 0 of it. On the last
            // floor with all ten spots done, the cost icon is hidden and upgrade is disabled.
            if (currentActived.index_floor < currentType.kinh_mach.Count)
            {
                currentActived.index_floor += 1;
                currentActived.index_mach = 0;
                currentPage += 1;
            }
            else
            {
                isMaxFloor = true;
            }
        }
        if (!isMaxFloor)
        {
            itemRequire = GameManager.playerUser.GetItemByParentId(currentType.id_material_require);
            int quantity = itemRequire == null ? 0 : itemRequire.quantity;
            // Cost of the next spot to unlock. Example: floor 1 with index_mach 4 reads floor list
            // entry 0, spot 4.
            quantityRequired = currentType.kinh_mach[currentActived.index_floor - 1].collect_mach[currentActived.index_mach].quantity_require;

            LblCost.transform.GetChild(0).gameObject.SetActive(true);
            // The icon sprite name is the item's code with "item" replaced by "icon".
            AtlasManager.LoadSprite(LblCost.transform.GetChild(0).gameObject, GameManager.gameData.GetItemData(currentType.id_material_require).code.Replace("item", "icon"));
            LblCost.GetComponent<UILabel>().text = string.Format("{0}/{1}", quantity, quantityRequired);
            // A missing item counts as zero held, so upgrade stays disabled whenever any amount is
            // required.
            BtnUpgrade.GetComponent<UIButton>().isEnabled = quantity >= quantityRequired;
        }
        else
        {
            LblCost.transform.GetChild(0).gameObject.SetActive(false);
            LblCost.GetComponent<UILabel>().text = GameText.KM_MAXKM;
            BtnUpgrade.GetComponent<UIButton>().isEnabled = false;
        }
    }

    public void OnClickBtnDetailPage()
    {
        KmDetail.SetActive(true);
        LblDetailName.GetComponent<UILabel>().text = currentType.name;
        // GetListTotalActive builds the list of unlocked spots from the record's floor and spot
        // count; each one's description goes on its own line.
        List<KinhMachSpotData> totalActiveList = currentType.GetListTotalActive(currentActived.index_floor, currentActived.index_mach);
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < totalActiveList.Count; i++)
        {
            sb.AppendLine(totalActiveList[i].DetailDescription);
        }
        LblDetailDescription.GetComponent<UILabel>().text = sb.ToString();
    }

    public void OnClickBtnCloseDetail()
    {
        KmDetail.SetActive(false);
    }

    /// <summary>
    /// Nothing changes on the client until the server replies in OnUpgradeSuccess.
    /// </summary>
    public void OnClickBtnUpgrade()
    {
        JSONObject request = new JSONObject();
        request.AddField("id_kinh_mach", currentType.id);
        request.AddField("character_id", GameManager.playerUser.mainChar.id);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlKinhMachActive, request.ToString(), OnUpgradeSuccess));
    }

    private void OnUpgradeSuccess(string result)
    {
        KmActiveResponse response = MzConverter.JsonToObject<KmActiveResponse>(result);
        // The material is charged before the success check, so both outcomes consume it.
        GameManager.playerUser.UsingItem(itemRequire, quantityRequired);
        if (response.is_success)
        {
            // Applies the newly unlocked spot to the main character; since index_mach is a count,
            // index_mach - 1 is that spot. If the reply reaches 10, RefreshView then rolls the
            // floor over.
            GameManager.playerUser.mainChar.LoadActiveSpot(currentType.kinh_mach[response.index_floor - 1].collect_mach[response.index_mach - 1]);
            currentActived.index_floor = response.index_floor;
            currentActived.index_mach = response.index_mach;
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.KM_SUCCESS);
            RefreshView();
        }
        else
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.KM_FAIL);
            RefreshView();
        }
    }

    #endregion

    #endregion
}
