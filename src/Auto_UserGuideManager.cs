/*
 * Shows a guide menu with four pages of shortcut entries, and sends the player to another menu or
 * popup when an entry is tapped. A static table pairs each entry with its page. Switching pages
 * through ViewPage filters that table and refills a pool of item objects under GridEvent. The pool
 * grows by cloning PrefapEvent as needed, and leftover items are hidden. EnableMenu runs InitData,
 * which makes PrefapEvent pooled item zero, before its first reload. Tapping an entry closes this
 * menu and then opens the destination through HomeMenuController or PopupMenuController.
 */
using System.Collections.Generic;
using System;
using UnityEngine;


public class UserGuideManager : MzMenuController
{
    /// <summary>
    /// Page order matters because ReloadData casts the value to an index into ListButton. UpLevel
    /// is 0 and Fight is 3, so the buttons must be listed in the same order.
    /// </summary>
    public enum TypePage
    {
        UpLevel,
        UpPower,
        HandsOfMidas,
        Fight
    }

    #region Components

    public GameObject LblDetail;

    public Transform GridEvent;

    public Transform PrefapEvent;

    public List<GameObject> ListButton;

    #endregion

    /// <summary>
    /// Pool of item transforms reused across pages, where index i shows entry i of the current
    /// page. PrefapEvent itself is entry zero once InitData has run.
    /// </summary>
    private List<Transform> listPrefap = new List<Transform>();

    /// <summary>
    /// Guards InitData so PrefapEvent is added to the pool only once, however often the menu is
    /// enabled.
    /// </summary>
    private bool isInit = false;

    private TypePage _type;

    /// <summary>
    /// Setting this redraws the page immediately, even when the value is unchanged.
    /// </summary>
    public TypePage ViewPage
    {
        get { return _type; }
        set
        {
            _type = value;
            ReloadData();
        }
    }

    /// <summary>
    /// Table of all entries in display order, and filtering keeps this order: UpLevel shows 6
    /// entries, UpPower 6, HandsOfMidas 7 and Fight 5. DaTau and ThietThap appear under both
    /// UpLevel and HandsOfMidas, and the click handler treats both copies the same.
    /// </summary>
    private List<UserGuideItemData> listType = new List<UserGuideItemData>
    {
        new UserGuideItemData
        {
            TypeGroup = TypePage.UpLevel,
            Type = EnumUserGuide.VuotAi
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.UpLevel,
            Type = EnumUserGuide.DaTau
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.UpLevel,
            Type = EnumUserGuide.TienThaoLo
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.UpLevel,
            Type = EnumUserGuide.ThietThap
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.UpLevel,
            Type = EnumUserGuide.NhiemVuHangNgay
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.UpLevel,
            Type = EnumUserGuide.NhiemVu7Ngay
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.UpPower,
            Type = EnumUserGuide.RenTrangBi
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.UpPower,
            Type = EnumUserGuide.CuongHoa
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.UpPower,
            Type = EnumUserGuide.DoiTrangBi
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.UpPower,
            Type = EnumUserGuide.DoDe
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.UpPower,
            Type = EnumUserGuide.KyNang
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.UpPower,
            Type = EnumUserGuide.TiemNang
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.HandsOfMidas,
            Type = EnumUserGuide.VanTieu
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.HandsOfMidas,
            Type = EnumUserGuide.DoanChu
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.HandsOfMidas,
            Type = EnumUserGuide.DaTau
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.HandsOfMidas,
            Type = EnumUserGuide.MuaBac
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.HandsOfMidas,
            Type = EnumUserGuide.TheThang
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.HandsOfMidas,
            Type = EnumUserGuide.ThietThap
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.HandsOfMidas,
            Type = EnumUserGuide.BaoRuong
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.Fight,
            Type = EnumUserGuide.BossHk
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.Fight,
            Type = EnumUserGuide.HoaSon
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.Fight,
            Type = EnumUserGuide.BossBang
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.Fight,
            Type = EnumUserGuide.TongKim
        },
        new UserGuideItemData
        {
            TypeGroup = TypePage.Fight,
            Type = EnumUserGuide.BaoThu
        },
    };

    /// <summary>
    /// Runs the base enabling, then registers the template in the pool before redrawing, because
    /// ReloadData reads from that pool. The page shown is whatever ViewPage held last, which is
    /// UpLevel on first open.
    /// </summary>
    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);
        InitData();
        ReloadData();
    }

    private void InitData()
    {
        if (!isInit)
        {
            listPrefap.Add(PrefapEvent);
            // Renamed to match the zero-padded names given to clones, so item zero reads as 00
            // next to 01, 02 and so on.
            PrefapEvent.name = "00";
            isInit = true;
        }
    }

    #region Events

    public void OnBtnUpLevelClick()
    {
        ViewPage = TypePage.UpLevel;
    }

    public void OnBtnUpPowerClick()
    {
        ViewPage = TypePage.UpPower;
    }

    public void OnBtnHandsOfMidasClick()
    {
        ViewPage = TypePage.HandsOfMidas;
    }

    public void OnBtnFightClick()
    {
        ViewPage = TypePage.Fight;
    }

    public void OnBtnCloseClick()
    {
        HomeMenuController.staticScript.OnClickCloseMenu();
    }

    #endregion

    #region Renew UI

    /// <summary>
    /// Fills slot i with entry i of the page, reusing or creating objects through GetObjByIndex and
    /// activating each one. For example, moving from HandsOfMidas (7 entries) to Fight (5) reloads
    /// slots 0 to 4. When the grid has more than 5 children, it then deactivates pooled slots 5 and
    /// 6. The grid is repositioned after the active set changes.
    /// </summary>
    private void ReloadData()
    {
        LblDetail.GetComponent<UILabel>().text = GetStringBonus(ViewPage);
        List<UserGuideItemData> source = GetListGuideByType(ViewPage);
        for (int i = 0; i < source.Count; i++)
        {
            Transform t = GetObjByIndex(i);
            t.GetComponent<UserGuideItemDetail>().LoadData(source[i]);
            t.gameObject.SetActive(true);
        }
        if (source.Count < GridEvent.childCount)
        {
            for (int i = source.Count; i < listPrefap.Count; i++)
            {
                listPrefap[i].gameObject.SetActive(false);
            }
        }
        GridEvent.GetComponent<UIGrid>().Reposition();
        // Switches on the tab for the shown page, so the tab also follows a page set from code;
        // this relies on ListButton following TypePage order.
        ListButton[(int) ViewPage].GetComponent<UIToggle>().value = true;
    }

    /// <summary>
    /// Linear scan of listType that keeps table order. It returns an empty list if no entry
    /// matches, in which case ReloadData fills no slot.
    /// </summary>
    private List<UserGuideItemData> GetListGuideByType(TypePage type)
    {
        List<UserGuideItemData> result = new List<UserGuideItemData>();
        for (int i = 0; i < listType.Count; i++)
        {
            if (listType[i].TypeGroup.Equals(type))
            {
                result.Add(listType[i]);
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the pooled item at index, or clones PrefapEvent and appends the clone when index
    /// reaches the pool size. ReloadData asks for indexes in increasing order from 0, so the pool
    /// grows one item at a time without gaps.
    /// </summary>
    private Transform GetObjByIndex(int index)
    {
        if (index >= listPrefap.Count)
        {
            Transform newObj = Instantiate(PrefapEvent) as Transform;
            newObj.parent = GridEvent;
            // Zero-padded name: index 7 becomes 07 and index 12 stays 12, so name order matches
            // index order below 100.
            newObj.name = index.ToString("00");
            // Reparenting in Unity keeps world scale, so local scale is reset to 1 to take the
            // grid's own scale.
            newObj.localScale = new Vector3(1, 1, 1);
            listPrefap.Add(newObj);
            return newObj;
        }
        return listPrefap[index];
    }


    /// <summary>
    /// Reads the entry from the tapped item's UserGuideItemDetail, closes the guide first, then
    /// opens the destination. CuongHoa and DoiTrangBi both lead to CharacterInfo. TiemNang and
    /// MuaBac open popups instead of menus, and BaoRuong goes through OnEventMenu. Inventory is
    /// opened with 2, FriendMenu with 1 and the rest with 0. Unlisted values do nothing beyond
    /// closing.
    /// </summary>
    public void OnBtnEventClick(GameObject obj)
    {
        EnumUserGuide typeUser = obj.GetComponent<UserGuideItemDetail>()._item.Type;
        OnBtnCloseClick();
        switch (typeUser)
        {
            case EnumUserGuide.VuotAi:
                // VuotAi first calls OnClickBtnBattleHome when the HUD reports InMain, then opens
                // the map menu.
                if (HudController.staticScript.InMain) HudController.staticScript.OnClickBtnBattleHome();
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.MapMenu, 0);
                break;
            case EnumUserGuide.DaTau:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.QuestMenu, 0);
                break;
            case EnumUserGuide.TienThaoLo:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.Inventory, 2);
                break;
            case EnumUserGuide.ThietThap:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.PartyMenu, 0);
                break;
            case EnumUserGuide.NhiemVuHangNgay:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.DailyQuest, 0);
                break;
            case EnumUserGuide.NhiemVu7Ngay:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.Event7Day, 0);
                break;
            case EnumUserGuide.RenTrangBi:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.BlacksmithMenu, 0);
                break;
            case EnumUserGuide.CuongHoa:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.CharacterInfo, 0);
                break;
            case EnumUserGuide.DoiTrangBi:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.CharacterInfo, 0);
                break;
            case EnumUserGuide.DoDe:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.FollowerMenu, 0);
                break;
            case EnumUserGuide.KyNang:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.SkillMenu, 0);
                break;
            case EnumUserGuide.TiemNang:
                PopupMenuController.staticScript.PopupCharacterDetail.ShowDetailCharacter(GameManager.playerUser.mainChar, true);
                break;
            case EnumUserGuide.VanTieu:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.VanTieu, 0);
                break;
            case EnumUserGuide.DoanChu:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.DoanChu, 0);
                break;
            case EnumUserGuide.MuaBac:
                PopupMenuController.staticScript.PopupBuySilver.ShowPopup();
                break;
            case EnumUserGuide.TheThang:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.MonthPayment, 0);
                break;
            case EnumUserGuide.BaoRuong:
                HomeMenuController.staticScript.OnEventMenu(SuKienManager.EventMenu.PBOX);
                break;
            case EnumUserGuide.BossHk:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.BossHoangKim, 0);
                break;
            case EnumUserGuide.HoaSon:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.PvpMenu, 0);
                break;
            case EnumUserGuide.BossBang:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.Clan, 0);
                break;
            case EnumUserGuide.TongKim:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.TongKim, 0);
                break;
            case EnumUserGuide.BaoThu:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.FriendMenu, 1);
                break;
            default:
                break;
        }
    }

    #endregion

    /// <summary>
    /// Picks the detail text for a page; Fight and any unlisted value leave the label empty.
    /// </summary>
    private string GetStringBonus(TypePage type)
    {
        string result = string.Empty;
        switch (type)
        {
            case TypePage.UpLevel:
                result = GameText.Guide_UpLevel;
                break;
            case TypePage.UpPower:
                result = GameText.Guide_UpPower;
                break;
            case TypePage.HandsOfMidas:
                result = GameText.Guide_HandsOfMidas;
                break;
            case TypePage.Fight:
                result = string.Empty;
                break;
            default:
                break;
        }
        return result;
    }
}

/// <summary>
/// One guide entry: TypeGroup decides the page it appears on, and Type decides where
/// OnBtnEventClick sends the player.
/// </summary>
public class UserGuideItemData
{
    public UserGuideManager.TypePage TypeGroup { get; set; }

    public EnumUserGuide Type { get; set; }
}
