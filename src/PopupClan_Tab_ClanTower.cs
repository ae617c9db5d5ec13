/*
 * Shows a clan's towers one at a time, with buttons to move between towers, unlock a locked tower
 * and fight the boss of an active tower. ShowMe runs Init once, clears the widgets and calls
 * LoadView; the server reply is merged with the static clan_tower config by tower id, and
 * LoadCurrentTower then draws the tower at indexTower. The unlock and fight replies change
 * towerViewInfo and the selected clan in place and redraw, rather than fetching the view again.
 * towerViewInfo and indexTower are shared by every handler, so ShowMe must run before any button
 * can be used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class PopupClan_Tab_ClanTower : PopupClan_BaseTab
{
    [SerializeField]
    private UILabel LblTowerName;

    [SerializeField]
    private UILabel LblBonus;

    [SerializeField]
    private UIButton BtnNext;

    [SerializeField]
    private UIButton BtnPrev;

    [SerializeField]
    private UIButton BtnFight;

    [SerializeField]
    private UIButton BtnUnlockTower;

    [SerializeField]
    private GameObject ImageBoss;

    [SerializeField]
    private UILabel LblBossName;

    [SerializeField]
    private UILabel LblTime;

    [SerializeField]
    private UILabel LblTurnRemain;

    [SerializeField]
    private UILabel LblPoint;

    [SerializeField]
    private UILabel LblMaterial;

    [SerializeField]
    private Transform TowerImage;

    [SerializeField]
    private UISlider BossHp;

    [SerializeField]
    private List<GameObject> ListTowerLevel;

    /// <summary>
    /// Server view of every tower, replaced on each LoadViewSuccess; null until the first reply
    /// arrives.
    /// </summary>
    private TowerViewInfo towerViewInfo;

    /// <summary>
    /// Position of the displayed tower in towerViewInfo.tower; it starts at 0 and is kept across
    /// ShowMe calls and reloads.
    /// </summary>
    private int indexTower;

    private bool isInit;

    /// <summary>
    /// The three tables are keyed by the tower's stat name, and LoadCurrentTower reads them with
    /// the indexer, so a stat other than these five keys throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, string> dictSpriteTower;

    private Dictionary<string, string> dictColorTower;

    private Dictionary<string, string> dictStatTower;

    /// <summary>
    /// Resting y of TowerImage, read once in Init so that later shifts are always measured from the
    /// same point.
    /// </summary>
    private float towerPosY;

    /// <summary>
    /// Each higher floor of the tower art is drawn at 0.8 times the height of the one below it.
    /// </summary>
    private float _scaleY = 0.8f;

    private ClanTowerData clan_tower_data
    {
        get
        {
            return GameManager.gameData.clan_tower;
        }
    }

    private bool IsMaster
    {
        get
        {
            // Reads the controller assigned in ShowMe, so it is only usable after ShowMe.
            return controller.selectedClan.MyPositionInClan == ClanDetails.ClanPosition.Master;
        }
    }

    public void ShowMe(PopupClanController controller)
    {
        Init();
        this.controller = controller;
        // The view is cleared before the config check, so the error path leaves no widgets from an
        // earlier tower on screen.
        ClearView();
        if (clan_tower_data == null)
        {
            SystemManager.staticScript.ConfirmMessage.ShowMessage("Missing clan_tower config", null);
            return;
        }
        LoadView();
        // The tab is shown while the request is still pending; the tower appears once
        // LoadViewSuccess runs.
        base.Show();
    }

    private void Init()
    {
        if (!isInit)
        {
            // The isInit guard ensures the handlers, lookup tables and saved position are set up
            // only on the first ShowMe.
            EventDelegate.Set(BtnUnlockTower.onClick, OnClickBtnUnlockTower);
            EventDelegate.Set(BtnFight.onClick, OnClickBtnFight);
            EventDelegate.Set(BtnNext.onClick, OnClickBtnNext);
            EventDelegate.Set(BtnPrev.onClick, OnClickBtnPrev);
            dictSpriteTower = new Dictionary<string, string>();
            dictColorTower = new Dictionary<string, string>();
            dictStatTower = new Dictionary<string, string>();
            dictSpriteTower.Add("strength", "tlt_center_red");
            dictSpriteTower.Add("energy", "tlt_center_blue");
            dictSpriteTower.Add("dexterity", "tlt_center_green");
            dictSpriteTower.Add("vitality", "tlt_center_purple");
            dictSpriteTower.Add("hp", "tlt_center_orange");
            dictColorTower.Add("strength", "ff0000");
            dictColorTower.Add("energy", "00aeff");
            dictColorTower.Add("dexterity", "00ff00");
            dictColorTower.Add("vitality", "ff00ff");
            dictColorTower.Add("hp", "ff7f00");
            // In each format, {0} is the hex colour from dictColorTower and {1} is the bonus
            // value, wrapped in NGUI [rrggbb]...[-] colour markup.
            dictStatTower.Add("strength", "[{0}]+{1} điểm Sức Mạnh[-]");
            dictStatTower.Add("energy", "[{0}]+{1} điểm Nội Công[-]");
            dictStatTower.Add("dexterity", "[{0}]+{1} điểm Thân Pháp[-]");
            dictStatTower.Add("vitality", "[{0}]+{1} điểm Sinh Khí[-]");
            dictStatTower.Add("hp", "[{0}]+{1}% điểm Sinh Lực[-]");
            towerPosY = TowerImage.localPosition.y;
            isInit = true;
        }
    }

    private void ClearView()
    {
        // The whole boss panel is hidden by turning off the parent of the boss image.
        ImageBoss.transform.parent.gameObject.SetActive(false);
        LblTowerName.text = string.Empty;
        LblTime.gameObject.SetActive(false);
        LblTurnRemain.gameObject.SetActive(false);
        LblPoint.gameObject.SetActive(false);
        LblMaterial.gameObject.SetActive(false);
        BtnNext.gameObject.SetActive(false);
        BtnPrev.gameObject.SetActive(false);
        BtnFight.gameObject.SetActive(false);
        BtnUnlockTower.gameObject.SetActive(false);
        BossHp.gameObject.SetActive(false);
        LblBonus.text = string.Empty;
    }

    private void LoadCurrentTower()
    {
        // Everything is hidden first, so only the widgets for the current status are turned back
        // on below.
        ClearView();
        SingleTowerInfo singleTowerInfo = towerViewInfo.tower[indexTower];
        float num = towerPosY;
        // The image moves down by the scaled height of each floor below the current one. For
        // example, with level_index 2 it moves 192*0.8 + 192*0.64 = 276.48 below towerPosY, and
        // with level_index 0 it stays put.
        for (int i = 0; i < singleTowerInfo.level_index; i++)
        {
            num -= 192f * Mathf.Pow(_scaleY, i + 1);
        }
        TowerImage.localPosition = new Vector3(0f, num, 0f);
        for (int j = 0; j < ListTowerLevel.Count; j++)
        {
            AtlasManager.LoadSprite(ListTowerLevel[j], dictSpriteTower[singleTowerInfo.stat]);
        }
        // Shows the level against the number of floors, which is the length of the stat_value
        // table.
        LblTowerName.text = string.Format("[{0}]{1} - Tầng {2}/{3}", dictColorTower[singleTowerInfo.stat], singleTowerInfo.name, singleTowerInfo.level, singleTowerInfo.stat_value.Count);
        LblTowerName.gameObject.SetActive(true);
        // level_index is clamped, so a level above the table uses the bonus of the top floor.
        LblBonus.text = string.Format(dictStatTower[singleTowerInfo.stat], dictColorTower[singleTowerInfo.stat], singleTowerInfo.stat_value[singleTowerInfo.level_index]);
        CharacterScript mobById = GameManager.gameData.GetMobById(singleTowerInfo.boss_id[singleTowerInfo.level_index]);
        // When the boss cannot be found, this exits early and the boss panel, the navigation
        // buttons and both action buttons stay hidden.
        if (mobById == null)
        {
            DebugManager.staticScript.DebugLogError("Can't find boss_id: " + singleTowerInfo.boss_id[singleTowerInfo.level_index]);
            return;
        }
        AtlasManager.LoadSprite(ImageBoss, singleTowerInfo.avatar[singleTowerInfo.level_index]);
        ImageBoss.transform.parent.gameObject.SetActive(true);
        LblBossName.text = mobById.name;
        BtnNext.gameObject.SetActive(true);
        // The Next and Prev captions show the name of the neighbouring tower in its own colour,
        // using the same wrapping the click handlers use.
        SingleTowerInfo singleTowerInfo2 = towerViewInfo.tower[NumericExtensions.Mod(indexTower + 1, towerViewInfo.tower.Count)];
        BtnNext.transform.GetChild(0).GetComponent<UILabel>().text = MzUtilities.ColorLabel(singleTowerInfo2.name, dictColorTower[singleTowerInfo2.stat]);
        BtnPrev.gameObject.SetActive(true);
        SingleTowerInfo singleTowerInfo3 = towerViewInfo.tower[NumericExtensions.Mod(indexTower - 1, towerViewInfo.tower.Count)];
        BtnPrev.transform.GetChild(0).GetComponent<UILabel>().text = MzUtilities.ColorLabel(singleTowerInfo3.name, dictColorTower[singleTowerInfo3.stat]);
        switch (singleTowerInfo.towerStatus)
        {
        case SingleTowerInfo.TowerStatus.COMPLETED:
            BtnFight.gameObject.SetActive(false);
            BtnUnlockTower.gameObject.SetActive(false);
            break;
        case SingleTowerInfo.TowerStatus.LOCK:
            BtnUnlockTower.gameObject.SetActive(true);
            // Only the clan master can unlock, and only while no tower in the view is ACTIVE.
            BtnUnlockTower.isEnabled = IsMaster && !towerViewInfo.HasActiveTower;
            LblPoint.gameObject.SetActive(true);
            LblMaterial.gameObject.SetActive(true);
            ItemData itemData = GameManager.gameData.GetItemData(clan_tower_data.material_dedicate);
            AtlasManager.LoadSprite(LblMaterial.transform.GetChild(0).gameObject, itemData.code);
            LblPoint.text = string.Format("Quỹ bang: {0}/{1}", controller.selectedClan.dedicate, singleTowerInfo.dedicate_unlock[singleTowerInfo.level_index]);
            LblMaterial.text = string.Format("{0}/{1}", controller.selectedClan.tower_key, singleTowerInfo.tower_key[singleTowerInfo.level_index]);
            // Non-masters see the permission message in the turns label, which is otherwise unused
            // for locked towers.
            if (!IsMaster)
            {
                LblTurnRemain.gameObject.SetActive(true);
                LblTurnRemain.text = GameText.ClanTower_Master_Permission;
            }
            break;
        case SingleTowerInfo.TowerStatus.ACTIVE:
        {
            BtnFight.gameObject.SetActive(true);
            // The Fight button stays visible but is disabled when no turns remain.
            BtnFight.isEnabled = towerViewInfo.turn > 0;
            LblTurnRemain.gameObject.SetActive(true);
            LblTurnRemain.text = string.Format("Lượt còn lại: {0}/2", towerViewInfo.turn);
            LblTime.gameObject.SetActive(true);
            string text = MzConverter.UnixTimeStampToStringRemain(singleTowerInfo.end_time - TimeServerController.StaticScript.TimestampNow);
            LblTime.text = text;
            // Each second the timer rewrites the countdown from the server timestamp; when it
            // ends, the whole view is fetched again so the tower's new status shows.
            TimeServerController.TimerInfo timer = new TimeServerController.TimerInfo
            {
                timerId = "clan_tower",
                timeEnd = singleTowerInfo.end_time,
                CallbackEverySecond = delegate(long timeStampNow)
                {
                    string text2 = MzConverter.UnixTimeStampToStringRemain(singleTowerInfo.end_time - timeStampNow);
                    LblTime.text = text2;
                },
                CallbackWhenTimerEnds = delegate
                {
                    LoadView();
                }
            };
            TimeServerController.StaticScript.AddTimer(timer);
            if (mobById != null)
            {
                BossHp.gameObject.SetActive(true);
                // Fill is current HP over the max for this floor, so boss_hp 500 of 2000 gives
                // 0.25.
                BossHp.value = (float)singleTowerInfo.boss_hp / (float)singleTowerInfo.boss_max_hp[singleTowerInfo.level_index];
            }
            break;
        }
        }
    }

    private void LoadView()
    {
        // The request runs as a coroutine on the controller, and Unity cannot start coroutines on
        // an inactive GameObject, so nothing is requested while the popup is hidden.
        if (controller.gameObject.activeInHierarchy)
        {
            controller.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanTowerView, LoadViewSuccess, null, -1));
        }
    }

    private void LoadViewSuccess(string result)
    {
        // indexTower is not reset here, so a reload keeps showing the tower at the same position.
        towerViewInfo = MzConverter.JsonToObject<TowerViewInfo>(result);
        for (int i = 0; i < towerViewInfo.tower.Count; i++)
        {
            // Config is matched by id. When no entry matches, info is null and the server entry
            // keeps only the fields it arrived with.
            ClanTowerInfo info = clan_tower_data.towers.Find((ClanTowerInfo x) => x.id.Equals(towerViewInfo.tower[i].id));
            towerViewInfo.tower[i].LoadClanTowerInfo(info);
        }
        LoadCurrentTower();
    }

    private void OnClickBtnNext()
    {
        // This wraps by the server tower count, the same list LoadCurrentTower indexes.
        indexTower = NumericExtensions.Mod(indexTower + 1, towerViewInfo.tower.Count);
        LoadCurrentTower();
    }

    private void OnClickBtnPrev()
    {
        indexTower = NumericExtensions.Mod(indexTower - 1, towerViewInfo.tower.Count);
        LoadCurrentTower();
    }

    private void OnClickBtnFight()
    {
        // This repeats the check behind the button's enabled state, so a click with no turns left
        // sends nothing.
        if (towerViewInfo.turn > 0)
        {
            FightBoss();
        }
    }

    private void OnClickBtnUnlockTower()
    {
        UnlockTower();
    }

    private void UnlockTower()
    {
        // Both the unlock and the fight requests act on the tower that is currently displayed.
        SingleTowerInfo singleTowerInfo = towerViewInfo.tower[indexTower];
        JSONObject jSONObject = new JSONObject();
        jSONObject.AddField("tower_id", singleTowerInfo.id);
        controller.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlClanTowerActive, jSONObject.ToString(), UnlockTowerSuccess, null, -1));
    }

    private void UnlockTowerSuccess(string result)
    {
        UnlockTowerResult unlockTowerResult = MzConverter.JsonToObject<UnlockTowerResult>(result);
        // The reply carries no tower state, so the tower is marked ACTIVE here, given the server's
        // end time and a boss at full HP for its floor. The clan's fund and keys are replaced with
        // the server's remaining amounts.
        towerViewInfo.tower[indexTower].towerStatus = SingleTowerInfo.TowerStatus.ACTIVE;
        towerViewInfo.tower[indexTower].end_time = unlockTowerResult.end_time;
        towerViewInfo.tower[indexTower].boss_hp = towerViewInfo.tower[indexTower].boss_max_hp[towerViewInfo.tower[indexTower].level_index];
        controller.selectedClan.dedicate = unlockTowerResult.dedicate;
        controller.selectedClan.tower_key = unlockTowerResult.tower_key;
        LoadCurrentTower();
    }

    private void FightBoss()
    {
        SingleTowerInfo singleTowerInfo = towerViewInfo.tower[indexTower];
        JSONObject jSONObject = new JSONObject();
        jSONObject.AddField("tower_id", singleTowerInfo.id);
        controller.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlClanTowerBattle, jSONObject.ToString(), FightBossSuccess, null, -1));
    }

    private void FightBossSuccess(string result)
    {
        // The turn is spent locally as soon as a battle reply arrives; boss_hp is not changed
        // here.
        towerViewInfo.turn--;
        SingleTowerInfo singleTowerInfo = towerViewInfo.tower[indexTower];
        BattleFinishResult battleFinishResult = MzConverter.JsonToObject<BattleFinishResult>(result);
        int max_hp_boss = singleTowerInfo.boss_max_hp[singleTowerInfo.level_index];
        CharacterScript mobById = GameManager.gameData.GetMobById(singleTowerInfo.boss_id[singleTowerInfo.level_index]);
        // The battle screen opens with the boss HP from before this fight, and AttackBoss then
        // plays out the returned result.
        BattleBossHkController.StaticScript.ShowBattleBossHk(mobById.id, OnRespon, singleTowerInfo.boss_hp, max_hp_boss, false, false, null, null, null, string.Empty);
        BattleBossHkController.StaticScript.UpdateHpBoss(mobById.id, singleTowerInfo.boss_hp, max_hp_boss);
        BattleBossHkController.StaticScript.AttackBoss(battleFinishResult, false);
    }

    /// <summary>
    /// Callback handed to the boss battle screen; it moves the battle manager on to its next
    /// battle.
    /// </summary>
    private void OnRespon(object sender, object data)
    {
        BattleManager.StaticScript.ShowNextBattle();
    }

    public class TowerViewInfo
    {
        public int turn { get; set; }

        public List<SingleTowerInfo> tower { get; set; }

        /// <summary>
        /// True when any tower in the list is ACTIVE, checked in order with an early return on the
        /// first one.
        /// </summary>
        public bool HasActiveTower
        {
            get
            {
                for (int i = 0; i < tower.Count; i++)
                {
                    if (tower[i].towerStatus == SingleTowerInfo.TowerStatus.ACTIVE)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }

    public class SingleTowerInfo : ClanTowerInfo
    {
        public enum TowerStatus
        {
            LOCK,
            ACTIVE,
            COMPLETED
        }

        public int level { get; set; }

        public int boss_hp { get; set; }

        public string status { get; set; }

        public long end_time { get; set; }

        /// <summary>
        /// level is 1-based and is clamped into the stat_value range, so level 0 maps to index 0
        /// and level 7 with five floors maps to index 4. The same index is used for the boss,
        /// avatar, HP and unlock-cost tables.
        /// </summary>
        public int level_index
        {
            get
            {
                return Mathf.Clamp(level - 1, 0, stat_value.Count - 1);
            }
        }

        public TowerStatus towerStatus
        {
            get
            {
                // Any status string other than these three is treated as COMPLETED, which hides
                // both the fight and unlock buttons.
                switch (status)
                {
                case "LOCK":
                    return TowerStatus.LOCK;
                case "ACTIVE":
                    return TowerStatus.ACTIVE;
                case "COMPLETED":
                    return TowerStatus.COMPLETED;
                default:
                    return TowerStatus.COMPLETED;
                }
            }
            set
            {
                // Writes the enum name, which is the same text the getter parses, so a value that
                // is set reads back unchanged.
                status = value.ToString();
            }
        }

        /// <summary>
        /// Copies the static config fields onto the server entry, leaving id, level, boss_hp,
        /// status and end_time from the server. The list fields share the config's list references
        /// rather than copies.
        /// </summary>
        public void LoadClanTowerInfo(ClanTowerInfo info)
        {
            if (info != null)
            {
                stat = info.stat;
                name = info.name;
                stat_value = info.stat_value;
                boss_id = info.boss_id;
                is_percent = info.is_percent;
                dedicate_unlock = info.dedicate_unlock;
                tower_key = info.tower_key;
                boss_max_hp = info.boss_max_hp;
                avatar = info.avatar;
            }
        }
    }

    /// <summary>
    /// Clan fund and tower keys remaining after the unlock, plus the end time of the newly active
    /// tower.
    /// </summary>
    private class UnlockTowerResult
    {
        public int dedicate;

        public int tower_key;

        public long end_time;
    }
}
