/*
 * Drives the game's main on-screen HUD: currency and power labels, player and follower avatars,
 * the experience bar, enemy slots, the chat and battle-log panels, and the notification dots on
 * the menu buttons. The HUD's own state lives in fields: which log panel is open, whether the
 * battle view is showing, the online-reward countdown and the boss-button timer. Update advances
 * both timers every frame. The rest reads player and game data from GameManager and pushes it into
 * NGUI widgets. InitHud should run once player data is loaded. Button handlers then open popups or
 * send requests whose success callbacks refresh the HUD.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HudController : MonoBehaviour
{
    /// <summary>
    /// Which bottom panel is open. Values start at 1, so None is 1, Chat is 2 and BattleLog is 3.
    /// </summary>
    public enum LogState
    {
        None = 1,
        Chat,
        BattleLog
    }

    /// <summary>
    /// Set in Awake, so it points at the most recently awakened instance. Other code reaches the
    /// HUD through it.
    /// </summary>
    public static HudController staticScript;
    /// <summary>
    /// Parent that RefreshBtnEvent7Day moves dismissed buttons under, taking them out of their
    /// layout grid.
    /// </summary>
    public Transform Hidden;
    public GameObject HomePanel;
    public GameObject BattlePanel;
    public GameObject BtnBattleHome;
    public List<GameObject> GroupCommon;
    public GameObject GroupThanhDo;
    public GameObject GroupBattle;
    public GameObject BtnCharacter;
    public GameObject BtnInventory;
    public GameObject BtnBsEquipment;
    public GameObject BtnBsMaterial;
    public GameObject BtnThanBi;
    public GameObject BtnSkill;
    public GameObject BtnFollower;
    public GameObject BtnFriend;
    public GameObject BtnGroup;
    public GameObject BtnOnlineReward;
    public GameObject BtnCheckIn;
    public GameObject BtnHide;
    public GameObject LblSilver;
    public GameObject LblCoin;
    public GameObject LblNganPhieu;
    public GameObject HudExp;
    public GameObject HudAvatar;
    public GameObject HudAvatarFollower;
    public GameObject HudVip;
    public GameObject HudMetaPower;
    public GameObject HudFollowerMetaPower;
    public GameObject BattleLogGroup;
    public GameObject ChatGroup;
    public GameObject BtnChat;
    public GameObject BtnBattleLog;
    public GameObject BtnPrivateSetting;
    public GameObject BtnFastFight;
    public GameObject BtnGiftCode;
    public GameObject SpriteBgReward;
    public GameObject LeftButton;
    public GameObject BtnEvent7Day;
    public GameObject BtnFirstCharge;
    public GameObject BtnAddStatsPoint;
    public GameObject BtnMonthlyPayment;
    public Transform ListButton;
    public GameObject BtnBoss;
    public GameObject BtnBossSatThu;
    /// <summary>
    /// Enemy slot widgets. Index i here shows entry i of listEnemyScript.
    /// </summary>
    public List<GameObject> listHudAliasObj;
    public List<GameObject> listHudEnemyObj;
    /// <summary>
    /// The enemy data last passed to SetHudInfoEnemyTeam. It stays null until that first call, and
    /// ClearEnemyTeam does not reset it.
    /// </summary>
    public List<HudCharacterScript> listEnemyScript;
    public GameObject BottomHudGroup;

    private string _strAnimation = "Notice";
    /// <summary>
    /// Seconds left before the online reward can be claimed. Update counts it down only while
    /// _isCountdown is set.
    /// </summary>
    private float _onlineCountdown;
    private bool _isCountdown;
    /// <summary>
    /// Seconds spent on a map before the boss button appears. _countTimeInMap is compared against
    /// it.
    /// </summary>
    private float _timeShowBoss = 150;
    private bool _needShowBoss = true;
    /// <summary>
    /// Cleared by SetActiveHudMenu(false). It gates the stat-point button and the player and
    /// follower info clicks.
    /// </summary>
    private bool _isEnableHudMenu = true;
    /// <summary>
    /// Makes the first switch to the battle view always open the battle log.
    /// </summary>
    private bool _firstClickBattle = true;
    private bool _onShowBattle;
    private float _countTimeInMap;
    public bool enableHudEnemy;
    /// <summary>
    /// Remembers whether the battle log was open when the player left the battle view, so it can
    /// reopen on return.
    /// </summary>
    private bool _enableLogBattle;
    /// <summary>
    /// Toggled by OnClickBtnHide. Its only use here is choosing the flip of the hide button's
    /// sprite.
    /// </summary>
    private bool _btnStatus = true;
    private LogState _currentLogState = LogState.None;

    private void Awake()
    {
        staticScript = this;
    }

    /// <summary>
    /// True for battle types that BattleManager treats as keeping HP. It blocks follower info and
    /// stat-point popups during such battles.
    /// </summary>
    private bool isBattleKeepHp => BattleManager.IsBattleKeepHp(BattleMapManager._typeBattle);

    /// <summary>
    /// True while the home view is showing rather than the battle view.
    /// </summary>
    public bool InMain => !_onShowBattle;

    private void Update()
    {
        // The boss timer runs only while armed. It fires once, then stays off until
        // ResetTimeShowBoss rearms it.
        if (_needShowBoss)
        {
            _countTimeInMap += Time.deltaTime;
            // Frame time accumulates here. With the default 150, the button shows on the first
            // frame after 150 seconds in the map.
            if (_countTimeInMap > _timeShowBoss)
            {
                _needShowBoss = false;
                ShowBtnBoss(true);
            }
        }
        // Counts down and rewrites the label every frame. For example, 3 seconds at a 0.02 delta
        // takes about 150 frames.
        if (_isCountdown && _onlineCountdown > 0)
        {
            _onlineCountdown -= Time.deltaTime;
            BtnOnlineReward.transform.Find("Label").GetComponent<UILabel>().text = MzConverter.TimeSpanToStringRemain2(TimeSpan.FromSeconds(_onlineCountdown));
        }
        // Runs in the same frame that the countdown crosses zero. It stops the timer, blanks the
        // label and shows the claim dot.
        if (_isCountdown && _onlineCountdown <= 0)
        {
            _isCountdown = false;
            BtnOnlineReward.transform.Find("Label").GetComponent<UILabel>().text = string.Empty;
            BtnOnlineReward.transform.Find("Noti").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The countdown is seeded from the server value before the refresh calls. SwitchLogState(None)
    /// then hides both log panels, because the state starts at None.
    /// </summary>
    public void InitHud()
    {
        _onlineCountdown = GameManager.playerUser.countdownOnlineReward;
        _isCountdown = true;
        RefreshHud();
        RefreshHudAvatarPlayer();
        RefreshHudAvatarFollower();
        RefreshExpBar();
        RefreshNotiFullInventory();
        SwitchLogState(LogState.None);
        NotificationController.staticScript.InitNotify();
        InitNotifyNewEquipment();
        // For these two payment vendors, the monthly button is hidden. The grid is repositioned
        // afterwards so the remaining buttons close the gap.
        if (ServerManager.staticScript.vendor == ServerManager.VendorPayment.GOSUCARD || ServerManager.staticScript.vendor == ServerManager.VendorPayment.APPOTA)
            BtnMonthlyPayment.SetActive(false);
        ListButton.GetComponent<UIGrid>().Reposition();

        // Without gift codes, the reward background is narrowed to 330 and shifted left to fit the
        // buttons that remain.
        if (!GameSetting.enableGiftCode)
        {
            BtnGiftCode.SetActive(false);
            SpriteBgReward.GetComponent<UISprite>().width = 330;
            SpriteBgReward.transform.localPosition = new Vector3(-70, 0, 0);
        }
    }

    public void RequestRefreshPlayerInfo()
    {
        // Runs the GET as a coroutine on this object. GetPlayerInfoSucceed is called with the
        // response body.
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlPlayerInfo, GetPlayerInfoSucceed));
    }

    private void GetPlayerInfoSucceed(string result)
    {
        // Only the "player" field is read. It replaces the whole player object, and the labels are
        // redrawn from it.
        var j = new JSONObject(result);
        GameManager.playerUser.player = MzConverter.JsonToObject<PlayerScript>(j.GetField("player").ToString());
        RefreshHud();
    }

    /// <summary>
    /// Sets the first three children of this transform active or inactive to match the argument.
    /// Any other children are untouched.
    /// </summary>
    public void SetHudVisible(bool hide = true)
    {
        transform.GetChild(0).gameObject.SetActive(hide);
        transform.GetChild(1).gameObject.SetActive(hide);
        transform.GetChild(2).gameObject.SetActive(hide);
    }

    /// <summary>
    /// Redraws the labels and badges from the current player data. The "#,0" format adds group
    /// separators, so 1234567 becomes "1,234,567" under the current culture.
    /// </summary>
    public void RefreshHud()
    {
        HudMetaPower.GetComponent<UILabel>().text = GameManager.playerUser.mainChar.numMetaPower.ToString();
        // With no follower, the follower power label keeps whatever text it last had.
        if (GameManager.playerUser.followerChar != null)
            HudFollowerMetaPower.GetComponent<UILabel>().text = GameManager.playerUser.followerChar.numMetaPower.ToString();
        HudVip.GetComponent<UISprite>().spriteName = Common.StrIconVip(GameManager.playerUser.player.vip);
        LblCoin.GetComponent<UILabel>().text = GameManager.playerUser.player.coin.ToString("#,0");
        LblSilver.GetComponent<UILabel>().text = GameManager.playerUser.player.silver.ToString("#,0");
        LblNganPhieu.GetComponent<UILabel>().text = GameManager.playerUser.player.nganphieu.ToString("#,0");
        BtnCheckIn.transform.Find("Noti").gameObject.SetActive(!GameManager.playerUser.isCheckInToday);
        RefreshNotifySkill();
        BtnCharacter.transform.GetChild(0).gameObject.SetActive(NotificationController.staticScript.needNotifyCharacterHud);
        BtnFollower.transform.GetChild(0).gameObject.SetActive(NotificationController.staticScript.needNotifyFollowerHud);
        // The stat-point button needs unspent points and an enabled HUD menu.
        // SetActiveHudMenu(false) also hides it directly.
        BtnAddStatsPoint.SetActive(GameManager.playerUser.mainChar.stat_point > 0 && _isEnableHudMenu);
    }

    /// <summary>
    /// The bar shows exp toward the next level's entry in the exps table.
    /// </summary>
    public void RefreshExpBar()
    {
        int charLv = GameManager.playerUser.mainChar.level;
        // The index is clamped to the table. With 100 entries, level 5 reads exps[6], and level 99
        // or higher reads exps[99].
        int expNeedToUp = Mathf.Clamp(charLv + 1, 0, GameManager.gameData.exps.Count - 1);
        // The float cast keeps the division fractional. For example, 50 exp against 200 gives
        // 0.25.
        HudExp.GetComponent<UISlider>().value = GameManager.playerUser.mainChar.exp / (float)GameManager.gameData.exps[expNeedToUp];
    }

    /// <summary>
    /// Fills the player avatar from mainChar. When a script is passed in, its maxHp is kept;
    /// otherwise maxHp comes from TotalHealth. HP and mana are always shown as full.
    /// </summary>
    public void RefreshHudAvatarPlayer(HudCharacterScript player = null)
    {
        if (player == null)
        {
            player = new HudCharacterScript();
            player.maxHp = Mathf.RoundToInt(GameManager.playerUser.mainChar.TotalHealth);
        }
        player.currHp = player.maxHp;
        player.currMana = Mathf.RoundToInt(GameManager.playerUser.mainChar.TotalMana);
        player.maxMana = Mathf.RoundToInt(GameManager.playerUser.mainChar.TotalMana);
        player.name = GameManager.playerUser.player.name;
        player.level = GameManager.playerUser.mainChar.level;
        player.code = GameManager.playerUser.mainChar.characterData.code;
        player.strength = GameManager.playerUser.mainChar.strength;

        HudAvatar.GetComponent<HudCharacterInfo>().SetInfo(player);
    }

    public void SetHudAvatarPlayer(HudCharacterScript player)
    {
        HudAvatar.GetComponent<HudCharacterInfo>().SetInfo(player);
    }

    public void RefreshHudAvatarFollower(HudCharacterScript player = null)
    {
        if (GameManager.playerUser.followerChar != null || BattleMapManager._typeBattle == TypeBattle.ToDoi)
        {
            HudAvatarFollower.SetActive(true);
            CharacterScript follower = new CharacterScript();
            if (BattleMapManager._typeBattle == TypeBattle.ToDoi)
            {
                follower = GameManager.partyUser.characters[0];
                follower.name = GameManager.partyUser.player.name;
            }
            else
            {
                follower = GameManager.playerUser.followerChar;
            }
            // As with the player avatar, a script passed by the caller keeps its maxHp and
            // maxMana. Current HP is reset to maxHp and current mana to full.
            if (player == null)
            {
                player = new HudCharacterScript();
                player.maxHp = Mathf.RoundToInt(follower.TotalHealth);
                player.maxMana = Mathf.RoundToInt(follower.TotalMana);
            }
            player.currHp = player.maxHp;
            player.currMana = Mathf.RoundToInt(follower.TotalMana);
            // Characters flagged isOtherPlayer show their own name; others show the name from
            // their character data.
            player.name = !follower.isOtherPlayer ? follower.characterData.characterName : follower.name;
            player.level = follower.level;
            player.code = follower.characterData.code;
            // Strength here shows the follower's numMetaPower, while the player avatar uses
            // mainChar.strength.
            player.strength = follower.numMetaPower;

            HudAvatarFollower.GetComponent<HudCharacterInfo>().SetInfo(player);
        }
        else
        {
            HudAvatarFollower.SetActive(false);
        }
    }

    /// <summary>
    /// Writes battle-time data straight to the follower slot. Passing null hides the slot.
    /// </summary>
    public void SetHudAvatarFollower(HudCharacterScript player)
    {
        if (player == null)
        {
            HudAvatarFollower.SetActive(false);
        }
        else
        {
            HudAvatarFollower.SetActive(true);
            HudAvatarFollower.GetComponent<HudCharacterInfo>().SetInfo(player);
        }
    }

    /// <summary>
    /// Binds enemy entries to slots by index. For example, with 5 slots and 3 enemies, slots 0–2
    /// get data and 3–4 are hidden. Enemies beyond the slot count are dropped.
    /// </summary>
    public void SetHudInfoEnemyTeam(List<HudCharacterScript> listEnemy)
    {
        listEnemyScript = listEnemy;
        for (int i = 0; i < listHudEnemyObj.Count; i++)
        {
            if (i < listEnemyScript.Count)
            {
                // Filled slots become visible only when the battle view is showing and enemy HUDs
                // are enabled. Their data is still set, so SwitchToBattleView can reveal them
                // later.
                listHudEnemyObj[i].SetActive(_onShowBattle && enableHudEnemy);
                listHudEnemyObj[i].GetComponent<HudCharacterInfo>().SetInfo(listEnemy[i]);
            }
            else
            {
                listHudEnemyObj[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Needs SetHudInfoEnemyTeam to have run first, because it walks listEnemyScript.
    /// </summary>
    public void UpdateHudInfoEnemyTeam(HudCharacterScript enemy)
    {
        for (int i = 0; i < listEnemyScript.Count; i++)
        {
            // Entries are matched by id. Each match is replaced and the slot at the same index is
            // redrawn, which relies on the index alignment set up in SetHudInfoEnemyTeam.
            if (listEnemyScript[i].id.Equals(enemy.id))
            {
                listEnemyScript[i] = enemy;
                listHudEnemyObj[i].GetComponent<HudCharacterInfo>().SetInfo(enemy);
            }
        }
    }

    /// <summary>
    /// Hides every enemy slot but keeps listEnemyScript. A later SwitchToBattleView(true) can show
    /// those slots again.
    /// </summary>
    public void ClearEnemyTeam()
    {
        for (int i = 0; i < listHudEnemyObj.Count; i++)
        {
            listHudEnemyObj[i].SetActive(false);
        }
    }

    public void SetHudCommon(bool active)
    {
        for (int i = 0; i < GroupCommon.Count; i++)
        {
            GroupCommon[i].SetActive(active);
        }
    }

    public void SetBattleLog(string log)
    {
        BattleLogGroup.GetComponent<BattleLogObject>().SetBattleLog(log);
    }

    public void ShowBeginBattle(BattleLog log)
    {
        BattleLogGroup.GetComponent<BattleLogObject>().ShowBeginBattle(log);
    }

    public void ShowEndBattle(BattleLog log)
    {
        BattleLogGroup.GetComponent<BattleLogObject>().ShowEndBattle(log);
    }

    /// <summary>
    /// Flips the hide button's sprite horizontally on every other click.
    /// </summary>
    public void OnClickBtnHide()
    {
        _btnStatus = !_btnStatus;
        BtnHide.GetComponent<UISprite>().flip = _btnStatus ? UISprite.Flip.Nothing : UISprite.Flip.Horizontally;
    }

    /// <summary>
    /// The inventory counts as full when the item count reaches its size. The inventory badge and
    /// the equipment button share that test. The ThanBi and material badges are recalculated here
    /// too.
    /// </summary>
    public void RefreshNotiFullInventory()
    {
        BtnInventory.transform.GetChild(0).gameObject.SetActive(GameManager.playerUser.getNumberItemInventory >= GameManager.playerUser.inventory.size);
        BtnBsEquipment.gameObject.SetActive(GameManager.playerUser.getNumberItemInventory >= GameManager.playerUser.inventory.size);
        RefreshNotifThanBi();
        RefreshEquiementToItem();
    }

    /// <summary>
    /// Checks the first three material-combine entries from the smithy config. The material button
    /// shows if any one of them can be met.
    /// </summary>
    private void RefreshEquiementToItem()
    {
        var mCombine0 = CheckGroupEquItem(GameManager.gameData.smithy_config.id_material_combine[0], GameManager.gameData.smithy_config.quantity_material_combine[0]);
        var mCombine1 = CheckGroupEquItem(GameManager.gameData.smithy_config.id_material_combine[1], GameManager.gameData.smithy_config.quantity_material_combine[1]);
        var mCombine2 = CheckGroupEquItem(GameManager.gameData.smithy_config.id_material_combine[2], GameManager.gameData.smithy_config.quantity_material_combine[2]);
        BtnBsMaterial.gameObject.SetActive(mCombine0 || mCombine1 || mCombine2);
    }

    /// <summary>
    /// Returns false when the item code has no game data. A missing inventory stack counts as 0, so
    /// needing 5 passes only with a quantity of at least 5.
    /// </summary>
    private bool CheckGroupEquItem(string codeItem, int quantity)
    {
        var _item = GameManager.gameData.GetItemData(codeItem);
        if (_item != null)
        {
            var itemMaterial = GameManager.playerUser.GetItemByParentId(codeItem);
            var trueQuantity = 0;
            if (itemMaterial != null)
                trueQuantity = itemMaterial.quantity;
            return trueQuantity >= quantity;
        }
        return false;
    }

    /// <summary>
    /// Marks each equipment slot of the main character, then the follower, that could be improved.
    /// Flags are only ever set true here, never cleared.
    /// </summary>
    public void InitNotifyNewEquipment()
    {
        for (var i = 0; i < GameManager.playerUser.mainChar.frame.Count; i++)
        {
            // For a filled slot, the test is whether some unequipped item of the same type, with
            // higher meta_power and equippable by the character, exists.
            if (!string.IsNullOrEmpty(GameManager.playerUser.mainChar.frame[i]))
            {
                var _item = GameManager.currentUser.GetItemById(GameManager.playerUser.mainChar.frame[i]);
                if (GameManager.playerUser.listItem.Exists(x => x.itemType == _item.itemType && x.meta_power > _item.meta_power && GameManager.playerUser.mainChar.CanEquipAnItem(x) && !x.equipped))
                    NotificationController.staticScript.characterNotify[i] = true;
            }
            else if (GameManager.playerUser.listItem.Exists(x => x.itemType == (ItemScript.ItemType)Mathf.Clamp(i + 1, 1, 10) && GameManager.playerUser.mainChar.CanEquipAnItem(x) && !x.equipped))
                NotificationController.staticScript.characterNotify[i] = true;
        }

        BtnCharacter.transform.GetChild(0).gameObject.SetActive(NotificationController.staticScript.needNotifyCharacterHud);
        if (GameManager.playerUser.followerChar != null)
        {
            for (var i = 0; i < GameManager.playerUser.followerChar.frame.Count; i++)
            {
                if (!string.IsNullOrEmpty(GameManager.playerUser.followerChar.frame[i]))
                {
                    var _item = GameManager.currentUser.GetItemById(GameManager.playerUser.followerChar.frame[i]);
                    if (GameManager.playerUser.listItem.Exists(x => x.itemType == _item.itemType && x.meta_power > _item.meta_power && GameManager.playerUser.followerChar.CanEquipAnItem(x) && !x.equipped))
                        NotificationController.staticScript.followerNotify[i] = true;
                }
                else if (GameManager.playerUser.listItem.Exists(x => x.itemType == (ItemScript.ItemType)Mathf.Clamp(i + 1, 1, 10) && GameManager.playerUser.followerChar.CanEquipAnItem(x) && !x.equipped))
                    NotificationController.staticScript.followerNotify[i] = true;
            }
            BtnFollower.transform.GetChild(0).gameObject.SetActive(NotificationController.staticScript.needNotifyFollowerHud);
        }
    }

    /// <summary>
    /// Updates the flags for one newly gained item. The slot index is the item type minus one, and
    /// rings are checked against both slots 9 and 10.
    /// </summary>
    public void SetNotiNewEquipment(ItemScript item = null)
    {
        if (item != null)
        {
            if (GameManager.playerUser.mainChar.CanEquipAnItem(item))
            {
                var idx = ((int)item.itemType) - 1;
                if (item.itemType != ItemScript.ItemType.RING)
                {
                    // A slot is flagged when it is empty or the new item's meta_power is strictly
                    // higher than what it holds.
                    if (GameManager.playerUser.mainChar.listEquipItemScript[idx] != null)
                    {
                        if (item.meta_power > GameManager.playerUser.mainChar.listEquipItemScript[idx].meta_power)
                        {
                            NotificationController.staticScript.characterNotify[idx] = true;
                        }
                    }
                    else
                    {
                        NotificationController.staticScript.characterNotify[idx] = true;
                    }
                }
                else
                {
                    // A ring can go in either of the two ring slots, so each one is tested on its
                    // own.
                    idx = 9;
                    if (GameManager.playerUser.mainChar.listEquipItemScript[idx] != null)
                    {
                        if (item.meta_power > GameManager.playerUser.mainChar.listEquipItemScript[idx].meta_power)
                        {
                            NotificationController.staticScript.characterNotify[idx] = true;
                        }
                    }
                    else
                    {
                        NotificationController.staticScript.characterNotify[idx] = true;
                    }
                    idx = 10;
                    if (GameManager.playerUser.mainChar.listEquipItemScript[idx] != null)
                    {
                        if (item.meta_power > GameManager.playerUser.mainChar.listEquipItemScript[idx].meta_power)
                        {
                            NotificationController.staticScript.characterNotify[idx] = true;
                        }
                    }
                    else
                    {
                        NotificationController.staticScript.characterNotify[idx] = true;
                    }
                }
            }
        }
        // The character badge is redrawn even when item is null. The follower badge is redrawn
        // only when a follower exists and an item was given.
        BtnCharacter.transform.GetChild(0).gameObject.SetActive(NotificationController.staticScript.needNotifyCharacterHud);
        if (GameManager.playerUser.followerChar != null && item != null)
        {
            if (GameManager.playerUser.followerChar.CanEquipAnItem(item))
            {
                var idx = ((int)item.itemType) - 1;
                if (item.itemType != ItemScript.ItemType.RING)
                {
                    if (GameManager.playerUser.followerChar.listEquipItemScript[idx] != null)
                    {
                        if (item.meta_power > GameManager.playerUser.followerChar.listEquipItemScript[idx].meta_power)
                        {
                            NotificationController.staticScript.followerNotify[idx] = true;
                        }
                    }
                    else
                    {
                        NotificationController.staticScript.followerNotify[idx] = true;
                    }
                }
                else
                {
                    idx = 9;
                    if (GameManager.playerUser.followerChar.listEquipItemScript[idx] != null)
                    {
                        if (item.meta_power > GameManager.playerUser.followerChar.listEquipItemScript[idx].meta_power)
                        {
                            NotificationController.staticScript.followerNotify[idx] = true;
                        }
                    }
                    else
                    {
                        NotificationController.staticScript.followerNotify[idx] = true;
                    }
                    idx = 10;
                    if (GameManager.playerUser.followerChar.listEquipItemScript[idx] != null)
                    {
                        if (item.meta_power > GameManager.playerUser.followerChar.listEquipItemScript[idx].meta_power)
                        {
                            NotificationController.staticScript.followerNotify[idx] = true;
                        }
                    }
                    else
                    {
                        NotificationController.staticScript.followerNotify[idx] = true;
                    }
                }
            }
            BtnFollower.transform.GetChild(0).gameObject.SetActive(NotificationController.staticScript.needNotifyFollowerHud);
        }
    }

    /// <summary>
    /// Does nothing while the chat panel is open. Otherwise it always shows the dot, and shows the
    /// popup only when showNotify is set.
    /// </summary>
    public void NotifyNewChatMessage(string message, bool showNotify = true)
    {
        if (_currentLogState != LogState.Chat)
        {
            BtnChat.transform.Find("Noti").gameObject.SetActive(true);
            if (showNotify)
            {
                BtnChat.transform.Find("ChatNotify").gameObject.SetActive(true);
                // The message is wrapped in NGUI color markup.
                BtnChat.transform.Find("ChatNotify/Label").GetComponent<UILabel>().text = "[000000]" + message + "[-]";
                // The tween is reset before playing, so the fade restarts from its beginning for
                // every new message.
                BtnChat.transform.Find("ChatNotify").GetComponent<TweenAlpha>().ResetToBeginning();
                BtnChat.transform.Find("ChatNotify").GetComponent<TweenAlpha>().PlayForward();
            }
        }
    }

    /// <summary>
    /// Counts the filled skill slots among those unlocked at the current level.
    /// </summary>
    public void RefreshNotifySkill()
    {
        int countSkill = 0;
        for (var i = 0; i < SkillMenuController.UnlockSlotByLevel(GameManager.playerUser.mainChar.level); i++)
        {
            if (!string.IsNullOrEmpty(GameManager.playerUser.mainChar.left_frame[i]))
            {
                countSkill++;
            }

        }
        // The badge shows while any unlocked slot is empty. For example, 4 unlocked with 3 filled
        // turns it on.
        if (countSkill < SkillMenuController.UnlockSlotByLevel(GameManager.playerUser.mainChar.level))
            BtnSkill.transform.GetChild(0).gameObject.SetActive(true);
        else
            BtnSkill.transform.GetChild(0).gameObject.SetActive(false);
    }

    public void OnClickRewardOnline()
    {
        // Clicks during the countdown are ignored. A request is sent only once the timer has
        // reached zero.
        if (_onlineCountdown <= 0)
        {
            StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlRewardOnline, GetRewardOnlineSucceed));
        }
    }

    /// <summary>
    /// Adds the reward locally and restarts the countdown from the server's duration. It then shows
    /// the reward popup and hides the claim dot.
    /// </summary>
    private void GetRewardOnlineSucceed(string result)
    {
        var data = MzConverter.JsonToObject<OnlineRewardData>(result);
        GameManager.playerUser.AddReward(data.reward);
        _onlineCountdown = data.duration;
        _isCountdown = true;
        PopupMenuController.staticScript.PopupReward.ShowPopup(data.reward);
        BtnOnlineReward.transform.Find("Noti").gameObject.SetActive(false);
    }

    /// <summary>
    /// Choosing the panel that is already open closes it. For example, clicking Chat while in Chat
    /// switches to None. Choosing None always goes to None.
    /// </summary>
    private void SwitchLogState(LogState state)
    {
        if (_currentLogState == state && _currentLogState != LogState.None)
            state = LogState.None;
        switch (state)
        {
            case LogState.None:
                _currentLogState = LogState.None;
                BattleLogGroup.SetActive(false);
                ChatGroup.SetActive(false);
                BtnChat.GetComponent<UIButton>().normalSprite = "chat_bt_none";
                BtnBattleLog.GetComponent<UIButton>().normalSprite = "battle_bt_none";
                // None and Chat both close the battle statistic popup; BattleLog leaves it alone.
                PopupMenuController.staticScript.PopupBattleStatistic.ClosePopup();
                break;
            case LogState.Chat:
                _currentLogState = LogState.Chat;
                BattleLogGroup.SetActive(false);
                ChatGroup.SetActive(true);
                BtnChat.GetComponent<UIButton>().normalSprite = "chat_bt_active";
                BtnBattleLog.GetComponent<UIButton>().normalSprite = "battle_bt_none";
                GetComponent<ChatManager>().EnableChatMenu();
                PopupMenuController.staticScript.PopupBattleStatistic.ClosePopup();
                break;
            case LogState.BattleLog:
                _currentLogState = LogState.BattleLog;
                BattleLogGroup.SetActive(true);
                ChatGroup.SetActive(false);
                BtnChat.GetComponent<UIButton>().normalSprite = "chat_bt_none";
                BtnBattleLog.GetComponent<UIButton>().normalSprite = "battle_bt_active";
                // Each time the battle log opens, it loads the current map's name, resets its
                // scroll position and updates its collider.
                BattleLogGroup.GetComponent<BattleLogObject>().LoadMapName(GameManager.gameData.GetMapData(GameManager.playerUser.userMapInfo.current_map_id).name);
                BattleLogGroup.transform.Find("BattleLogScroll").GetComponent<UIScrollView>().ResetPosition();
                BattleLogGroup.GetComponent<BattleLogObject>().UpdateColider();
                break;
        }
    }

    /// <summary>
    /// The price depends on the turns already used today. The cap is buy_fast_fighting from the
    /// vips entry that matches the player's VIP level.
    /// </summary>
    private void FastFight()
    {
        var priceFastFight = GameManager.gameData.prices.fastFightingCost(GameManager.playerUser.turnFastFighting);
        var turnMax = GameManager.gameData.vips.Find(x => x.vip == GameManager.playerUser.player.vip).buy_fast_fighting;
        // Once the used turns reach the cap, only the max-per-day message is shown. If coin is
        // short, CheckingEnoughCoin decides what happens and no request is sent.
        if (GameManager.playerUser.turnFastFighting >= turnMax)
        {
            SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.MaxPerDay);
        }
        else if (HomeMenuController.staticScript.CheckingEnoughCoin(priceFastFight))
        {
            // The confirmation text is built from colored format arguments: the price, the VIP
            // level and the turns used against the cap.
            var txt = string.Format(GameText.FastFightMessage, "[00ff00]2[-]", "[ffff00]" + priceFastFight + " " + GameText.LBL_COIN + "[-]", "[ffff00]VIP" + GameManager.playerUser.player.vip + "[-]", "[00ff00]" + GameManager.playerUser.turnFastFighting + "/" + turnMax + "[-]");

            SystemManager.staticScript.ConfirmMessage.ShowMessage(txt, () =>
            {
                // The request is sent only if the player confirms the dialog.
                StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlFastFighting, FastFightSucceed));
            });
        }
    }

    /// <summary>
    /// Adds the reward and shows the battle report only when at least one battle was fought. It
    /// then bumps the local turn count and refreshes the HUD and fast-fight notice.
    /// </summary>
    private void FastFightSucceed(string result)
    {
        var report = MzConverter.JsonToObject<BattleReport>(result);
        GameManager.playerUser.AddReward(report.reward);
        if (report.battle_total > 0)
        {
            PopupMenuController.staticScript.PopupDetailMessage.ShowBattleReport(report, false);
        }
        SystemManager.staticScript.DialogMessage.ShowCoinChangeMessage(report.reward.coin_change);
        GameManager.playerUser.turnFastFighting++;
        RefreshHud();
        RefreshTurnFastFight();

    }
    /// <summary>
    /// The chat dot is cleared even when this click closes a chat panel that was already open.
    /// </summary>
    public void OnClickBtnChatGroup()
    {
        SwitchLogState(LogState.Chat);
        BtnChat.transform.Find("Noti").gameObject.SetActive(false);
    }
    public void OnClickBtnBattlelogGroup()
    {
        SwitchLogState(LogState.BattleLog);
    }

    public void OnClickBtnCloseLog()
    {
        SwitchLogState(LogState.None);
    }
    /// <summary>
    /// Swaps between the home and battle views. The inactive panel is parked at x=5000 and the
    /// active one at the origin. The sound state and button sprite follow the view.
    /// </summary>
    public void SwitchToBattleView(bool showBattle)
    {
        if (showBattle)
        {
            _onShowBattle = showBattle;
            BtnBattleHome.GetComponent<UIButton>().normalSprite = "bt_thanhdo_active";
            BtnBattleHome.transform.GetChild(0).gameObject.SetActive(false);
            GroupThanhDo.SetActive(false);
            GroupBattle.SetActive(true);
            BattlePanel.transform.localPosition = new Vector3(0, 0);
            HomePanel.transform.localPosition = new Vector3(5000, 0);
            SoundManager.staticScript.StatusApp = SoundManager.SttApp.Battle;
            if (listEnemyScript != null)
            {
                // An enemy slot is shown only if both lists have an entry at that index and enemy
                // HUDs are enabled.
                for (var i = 0; i < listEnemyScript.Count && i < listHudEnemyObj.Count; i++)
                {
                    listHudEnemyObj[i].SetActive(enableHudEnemy);
                }
            }
            // The first entry into battle always opens the battle log. Later entries reopen it
            // only if it was open when the player last left.
            if (_firstClickBattle)
            {
                _firstClickBattle = false;
                SwitchLogState(LogState.BattleLog);
            }
            else if (_enableLogBattle)
                SwitchLogState(LogState.BattleLog);
            RefreshTurnFastFight();
        }
        else
        {
            _onShowBattle = showBattle;
            BtnBattleHome.GetComponent<UIButton>().normalSprite = "bt_chiendau_active";
            BtnBattleHome.transform.GetChild(0).gameObject.SetActive(true);
            GroupThanhDo.SetActive(true);
            GroupBattle.SetActive(false);
            BattlePanel.transform.localPosition = new Vector3(5000, 0);
            HomePanel.transform.localPosition = new Vector3(0, 0);
            SoundManager.staticScript.StatusApp = SoundManager.SttApp.Main;
            if (listEnemyScript != null)
            {
                for (var i = 0; i < listHudEnemyObj.Count; i++)
                {
                    listHudEnemyObj[i].SetActive(false);
                }
            }
            // Records whether the battle log was open, then closes it so it does not show over the
            // home view.
            _enableLogBattle = _currentLogState == LogState.BattleLog;
            if (_currentLogState == LogState.BattleLog)
                SwitchLogState(LogState.None);
            BattleManager.StaticScript.CloseBattleImportant();
        }
    }

    /// <summary>
    /// If an important battle is showing, BattleManager handles the click first. It toggles the
    /// view through OnCallBackWhenClickOk.
    /// </summary>
    public void OnClickBtnBattleHome()
    {
        if (_onShowBattle && BattleManager.IsShowBattleImportant)
        {
            BattleManager.StaticScript.OnBtnNextBattleClick(OnCallBackWhenClickOk);
        }
        else
        {
            SwitchToBattleView(!_onShowBattle);
        }
    }

    private void OnCallBackWhenClickOk(object sender, object data)
    {
        SwitchToBattleView(!_onShowBattle);
    }

    /// <summary>
    /// Reports the remaining fast-fight turns. For example, a cap of 10 with 3 used sends 7.
    /// </summary>
    private void RefreshTurnFastFight()
    {
        var turnMAx = GameManager.gameData.vips.Find(x => x.vip == GameManager.playerUser.player.vip).buy_fast_fighting;
        var turnRemain = turnMAx - GameManager.playerUser.turnFastFighting;
        NotificationController.staticScript.SetNotif(VLNotificationType.FAST_FIGHT, turnRemain);
    }

    /// <summary>
    /// Lights the ThanBi badge when any item type can be made from the three smithy materials held.
    /// </summary>
    private void RefreshNotifThanBi()
    {
        var listParentIdMaterial = new List<string>
        {
            GameManager.gameData.smithy_config.manhhoangkim_id,
            GameManager.gameData.smithy_config.bipho_id,
            GameManager.gameData.smithy_config.thanbikhoangthach_id
        };

        var isCanCreate = false;
        // Walks item types 1 to 10, skips MOUNT, and stops at the first type that qualifies.
        for (var i = 0; i < 10; i++)
        {
            var itemInventory = new MysticItem
            {
                itemType = (ItemScript.ItemType)(i + 1),
                listParentIdMaterial = listParentIdMaterial
            };
            if (itemInventory.itemType == ItemScript.ItemType.MOUNT)
            {
                continue;
            }
            var listNumMaterialRequire = GameManager.gameData.smithy_config.thanbi_material_require.GetMaterialRequire((ItemScript.ItemType)(i + 1));
            var listQuanityMaterial = new List<int>();

            for (var j = 0; j < 3; j++)
            {
                var materialItem = GameManager.playerUser.GetItemByParentId(itemInventory.listParentIdMaterial[j]);
                listQuanityMaterial.Add(materialItem != null ? materialItem.quantity : 0);
            }
            // Each of the three held quantities must be strictly greater than its requirement.
            if (listQuanityMaterial[0] > listNumMaterialRequire[0] && listQuanityMaterial[1] > listNumMaterialRequire[1] && listQuanityMaterial[2] > listNumMaterialRequire[2])
            {
                isCanCreate = true;
                break;
            }
        }
        BtnThanBi.transform.GetChild(0).gameObject.SetActive(isCanCreate);
    }

    public void OnClickBtnFastFight()
    {
        FastFight();
    }

    public void OnClickBtnPrivateSetting()
    {
        PopupMenuController.staticScript.PopupPrivateSetting.ShowPopup();
    }

    public void OnClickViewPlayerInfo()
    {
        if (_isEnableHudMenu)
            PopupMenuController.staticScript.PopupPlayerInfo.ShowPopup();
    }

    public void OnClickViewFollowerInfo()
    {
        if (_isEnableHudMenu && !isBattleKeepHp)
        {
            if (BattleMapManager._typeBattle != TypeBattle.ToDoi)
                HomeMenuController.staticScript.ViewInfoFollower();
            else
                HomeMenuController.staticScript.ShowPartyUserInfo();
        }
    }

    /// <summary>
    /// Shares the VIP popup with OnClickBtnBuyNganPhieu. The second argument, false here and true
    /// there, is the only difference between them.
    /// </summary>
    public void OnClickNapKnb()
    {
        PopupMenuController.staticScript.PopupVip.ShowPopup(0, false);
    }

    public void OnClickBtnBuySilver()
    {
        PopupMenuController.staticScript.PopupBuySilver.ShowPopup();
    }

    public void OnClickBtnBuyNganPhieu()
    {
        PopupMenuController.staticScript.PopupVip.ShowPopup(0, true);
    }
    public void OnClickBtnStatistic()
    {
        PopupMenuController.staticScript.PopupBattleStatistic.ShowPopup();
    }

    /// <summary>
    /// Ignored without unspent points or during keep-HP battles.
    /// </summary>
    public void OnClickAddStatsPoint()
    {
        if (GameManager.playerUser.mainChar.stat_point > 0 && !isBattleKeepHp)
            PopupMenuController.staticScript.PopupCharacterDetail.ShowDetailCharacter(GameManager.playerUser.mainChar, true);
    }
    /// <summary>
    /// Holds the item between ShareAnItem and ConfirmShareAnItem, so the form must be opened
    /// through ShareAnItem first.
    /// </summary>
    private ItemScript _tmpItem;
    public void ShareAnItem(ItemScript item)
    {
        _tmpItem = item;
        SystemManager.staticScript.InputForm.ShowForm(ConfirmShareAnItem, GameText.LBL_SHARE);
    }
    /// <summary>
    /// Posts the stored item's id together with the text the player typed.
    /// </summary>
    public void ConfirmShareAnItem(string message)
    {
        var j = new JSONObject();
        j.AddField("item_id", _tmpItem.id);
        j.AddField("message", message);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlShareItem, j.ToString(), ShareAnItemSuccess));

    }

    private void ShareAnItemSuccess(string result)
    {
        SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MES_SHARESUCCESS);
    }

    /// <summary>
    /// The event button shows while day_event_newbie is 10 or less. The first-charge button shows
    /// until turn_payment rises above 0.
    /// </summary>
    public void RefreshBtnEvent7Day()
    {
        var isActiveEvent7Day = GameManager.playerUser.day_event_newbie <= 10;
        BtnEvent7Day.SetActive(isActiveEvent7Day);
        if (!isActiveEvent7Day)
        {
            // A dismissed button is moved under Hidden before LeftButton's grid is repositioned.
            // Nothing in this method moves it back.
            BtnEvent7Day.transform.parent = Hidden;
        }

        var isActiveFirstCharge = GameManager.playerUser.turn_payment <= 0;
        BtnFirstCharge.SetActive(isActiveFirstCharge);
        if (!isActiveFirstCharge)
        {
            BtnFirstCharge.transform.parent = Hidden;
        }

        LeftButton.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Showing needs no important battle on screen and the assassin boss button inactive. If no map
    /// matches the current map id, the button is left as it was.
    /// </summary>
    private void ShowBtnBoss(bool isActive)
    {
        if (isActive && !BattleManager.IsShowBattleImportant && !BtnBossSatThu.activeSelf)
        {
            var map = GameManager.gameData.maps.Find(x => x.id.Equals(GameManager.playerUser.userMapInfo.current_map_id));
            if (map != null)
            {
                BtnBoss.SetActive(true);
                // The avatar sprite name is "avatar_" followed by the code of the character behind
                // the map's boss mob. The label shows the remaining boss turns.
                var characterData = GameManager.gameData.GetCharacterData(GameManager.gameData.GetMobById(map.boss_id).parent_id);
                AtlasManager.LoadSprite(BtnBoss.transform.Find("Avatar").gameObject, "avatar_" + characterData.code);
                BtnBoss.transform.Find("Label").GetComponent<UILabel>().text = string.Format("{0}: {1}", GameText.LBL_TURN, GameManager.playerUser.player.turn_boss);
            }
        }
        else
        {
            BtnBoss.SetActive(false);
        }
    }

    /// <summary>
    /// Rearms the timer so the button reappears only after another full _timeShowBoss seconds in
    /// the map. It also hides the button now.
    /// </summary>
    public void ResetTimeShowBoss()
    {
        _needShowBoss = true;
        _countTimeInMap = 0;
        ShowBtnBoss(false);
    }

    public void RefreshTurnBoss()
    {
        BtnBoss.transform.Find("Label").GetComponent<UILabel>().text = string.Format("{0}: {1}", GameText.LBL_TURN, GameManager.playerUser.player.turn_boss);
    }

    /// <summary>
    /// With turns left, it asks for confirmation naming the current map and calls FightBoss on
    /// confirm. Otherwise it only shows the out-of-turns message.
    /// </summary>
    public void OnClickQuickBoss()
    {
        if (GameManager.playerUser.player.turn_boss > 0)
        {
            var map = GameManager.gameData.maps.Find(x => x.id.Equals(GameManager.playerUser.userMapInfo.current_map_id));
            var message = string.Format(GameText.MES_CONFIRMFIGHTBOSS, map.name);
            SystemManager.staticScript.ConfirmMessage.ShowMessage(message, FightBoss);
        }
        else
        {
            SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.MES_OUTOFTURNFIGHTBOSS);
        }
    }

    /// <summary>
    /// Opens the map menu and closes the menu before starting the boss fight, then restarts the
    /// boss-button timer.
    /// </summary>
    private void FightBoss()
    {
        HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.MapMenu);
        HomeMenuController.staticScript.OnClickCloseMenu();
        MapMenuController.staticScript.FightBossCurrentMap();
        ResetTimeShowBoss();
    }

    /// <summary>
    /// Disabling hides the bottom group and the stat-point button and closes any log panel.
    /// Enabling does not bring the stat-point button back; RefreshHud does that.
    /// </summary>
    public void SetActiveHudMenu(bool active)
    {
        _isEnableHudMenu = active;
        BottomHudGroup.SetActive(active);
        if (!active)
        {
            BtnAddStatsPoint.SetActive(false);
            SwitchLogState(LogState.None);
        }
    }

    /// <summary>
    /// Shows the assassin boss button only on the assassin map. While it is active, ShowBtnBoss
    /// keeps the normal boss button hidden.
    /// </summary>
    public void CheckMapBossSatThu()
    {
        BtnBossSatThu.SetActive(GameManager.playerUser.userMapInfo.current_map_id.Equals(GameManager.AssassinMapId));
    }

    /// <summary>
    /// Does nothing off the assassin map. Otherwise it opens the assassin boss popup after the
    /// player confirms.
    /// </summary>
    public void OnClickBtnBossSatThu()
    {
        if (GameManager.playerUser.userMapInfo.current_map_id.Equals(GameManager.AssassinMapId))
        {
            var message = string.Format(GameText.ConfirmNextBattleSpecial, GameText.Title_BossSatThu, true);
            SystemManager.staticScript.ConfirmMessage.ShowMessage(message, () =>
            {
                PopupMenuController.staticScript.PopupBossSatThu.ShowPopup();
            });
        }
    }
}
