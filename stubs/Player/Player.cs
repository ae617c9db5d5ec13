// Stand-in for Unity's player: the start scene, the frame loop and the commands of a run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class Player
{
    /// <summary>The root objects of the start scene, in the order a scene load wakes them, each
    /// named after the first class it carries.</summary>
    public static readonly string[] StartScene =
    {
        "DebugManager", "ServerManager", "RequestManager", "GameManager AssetBundleManager", "SystemManager", "LoginManager",
        "SdkControls", "CameraManager", "SoundManager", "TimeServerController", "HomeMenuController",
        "HudController ChatManager", "PopupMenuController", "BattleManager", "NotificationController",
        "TutorialManager", "NewbieTutorial SkillMenuTutorial PvpMenuTutorial FollowerTutorial", "BattleMapManager", "BattleMobBossMapController", "VL_EffectsManager", "BattleCubeManager",
        "IntroController", "PushNotificationManager", "HudEffectController", "PopupGiftcode", "BattlePvpController", "BattleBossHkController",
        "BattlePldController", "BattleTongKimController", "BattleThienTamThapController", "BattleViemDeController", "BattleToDoiController",
        "PopupSuKienManager", "BattleSanHeoController",
        "ValtenoInAppPurchaseManager",
    };

    /// <summary>The objects of the home scene, which the game opens after login
    /// (LoginManager.OpenHomeScene): inactive until then.</summary>
    public static readonly string[] HomeScene = { "HomeMenuController", "HudController", "BattleManager" };

    readonly TextWriter output;
    readonly Dictionary<UILabel, string> shown = new Dictionary<UILabel, string>();
    public bool Quit { get; private set; }

    public Player(TextWriter output) { this.output = output; }

    static readonly Assembly Game = typeof(GameManager).Assembly;

    /// <summary>Builds the start scene, wakes it and runs its first frame.</summary>
    public void Start()
    {
        EngineLoop.PlaceholderComponentAdded = added => { CompletePrefab(added); NameLists(added); AddScripts(added); Link(added); Number(added); };
        Resources.SheetSprites = SpriteSheets;
        Animation.ClipEvents = ClipEvents;
        EngineLoop.HiddenAtStart = type => typeof(MzMenuController).IsAssignableFrom(type) || typeof(MzPopupController).IsAssignableFrom(type)
            || typeof(VL_BaseUIEffect).IsAssignableFrom(type);
        var roots = new List<GameObject>();
        foreach (string classes in StartScene)
        {
            string[] names = classes.Split(' ');
            roots.Add(EngineLoop.CreateSceneObject(names[0], names.Select(n => Game.GetType(n, true)).ToArray()));
        }
        foreach (GameObject root in roots) Configure(root);
        EngineLoop.Fill(roots.ToArray());
        foreach (GameObject root in roots) foreach (Component c in root.GetComponents<Component>()) { NameLists(c); Link(c); }
        foreach (GameObject root in roots)
            if (!HomeScene.Contains(root.name)) root.SetActive(true);
        EngineLoop.Frame();
        Changes();
    }

    /// <summary>The sprites that a sprite sheet of the resources folder is cut into, by its path
    /// (Resources.LoadAll): the codex's thumbnails of the characters that it shows.</summary>
    public static readonly Dictionary<string, string[]> SpriteSheets = new Dictionary<string, string[]>
    {
        { "SDA/thumb_mob_boss", new[] { "thumb_soixam", "thumb_sonac", "thumb_hoangkim", "thumb_traichu" } },
    };

    /// <summary>The events of the animation clips that scripts rely on, by the script on the
    /// clip's object: the methods that a clip played there calls on it, in order, when it ends
    /// (Oẳn tù tì's hand turns to the hand played, then shows the result).</summary>
    public static readonly Dictionary<string, string[]> ClipEvents = new Dictionary<string, string[]>
    {
        { "HandJob123", new[] { "SwitchSprite", "EndAnimation" } },
    };

    /// <summary>The panels of the sign-in kit: each prefab field of SdkControls, with the scripts
    /// that its prefab carries (the account-linking panel is the kit's login form again).</summary>
    static readonly (string field, Type[] scripts)[] SdkPanels =
    {
        ("obLogin", new[] { typeof(LoginControls), typeof(myButtonToge) }),
        ("obLienkettaikhoan", new[] { typeof(LoginControls), typeof(myButtonToge) }),
        ("obTaikhoan", new[] { typeof(TaiKhoanControls) }),
        ("obNhapSdt", new[] { typeof(NhapSdtControls) }), ("obNhapCode", new[] { typeof(NhapCodeControls) }),
        ("obWebview", new[] { typeof(WebviewControls) }), ("obPayment", new[] { typeof(ThongBaoMuaVatPhamControls) }),
    };

    /// <summary>The menus of the home screen: each menu field of HomeMenuController, with the
    /// screen class that its object carries. HomeMenuController hides them all when it starts.</summary>
    static readonly (string field, string menu)[] HomeMenus =
    {
        ("CharacterMenuObj", "CharacterMenuController"), ("InventoryMenuObj", "InventoryMenuController"),
        ("SkillMenuObj", "SkillMenuController"), ("FollowerMenuObj", "FollowerMenuController"),
        ("FriendMenuObj", "FriendMenuController"), ("EventMenuObj", "SuKienManager"),
        ("MailMenuObj", "MailMenuController"), ("ActivityMenuObj", "ActivityMenuController"),
        ("MapMenuObj", "MapMenuController"), ("ShopMenuObj", "ShopMenuController"),
        ("QuestMenuObj", "DaTauQuestMenuController"), ("PvpMenuObj", "PvpMenuController"),
        ("BossHoangKimMenuObj", "BossMenuController"), ("PartyMenuObj", "GodTowerMenuController"),
        ("BlacksmithMenuObj", "ThoRenController"), ("SettingMenuObj", "SettingMenuController"),
        ("PhongLangDoObj", "PhongLangDoManager"), ("MysticBlackSmithObj", "MysticMenuController"),
        ("TongKimObj", "TongKimManager"), ("VoLamPhoObj", "PopupVoLamPho"),
        ("DailyQuestObj", "DailyQuestManager"), ("AchievementObj", "AchievementMenuController"),
        ("ClanObj", "PopupClanController"), ("RewardOnlineObj", "RewardOnlineMenuController"),
        ("DailyCheckInObj", "DailyCheckInMenuController"), ("Event7DayObj", "Event7DayManager"),
        ("MonthPaymentObj", "MonthPaymentManager"), ("DoanChuMenuObj", "DoanChuGameController"),
        ("OneTwoThreeMenuObj", "OneTwoThreeMenuController"), ("VanTieuMenuObj", "VanTieuMenuController"),
        ("FirstChargeObj", "FirstChargeManager"), ("CashShopMenuObj", "CashShopMenuController"),
        ("UserGuideObj", "UserGuideManager"), ("FriendshipObj", "FriendshipManager"),
        ("TradeMenuObj", "TradeMenuManager"), ("PickItemTradeObj", "PickItemTradeInventoryMenu"),
        ("MatDoObj", "MatDoMenuController"), ("ViemDeObj", "ViemDeMenuController"),
        ("KinhMachMenuObj", "KinhMachMenuController"), ("HuyenTinhMenuObj", "HuyenTinhMenuController"),
        ("SongDauMenuObj", "SongDauMenuController"), ("DuLongMenuObj", "DuLongMenuController"),
        ("ThienTamThapMenuObj", "ThienTamThapMenuController"), ("LoanDauMenuObj", "LoanDauMenuController"),
        ("XoSoMenuObj", "XoSoMenuController"), ("HoaDangMenuObj", "HoaDangMenuController"),
        ("TuongPhungMenuObj", "TuongPhungMenuController"),
    };

    /// <summary>The row script that the row prefab of a scrolled list carries, by the screen class
    /// and the field that holds the list ("Screen.field").</summary>
    public static readonly Dictionary<string, string> ScrollRows = new Dictionary<string, string>
    {
        { "PopupDetailMessage.GroupPk", "DetailMessageUserPk" },
        { "FriendMenuController.FriendScroll", "FriendObject" },
        { "MailMenuController.MailScroll", "MailObject" },
        { "PopupPrivateMessageController.scrollMessage", "PrivateMessageObject" },
        { "FriendshipManager.RewardMenu", "FriendshipRewardItemDetail" },
        { "FriendshipManager.FriendshipMenu", "FriendshipFriendItemDetail" },
        { "AchievementMenuController.scrollViewAchievements", "AchievementObject" },
        { "DailyQuestManager.ScrollQuest", "DailyQuestItemDetail" },
        { "PopupBrandController.scrlBrands", "PopupBrandItem" },
        { "PopupRewardController.ItemScroll", "RewardObjectItem" },
        { "PopupListRewardController.RewardScroll", "ListRewardObjectItem" },
        { "InventoryMenuController.ItemScroll", "InventroyObjectScript" },
        { "PopupSelectItemController.ItemScroll", "SelectItemRowObject" },
        { "HuyenTinhMenuController.ItemScroll", "InventroyObjectScript" },
        { "PopupBossFightingController.StealScroll", "BossStealPlayerObject" },
        { "VanTieuHistoryController.HistoryScroll", "VanTieuHistoryObject" },
        { "SkillMenuController.ListSkillScroll", "SkillSlotObject" },
        { "SkillMenuController.SkillSelectScroll", "SkillInfoObject" },
        { "PopupPvpHistoryController.HistoryScroll", "PopupPvpHistoryObject" },
        { "PopupRankingController.RankingScroll", "RankingObject" },
        { "PopupSingleRankingController.RankingScroll", "RankingObject" },
        { "PopupChooseFriendController.ScrollChooseFriend", "PartyFriendHelpObjectt" },
        { "GodTowerMenuController.ScrollTower", "PartyTowerDetail" },
        { "LoanDauMenuController.loadDauScroll", "LoanDauInfiniteObject" },
        { "PopupLoanDauRankReward.RankRewardScroll", "LoanDauRankInfiObject" },
        { "PopupVoLamPho.tabItems.scrlItemsList", "PopupVlpItem" },
        { "PopupVoLamPho.tabSkills.scrlSkillsList", "PopupVlpSkill" },
        { "PopupVoLamPho.tabChars.scrlCharList", "PopupVlpChar" },
        { "MysticMenuController.ItemScroll", "MysticItemObject" },
        { "NapXuNhanQuaManager.ScrollTichLuy", "NapXuNhanQuaItemRewardDetail" },
        { "TieuXuNhanQuaManager.ScrollTichLuy", "NapXuNhanQuaItemRewardDetail" },
        { "NapTichLuyManager.ScrollTichLuy", "NapTichLuyItemRewardDetail" },
        { "TieuphiLienServerController.scrollRewardItems", "TieuphiLienServerScrollItem" },
        { "SukienTopRank.ScrollPanel", "SukienTopRankObject" },
        { "DoiquaNhuYManager.ScrollDoiquaNhuY", "DoiquaNhuYItemDetail" },
        { "MultiEventManager.ScrollMultiEvent", "MultiEventItemDetail" },
        { "EventTrungThuController.ScrollMultiEvent", "MultiEventItemDetail" },
        { "EventTrungThuController.ScrollRewardTrungThu", "PopupEventTrungThuObject" },
        { "MuaChungManager.ScrollMuaChung", "MuaChungItemDetail" },
        { "PopupMuaChungManager.ScrollListItemBuy", "MuaChungItemHistory" },
        { "CongCaoManager.ScrollInfo", "CongCaoItemDetail" },
        { "TangLongCocManager.ScrollItemTrade", "TlcItemTradeDetail" },
        { "PopupTLCManager.ScrollDoiThuongTlc", "TlcItemDoiThuongManager" },
        { "PopupTLCManager.ScrollTopTlc", "TlcXepHangItem" },
        { "RewardOnlineMenuController.RewardScroll", "RewardOnlineObject" },
        { "DailyCheckInMenuController.ItemScroll", "DailyCheckInItemObject" },
        { "Event7DayManager.TabOther", "Event7DayQuestDetail" },
        { "PopupVipController.ScrollAppleNp", "PopupVipObject" },
        { "ShopMenuController.ItemScroll", "ShopItemObject" },
        { "CashShopMenuController.CashShopScroll", "CashShopItemObject" },
        { "TradeMenuManager.KyGuiMenu", "TradeItemObject" },
        { "PickItemTradeInventoryMenu.ItemScroll", "InventroyObjectScript" },
        { "PopupClanController.panelClansView.scrollViewAll", "PopupClanGuildItem" },
        { "PopupClanController.panelClansView.scrollViewFilted", "PopupClanGuildItem" },
        { "PopupClanController.panelClanDetails.tabClanMembers.scrollView", "PopupClanMemberItem" },
        { "PopupClanController.panelClanDetails.tabClanMessages.scrollView", "PopupClanMessageItem" },
        { "PopupClanController.panelClanDetails.tabClanWorker.scrollView", "PopupClanShopItem" },
    };

    /// <summary>The script that the scene's object of a field carries, by "Screen.field", where
    /// the screen reaches it by another type than the field's (a GameObject field, a base class);
    /// "Child/Script" where it is on a child of that object, found among its children.</summary>
    public static readonly Dictionary<string, string> SceneScripts = new Dictionary<string, string>
    {
        { "MysticMenuController.GroupHkUpgrade", "MysticRerollItemController" },
        { "MysticMenuController.GroupRemakeHKMP", "MysticRemakeHKMPController" },
        { "SuKienManager.NapXuNhanQuaMenu", "NapXuNhanQuaManager" },
        { "SuKienManager.TieuXuNhanQuaMenu", "TieuXuNhanQuaManager" },
        { "SuKienManager.NapTichLuyMenu", "NapTichLuyManager" },
        { "SuKienManager.TieuphiLienServer", "TieuphiLienServerController" },
        { "SuKienManager.DoiquaNhuY", "DoiquaNhuYManager" },
        { "ViemDeMenuController.BossObjectPrefab", "ViemDeItemLevelDetail" },
        { "MatDoMenuController.ItemPrefab", "MatDoExchangeObject" },
        { "UserGuideManager.PrefapEvent", "UserGuideItemDetail" },
        { "TutorialManager.ClickMe", "TutorialClickMe" },
        { "ViemDeMenuController.Player1", "PartyFriendHelpObjectt" },
        { "ViemDeMenuController.Player2", "PartyFriendHelpObjectt" },
        { "GodTowerMenuController.UserDetailObj", "PartyFriendHelpObjectt" },
        { "SuKienManager.CongCaoMenu", "CongCaoManager" },
        { "SuKienManager.TangLongCocMenu", "TangLongCocManager" },
        { "SuKienManager.RuongThanTaiMenu", "RuongThanTaiManager" },
        { "SuKienManager.ChiecNonKyDieuMenu", "ChiecNonKyDieuManager" },
        { "SuKienManager.BachBaoRuongMenu", "BachBaoRuongManager" },
        { "SuKienManager.MultiEventMenu", "MultiEventManager" },
        { "SuKienManager.MuaChungMenu", "MuaChungManager" },
        { "SuKienManager.TrungThuMenu", "EventTrungThuController" },
        { "SuKienManager.Trungthu2018", "Trungthu2018Manager" },
        { "Trungthu2018Manager.objectBuocHientai", "Trungthu2018CurrentStep" },
        { "Trungthu2018Manager.objectBuocKetiep", "Trungthu2018NextStep" },
        { "SuKienManager.GoldenPigMenu", "SanHeoVangManager" },
        { "TaiKhoanControls.btnBaovetaikhoan", "Lock/UI2DSprite" },
    };

    /// <summary>Gives the objects of a component's fields the scripts that SceneScripts names.</summary>
    static void AddScripts(Component added)
    {
        foreach (var (key, holder, field) in Fields(added))
        {
            string script;
            var target = field.GetValue(holder) as UnityEngine.Object;
            if (target == null || !SceneScripts.TryGetValue(key, out script)) continue;
            string[] steps = script.Split('/');
            GameObject on = steps.Length > 1 ? ObjectOf(target).transform.Find(steps[0]).gameObject : ObjectOf(target);
            Type type = Game.GetType(steps.Last()) ?? typeof(UIWidget).Assembly.GetType(steps.Last(), true);
            if (on.GetComponents<Component>().All(c => !type.IsInstanceOfType(c))) on.AddComponent(type);
            // A menu starts hidden, as in the scene, unless it hides itself when it starts.
            if (EngineLoop.HiddenAtStart(type) && type.GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly) == null) on.SetActive(false);
        }
    }

    /// <summary>The scene's references between objects, by "Screen.field": the name of the
    /// sibling of the screen's object that the field holds, or a scene path (one with '/').</summary>
    static readonly Dictionary<string, string> SceneLinks = new Dictionary<string, string>
    {
        { "Trungthu2018CurrentStep.buocKetiep", "objectBuocKetiep" },
        { "Trungthu2018NextStep.buocHientai", "objectBuocHientai" },
        { "NewbieTutorial.BtnSlotWeapon", "HomeMenuController/CharacterMenuObj/WEAPON" },
    };

    /// <summary>The numbers that the scene gives a field of each object of a list, in the list's
    /// order, by "Screen.list.field": the group that a row's button passes back to its screen.</summary>
    static readonly Dictionary<string, int[]> SceneNumbers = new Dictionary<string, int[]>
    {
        { "PhongLangDoManager.ListGroup.Group", new[] { 1, 2 } },
        { "TongKimMainMenu.ListGroup.Group", new[] { 0, 1 } },
    };

    /// <summary>Sets the numbers that SceneNumbers names on the objects of a list.</summary>
    static void Number(Component added)
    {
        foreach (var (key, holder, field) in Fields(added))
            foreach (var numbers in SceneNumbers.Where(n => n.Key.StartsWith(key + ".")))
            {
                var list = (System.Collections.IList)field.GetValue(holder);
                for (int i = 0; i < numbers.Value.Length; i++)
                    list[i].GetType().GetField(numbers.Key.Substring(key.Length + 1)).SetValue(list[i], numbers.Value[i]);
            }
    }

    /// <summary>The sprite that the scene gives the object of a field, by "Screen.field", or a
    /// child of it, by "Screen.field/child", where a screen reads it.</summary>
    static readonly Dictionary<string, string> SceneSprites = new Dictionary<string, string>
    {
        { "Trungthu2018CurrentStep.btnThuchien", "btn_active" },
        { "PopupVlpItem.borderEffect", "border_set_01" },
        // The clan emblem preview: its pattern, background and border, in that order.
        { "PopupClanController.panelCreateClan.avatarPreview/Icon", "icon_guild_2_01" },
        { "PopupClanController.panelCreateClan.avatarPreview/Background", "icon_guild_1_01" },
        { "PopupClanController.panelCreateClan.avatarPreview/Border", "icon_guild_0_01" },
    };

    /// <summary>The frame that the scene puts around the object of a field, by "Screen.field":
    /// the name of an object between it and its parent, which a screen hides and shows; where the
    /// screen has a field of that name (a popup's container), that field's object.</summary>
    static readonly Dictionary<string, string> SceneFrames = new Dictionary<string, string>
    {
        { "PopupClanController.panelClanDetails.tabClanTower.ImageBoss", "BossFrame" },
        { "PopupGiftcode.btnClose", "rootContainer" },
        { "PopupGiftcode.btnEnter", "rootContainer" },
        { "PopupGiftcode.inpCode", "rootContainer" },
        { "PopupGiftcode.lblWrongMsg", "rootContainer" },
    };

    /// <summary>The toggles of the scene and the handlers it binds, by the object: "Screen.field"
    /// (each object of a list field), or "Screen.field/child" for an object under it. The toggle's
    /// group (0: none) and whether it starts on; then, where the scene binds one, the list that
    /// runs the handler ("onClick" of its UIButton or "onChange" of its UIToggle) and the screen's
    /// method, given the object where it takes one. An "onClick" of group 0 is a plain button's.</summary>
    static readonly (string key, int group, bool on, string list, string method)[] SceneToggles =
    {
        ("PopupTLCManager.TgDoiThuong", 0, false, "onChange", "OnGroupChangeValue"),
        ("KinhMachMenuController.KmTypePrefab", 1, false, "onClick", "OnClickBtnKmType"),
        ("PopupUpgradeItemController.TabThuyTinh/0", 5032, true, "onClick", "OnBtnGroupThuyTinhClick"),
        ("PopupUpgradeItemController.TabThuyTinh/1", 5032, false, "onClick", "OnBtnGroupThuyTinhClick"),
        ("PopupUpgradeItemController.TabThuyTinh/2", 5032, false, "onClick", "OnBtnGroupThuyTinhClick"),
        ("TongKimMainGroupDetail.BtnJoin", 0, false, "onClick", "OnBtnJoinGroupClick"),
        ("PhongLangDoGroupDetail.BtnThamGia", 0, false, "onClick", "OnBtnJoinClick"),
        ("PopupClanController.panelClanDetails.tabButtons", 2, false, null, null),
        ("OneTwoThreeMenuController.ListToggleBet", 3, false, null, null),
        ("OneTwoThreeMenuController.List123", 4, false, null, null),
        ("PopupBossFightingController.ScoreTab", 5, false, null, null),
        ("PopupBossFightingController.StealTab", 5, false, "onClick", "OnClickBtnSteal"),
        ("PopupClanLinearList.buttonPrev", 0, false, "onClick", "Previous"),
        ("PopupClanLinearList.buttonNext", 0, false, "onClick", "Next"),
    };

    /// <summary>Sets the fields that SceneLinks and SceneSprites name, the frames of SceneFrames
    /// and the toggles of SceneToggles.</summary>
    static void Link(Component added)
    {
        foreach (var (key, holder, field) in Fields(added))
        {
            string value;
            if (SceneLinks.TryGetValue(key, out value))
                field.SetValue(holder, value.Contains("/") ? EngineLoop.Find(value) : added.transform.parent.Find(value).gameObject);
            var target = field.GetValue(holder) as UnityEngine.Object;
            if (target != null)
                foreach (var sprite in SceneSprites.Where(s => s.Key == key || s.Key.StartsWith(key + "/")))
                    (sprite.Key == key ? ObjectOf(target).transform : ObjectOf(target).transform.Find(sprite.Key.Substring(key.Length + 1))).GetComponent<UISprite>().spriteName = sprite.Value;
            if (target != null && SceneFrames.TryGetValue(key, out value))
            {
                var own = holder.GetType().GetField(value)?.GetValue(holder) as UnityEngine.Object;
                Transform frame = own != null ? ObjectOf(own).transform : new GameObject(value).transform, framed = ObjectOf(target).transform;
                if (own == null) frame.SetParent(framed.parent, false);
                framed.SetParent(frame, false);
            }
            foreach (var t in SceneToggles)
            {
                if (t.key != key && !t.key.StartsWith(key + "/")) continue;
                var objects = field.GetValue(holder) as System.Collections.IList ?? new[] { target };
                foreach (UnityEngine.Object o in objects)
                {
                    GameObject go = t.key == key ? ObjectOf(o) : ObjectOf(o).transform.Find(t.key.Substring(key.Length + 1)).gameObject;
                    // A button's onClick with group 0 is a plain button's: it has no toggle.
                    UIToggle toggle = t.list == "onClick" && t.group == 0 ? null : go.GetComponent<UIToggle>();
                    if (toggle != null) { toggle.group = t.group; toggle.value = t.on; }
                    if (t.method == null) continue;
                    var given = added.GetType().GetMethod(t.method).GetParameters().Length > 0 ? new UnityEngine.Object[] { go } : new UnityEngine.Object[0];
                    (t.list == "onChange" ? toggle.onChange : go.GetComponent<UIButton>().onClick).Add(new EventDelegate((MonoBehaviour)added, t.method, given));
                }
            }
        }
    }

    /// <summary>The fields that the tables name, by key: "Screen.field", "Screen.nested.field"
    /// through the [Serializable] classes of the game that it holds, and, for a component on the
    /// object of a field of its parent's screen, also "Parent.object.field" (as ScrollRows names a
    /// list: "Parent.object" is the object's name).</summary>
    static IEnumerable<(string key, object holder, FieldInfo field)> Fields(Component added)
    {
        var owners = new List<string> { added.GetType().Name };
        if (added.transform.parent != null)
            owners.AddRange(added.transform.parent.GetComponents<Component>().Select(o => o.GetType().Name + "." + added.gameObject.name));
        return owners.SelectMany(owner => Fields(added, owner, 0)).ToList();
    }

    static IEnumerable<(string key, object holder, FieldInfo field)> Fields(object holder, string prefix, int nesting)
    {
        foreach (FieldInfo field in holder.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            yield return (prefix + "." + field.Name, holder, field);
            object value = field.GetValue(holder);
            if (nesting < 3 && value != null && field.FieldType.Assembly == Game && field.FieldType.IsClass
                && field.FieldType.IsDefined(typeof(SerializableAttribute), false) && !(value is UnityEngine.Object))
                foreach (var inner in Fields(value, prefix + "." + field.Name, nesting + 1)) yield return inner;
        }
    }

    /// <summary>The names the scene gives the objects of a field, where a screen finds them by
    /// name, by "Screen.field": for a list or array, the names in order (it holds that many), first
    /// among their siblings; for a single object, its name (it comes first among its siblings),
    /// then the names of its children.</summary>
    public static readonly Dictionary<string, string[]> SceneLists = new Dictionary<string, string[]>
    {
        { "CashShopMenuController.BtnTabSpecial", new[] { "BtnSpecial" } },
        { "CashShopMenuController.BtnTabVip", new[] { "BtnVIP" } },
        { "ThoRenController.listTabMenu", new[] { "BtnPhanGiai", "BtnRenTrangBi", "BtnPhanGiaiBK", "BtnRenTrangBiBK" } },
        { "ThoRenController.listRenBkMaterial", new[] { "Material1", "Material2" } },
        { "HuyenTinhMenuController.listTab", new[] { "0", "1", "2" } },
        { "HuyenTinhMenuController.listGroup", new[] { "GroupCheTao", "GroupKhamNam", "GroupNangCap" } },
        { "DoanChuGameController.listBtnAnswer", new[] { "0" } },
        { "DoanChuGameController.listFormAnswer", new[] { "0" } },
        { "OneTwoThreeMenuController.ListToggleBet", new[] { "Bet1", "Bet2", "Bet3" } },
        { "OneTwoThreeMenuController.List123", new[] { "Dam", "La", "Keo" } },
        { "TuongPhungMenuController.listQuestObj", new[] { "Quest1", "Quest2", "Quest3" } },
        { "DaTauQuestMenuController.listSelectReward", new[] { "0", "1", "2" } },
        { "TongKimMainMenu.ListGroup", new[] { "Group1", "Group2" } },
        { "PhongLangDoManager.ListGroup", new[] { "Group1", "Group2" } },
        { "VanTieuMenuController.listXe", new[] { "1", "2", "3", "4", "5" } },
        { "VanTieuMenuController.listButton", new[] { "Button1", "Button2", "Button3" } },
        { "VanTieuMenuController.listXeCuopTieu", new[] { "XeCuopTieu" } },
        { "SkillMenuController.listSkillEquipObj", new[] { "SkillSlot1", "SkillSlot2", "SkillSlot3", "SkillSlot4" } },
        { "SkillMenuController.SkillPassive", new[] { "Passive" } },
        { "SkillMenuController.SkillPassive120", new[] { "Passive120" } },
        { "PopupUpgradeMatTich120Controller.listMatTichCuongHoa", new[] { "0" } },
        { "CharacterMenuController.listCharacterSlot", new[] { "WEAPON", "HELM", "ARMOR", "GLOVE", "BELT", "BOOTS", "MOUNT", "NECKLACE", "JEWELRY", "RINGTOP", "RINGBOTTOM" } },
        { "TKCPopupController.listTab", new[] { "TabBook" } },
        { "TKCPopupController.listSingleBook", new[] { "SingleBook" } },
        { "TKCPopupController.listTabUpgrade", new[] { "TabUpgrade" } },
        { "TKCPopupController.listUpgradeBook", new[] { "UpgradeBook" } },
        { "PopupChangeClassController.listBtnClass", new[] { "ThieuLam", "CaiBang", "NgaMy", "DuongMon", "VoDang", "ThienVuong", "ThienNhan", "ThuyYen", "NguDoc", "ConLon" } },
        { "NapXuNhanQuaItemRewardDetail.ListItem", new[] { "Item1", "Item2", "Item3" } },
        { "NapXuNhanQuaItemRewardDetail.ListItemName", new[] { "Name1", "Name2", "Name3" } },
        { "DoiquaNhuYItemDetail.ListItemRequire", new[] { "Require1", "Require2" } },
        { "MultiEventItemDetail.ListItemRequire", new[] { "Require1", "Require2" } },
        { "BachBaoRuongManager.ListItemRandomReward", new[] { "Box1", "Box2", "Box3", "Box4" } },
        { "BachBaoRuongManager.ListLineStars", new[] { "Star1", "Star2", "Star3", "Star4", "Star5", "Star6" } },
        { "BachBaoRuongManager.ListBtnKeyUse", new[] { "0", "1", "2" } },
        { "PopupMultiEventManager.ListRankObj", new[] { "0", "1", "2" } },
        { "PopupPaymentCardAppotaController.listVendor", new[] { "Viettel", "Mobi", "Vina" } },
        { "MysticRerollItemController.listSlotItem", new[] { "0", "1", "2", "3", "4" } },
        { "MysticRemakeHKMPController.listSlotItem", new[] { "0", "1", "2", "3", "4" } },
        { "MysticRemakeHKMPController.listSlotMaterial", new[] { "Material" } },
        { "PopupVlpFilter.btnDefault", new[] { "btnDefault" } },
        { "PopupVlpItem.borderEffect.mAtlas", new[] { "border_set_01", "border_set_02", "border_set_03" } },
        { "PopupVoLamPho.btnTabs", new[] { "btnTabs0", "btnTabs1", "btnTabs2", "btnTabs3" } },
        { "FollowerMenuController.listFollowerSlot", new[] { "1", "2", "3" } },
        { "TutorialManager.listMenuTutorial", new string[0] },
        { "SuKienManager.GridBtn", new[] { "GridBtn", "01.BtnCongCao", "02.BtnTangLongCoc", "03.BtnChiecNonKyDieu", "04.BtnRuongThanTai", "05.BtnSanHeo", "06.BtnBachBaoRuong",
            "07.BtnNapXuNhanQua", "08.BtnTieuXuNhanQua", "09.BtnNapTichLuy", "10.BtnTieuphiLienServer", "11.BtnDoiquaNhuY", "12.BtnMultiEvent", "13.BtnMuaChung",
            "14.BtnMatDo", "15.BtnTrungThu", "16.BtnTrongCay", "17.BtnTrungthu2018" } },
        { "ChiecNonKyDieuManager.ListItem", new[] { "ListItem", "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11" } },
        { "PopupRuongThanTaiManager.GridItem", new[] { "GridItem", "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11",
            "12", "13", "14", "15", "16", "17", "18", "19", "20", "21", "22", "23" } },
        // The clan emblem atlas and its three lists (pattern, background, border); the join-type
        // lists page through their two labels and follow no sprite.
        { "PopupClanLinearList.itemsAtlas", new[] { "icon_guild_0_01", "icon_guild_0_02", "icon_guild_0_03",
            "icon_guild_1_01", "icon_guild_1_02", "icon_guild_1_03", "icon_guild_2_01", "icon_guild_2_02", "icon_guild_2_03" } },
        { "PopupClanController.panelChangeAvatar.linearList0.spriteItemName", new[] { "icon_guild_2_01", "icon_guild_2_02", "icon_guild_2_03" } },
        { "PopupClanController.panelChangeAvatar.linearList1.spriteItemName", new[] { "icon_guild_1_01", "icon_guild_1_02", "icon_guild_1_03" } },
        { "PopupClanController.panelChangeAvatar.linearList2.spriteItemName", new[] { "icon_guild_0_01", "icon_guild_0_02", "icon_guild_0_03" } },
        { "PopupClanGuildItem.avatarPanel.linearList0.spriteItemName", new[] { "icon_guild_2_01", "icon_guild_2_02", "icon_guild_2_03" } },
        { "PopupClanGuildItem.avatarPanel.linearList1.spriteItemName", new[] { "icon_guild_1_01", "icon_guild_1_02", "icon_guild_1_03" } },
        { "PopupClanGuildItem.avatarPanel.linearList2.spriteItemName", new[] { "icon_guild_0_01", "icon_guild_0_02", "icon_guild_0_03" } },
        { "PopupClanController.panelCreateClan.avatarPreview", new[] { "avatarPreview", "Icon", "Background", "Border" } },
        { "PopupClanController.panelCreateClan.tabGenerator.joinStyle.followerSprite", new string[0] },
        { "PopupClanController.panelCreateClan.tabGenerator.joinStyle.contentParent", new[] { "Container", "Item_00", "Item_01" } },
        { "PopupClanController.panelCreateClan.tabModifier.joinStyle.followerSprite", new string[0] },
        { "PopupClanController.panelCreateClan.tabModifier.joinStyle.contentParent", new[] { "Container", "Item_00", "Item_01" } },
        { "PopupClanController.panelClanDetails.tabClanWar.listBtnCastle", new[] { "castle_1", "castle_2", "castle_3", "castle_4", "castle_5", "castle_6", "castle_7" } },
        { "PopupClanWarResultController.listLblClan", new[] { "LblClanDef", "LblClanAtk" } },
        { "PopupClanWarResultController.listLblTower", new[] { "LblTower0", "LblTower1", "LblTower2" } },
        { "PopupClanWarResultController.listLblAtk", new[] { "LblAtk0", "LblAtk1", "LblAtk2" } },
        { "PopupClanWarResultController.listLblDef", new[] { "LblDef0", "LblDef1", "LblDef2" } },
        { "PopupFilterItem.ListBtn", new[] { "00", "01", "02" } },
        { "TradeMenuManager.FtClass", new[] { "BtnClass" } },
        { "TradeMenuManager.FtGender", new[] { "BtnGender" } },
        { "AchievementMenuController.listItemReward", new[] { "0", "1", "2", "3" } },
        { "SettingMenuController.areaGiftcode", new[] { "areaGiftcode", "Label", "BtnVoLamPho" } },
    };

    /// <summary>Names the placeholder objects of a list field as SceneLists gives them, and drops
    /// the others.</summary>
    static void NameLists(Component added)
    {
        foreach (var (key, holder, field) in Fields(added))
        {
            string[] names;
            if (!SceneLists.TryGetValue(key, out names)) continue;
            var single = field.GetValue(holder) as UnityEngine.Object;
            // A field of names holds them; an atlas, the names of its sprites; a single object
            // with no names is one the scene leaves empty.
            if (field.FieldType == typeof(string[])) { field.SetValue(holder, names); continue; }
            if (single is UIAtlas atlas) { atlas.spriteList = names.Select(n => new UISpriteData { name = n }).ToList(); continue; }
            if (single != null && names.Length == 0) { UnityEngine.Object.DestroyImmediate(ObjectOf(single)); field.SetValue(holder, null); continue; }
            if (single != null) { ObjectOf(single).name = names[0]; ObjectOf(single).transform.SetSiblingIndex(0); }
            if (single != null) foreach (string child in names.Skip(1)) ObjectOf(single).transform.Find(child);
            var list = field.GetValue(holder) as System.Collections.IList;
            if (list == null) continue;
            var kept = list.Cast<UnityEngine.Object>().ToList();
            // The scene's own objects that a list refers to stay; only the placeholders go.
            foreach (UnityEngine.Object extra in kept.Skip(names.Length))
                if (ObjectOf(extra).transform.parent != null) UnityEngine.Object.DestroyImmediate(ObjectOf(extra));
            kept = kept.Take(names.Length).ToList();
            for (int i = 0; i < kept.Count; i++)
            {
                ObjectOf(kept[i]).name = names[i];
                ObjectOf(kept[i]).transform.SetSiblingIndex(i);
            }
            if (field.FieldType.IsArray)
            {
                Array array = Array.CreateInstance(field.FieldType.GetElementType(), kept.Count);
                for (int i = 0; i < kept.Count; i++) array.SetValue(kept[i], i);
                field.SetValue(holder, array);
            }
            else
                while (list.Count > names.Length) list.RemoveAt(list.Count - 1);
        }
    }

    static GameObject ObjectOf(UnityEngine.Object o)
    {
        return o as GameObject ?? ((Component)o).gameObject;
    }

    /// <summary>Gives the row prefab of a list its row script, where ScrollRows names it: the
    /// list's placeholder object is named after the screen's field that holds it.</summary>
    static void CompletePrefab(Component added)
    {
        var scroll = added as InfiniteScroll;
        Transform parent = added.transform.parent;
        if (scroll == null || parent == null) return;
        foreach (Component owner in parent.GetComponents<Component>())
        {
            string row;
            if (ScrollRows.TryGetValue(owner.GetType().Name + "." + scroll.name, out row))
                scroll.ItemInScrollPrefab = EngineLoop.CreatePrefab(row, Game.GetType(row, true));
        }
    }

    /// <summary>The values that the start scene sets on its objects: GameManager.RunInit, the
    /// sign-in kit's panels, one badge of each kind, the home menus.</summary>
    static void Configure(GameObject root)
    {
        GameManager gameManager = root.GetComponents<GameManager>().FirstOrDefault();
        if (gameManager != null) gameManager.RunInit = true;
        SdkControls sdk = root.GetComponents<SdkControls>().FirstOrDefault();
        if (sdk != null)
            foreach (var panel in SdkPanels)
                typeof(SdkControls).GetField(panel.field).SetValue(sdk, EngineLoop.CreatePrefab(panel.field, panel.scripts));
        NotificationController badges = root.GetComponents<NotificationController>().FirstOrDefault();
        if (badges != null)
            foreach (VLNotificationType kind in Enum.GetValues(typeof(VLNotificationType)))
                if (kind != VLNotificationType.UNKNOWN)
                {
                    var alert = EngineLoop.CreateSceneChild(root, "Badge" + kind, true, typeof(NotificationAlert)).GetComponent<NotificationAlert>();
                    alert.Type = kind;
                    badges.listNotiAlert.Add(alert);
                }
        HomeMenuController home = root.GetComponents<HomeMenuController>().FirstOrDefault();
        if (home != null)
            foreach (var menu in HomeMenus)
                typeof(HomeMenuController).GetField(menu.field).SetValue(home, EngineLoop.CreateSceneChild(root, menu.field, true, Game.GetType(menu.menu, true)));
    }

    /// <summary>Puts the stand-in server's socket follow-ups on the simulated clock: each frame
    /// first sends those that are due and waits for them to arrive.</summary>
    public static void KeepClock(GameServerHost server)
    {
        server.Clock = () => Time.time;
        // Each follow-up is expected before it is sent, as the socket's thread may post it at once;
        // one that could not be sent is posted as nothing, so that no frame waits for it.
        EngineLoop.BeforeFrame = () => server.SendDue(MainThread.Expect, () => MainThread.Post(() => { }));
    }

    public void Stop()
    {
        EngineLoop.SendApplicationQuit();
    }

    /// <summary>Runs one command line and prints what changed on screen.</summary>
    public void Command(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return;
        string[] parts = line.Split(new[] { ' ' }, 2);
        string rest = parts.Length > 1 ? parts[1].Trim() : "";
        try
        {
            switch (parts[0])
            {
                case "click": Click(rest); EngineLoop.Frame(); break;
                case "call": Call(rest); EngineLoop.Frame(); break;
                case "type": Type(rest); EngineLoop.Frame(); break;
                case "wait": EngineLoop.Run(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                case "show": Show(rest); return;
                case "quit": Quit = true; return;
                default: output.WriteLine("unknown command: " + parts[0]); return;
            }
        }
        catch (Exception e)
        {
            Exception cause = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
            output.WriteLine("error: " + cause.Message);
            Debug.LogException(cause);
        }
        Changes();
        if (EngineLoop.QuitRequested) Quit = true;
    }

    static GameObject Require(string path)
    {
        GameObject go = EngineLoop.Find(path);
        if (go == null) throw new ArgumentException("no object at " + path);
        return go;
    }

    /// <summary>A tap on the object: its toggle turns on (or flips), then its button runs.</summary>
    void Click(string path)
    {
        GameObject go = Require(path);
        var toggle = (UIToggle)go.GetComponent(typeof(UIToggle));
        var button = (UIButton)go.GetComponent(typeof(UIButton));
        if (toggle == null && button == null) throw new ArgumentException("no button or toggle at " + path);
        if (toggle != null) toggle.Press();
        if (button != null) button.Press();
    }

    void Type(string rest)
    {
        string[] parts = rest.Split(new[] { ' ' }, 2);
        UIInput input = Require(parts[0]).GetComponent<UIInput>();
        if (input == null) throw new ArgumentException("no input at " + parts[0]);
        input.value = parts.Length > 1 ? parts[1] : "";
    }

    /// <summary>Calls a public method of the first active object of a type, as a button binding would.</summary>
    void Call(string rest)
    {
        string[] words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        int dot = words[0].LastIndexOf('.');
        string typeName = words[0].Substring(0, dot), methodName = words[0].Substring(dot + 1);
        Type type = Game.GetType(typeName) ?? typeof(GameObject).Assembly.GetType(typeName);
        if (type == null) throw new ArgumentException("no class " + typeName);
        Component target = EngineLoop.AllObjects().Where(go => go.activeInHierarchy)
            .Select(go => go.GetComponent(type)).FirstOrDefault(c => c != null);
        if (target == null) throw new ArgumentException("no active " + typeName);
        string[] args = words.Skip(1).ToArray();
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(m => m.Name == methodName)
            .FirstOrDefault(m => m.GetParameters().Length >= args.Length && m.GetParameters().Skip(args.Length).All(p => p.IsOptional));
        if (method == null) throw new ArgumentException("no method " + words[0] + " with " + args.Length + " arguments");
        ParameterInfo[] ps = method.GetParameters();
        var values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
            values[i] = i < args.Length ? Parse(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
        object result = method.Invoke(target, values);
        if (result is System.Collections.IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
    }

    static object Parse(string text, Type type)
    {
        if (type == typeof(string)) return text;
        if (type == typeof(GameObject)) return Require(text);
        if (type.IsEnum) return Enum.Parse(type, text, true);
        if (typeof(Component).IsAssignableFrom(type)) return Require(text).GetComponent(type);
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    void Show(string path)
    {
        foreach (UILabel label in Labels(path))
            if (label.text.Length > 0) Print(label);
    }

    /// <summary>Prints a label as one line, "path: text", its line breaks written as \n.</summary>
    void Print(UILabel label)
    {
        output.WriteLine(EngineLoop.PathOf(label.transform) + ": " + label.text.Replace("\r", "").Replace("\n", "\\n"));
    }

    /// <summary>The active labels under a path (all of them for an empty path; under the one
    /// object that a path with a "Name#2" step picks).</summary>
    static List<UILabel> Labels(string path)
    {
        var list = new List<UILabel>();
        Transform picked = path.Contains("#") ? Require(path).transform : null;
        foreach (GameObject go in EngineLoop.AllObjects())
        {
            if (!go.activeInHierarchy) continue;
            UILabel label = go.GetComponents<UILabel>().FirstOrDefault();
            if (label == null) continue;
            string p = EngineLoop.PathOf(go.transform);
            if (picked != null ? go.transform.IsChildOf(picked) : path.Length == 0 || p == path || p.StartsWith(path.TrimEnd('/') + "/")) list.Add(label);
        }
        return list;
    }

    /// <summary>Prints each active label whose text changed since the last command.</summary>
    void Changes()
    {
        foreach (UILabel label in Labels(""))
        {
            string before, text = label.text;
            if (shown.TryGetValue(label, out before) && before == text) continue;
            shown[label] = text;
            if (text.Length > 0 || before != null) Print(label);
        }
    }
}
