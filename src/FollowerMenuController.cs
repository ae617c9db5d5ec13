/*
 * Drives the follower screen, where entries 1 and up of GameManager.playerUser.characters are
 * followers and entry 0 never is. EnableMenu rebuilds the follower icons and picks which follower
 * to show; LoadFollower then draws that follower's stats, equipment slots and highlight. Equip,
 * unequip, quick-equip, recruit, disband and deploy actions each post a JSON request through
 * RequestManager as a coroutine, and change player data and redraw only in the success callback.
 * Per-slot notify flags are kept in NotificationController through needNotify. selectedSlot
 * carries the clicked slot from OnClickCharacterSlot into the later popup callbacks.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class FollowerMenuController : MzMenuController
{
    /// <summary>
    /// Reply of the recruit endpoint, read by OnRecruitSucceed, which applies coin_change or
    /// silver_change depending on the currency chosen.
    /// </summary>
    private class FollowerRecruitResponse
    {
        public CharacterScript character;
        public List<SkillScript> character_skills;
        public CoinChange coin_change;
        public SilverChange silver_change;
    }

    /// <summary>
    /// Set in Awake, so it points to the most recently awakened instance.
    /// </summary>
    public static FollowerMenuController staticScript;

    /// <summary>
    /// Equipment slot objects, indexed like a character's frame list and the needNotify flags; a
    /// slot's index is also its position in the frame sent to the server.
    /// </summary>
    public List<GameObject> listCharacterSlot;

    /// <summary>
    /// Follower icons: slot i shows characters[i + 1], so follower index k is drawn at
    /// listFollowerSlot[k - 1].
    /// </summary>
    public List<GameObject> listFollowerSlot;

    public GameObject Highlight;

    public GameObject CheckMark;

    public GameObject LblRank;

    public GameObject LblHp;

    public GameObject LblMana;

    public GameObject LblName;

    public GameObject LblDescription;

    public GameObject LblMetaPower;

    public GameObject BasicInfoGroup;

    public GameObject InfoGroup;

    public GameObject BtnQuickEquip;

    public GameObject BtnXuatChien;

    [SerializeField]
    private GameObject btnRedUpgrade;

    /// <summary>
    /// Main character level needed for the next recruit, indexed by the current follower count: 0
    /// followers needs 15, 1 needs 25 and 2 needs 40.
    /// </summary>
    private List<int> UnlockFollowerRecruit = new List<int>() { 15, 25, 40 };

    /// <summary>
    /// Slot index of the last clicked equipment slot. EquipItem, UnequipItem and UpdateFrameSucceed
    /// read it when their popup or request callbacks fire, so OnClickCharacterSlot must set it
    /// first.
    /// </summary>
    private int selectedSlot = -1;

    /// <summary>
    /// Index into playerUser.characters of the shown follower, or -1 when there is none.
    /// </summary>
    private int currentFollowerIndex = 1;

    /// <summary>
    /// Currency of the pending recruit request, kept so OnRecruitSucceed knows which change to
    /// apply.
    /// </summary>
    private bool useCoin;

    private int followerCount
    {
        get
        {
            // Clamped so an empty character list gives 0 followers rather than -1.
            return Mathf.Clamp(GameManager.playerUser.characters.Count - 1, 0, int.MaxValue);
        }
    }

    private CharacterScript currentChar
    {
        get
        {
            // -1 maps to null, which every caller uses as the "no follower" test.
            if (currentFollowerIndex == -1)
            {
                return null;
            }
            return GameManager.playerUser.characters[currentFollowerIndex];
        }
        set
        {
            GameManager.playerUser.characters[currentFollowerIndex] = value;
        }
    }

    public List<bool> needNotify
    {
        get
        {
            // Shared list owned by NotificationController, so flags cleared here stay cleared
            // after the menu closes.
            return NotificationController.staticScript.followerNotify;
        }
        set
        {
            NotificationController.staticScript.followerNotify = value;
        }
    }

    public override void EnableMenu(int subMenu = 0)
    {
        // The subMenu argument is ignored and 0 is always passed.
        base.EnableMenu(0);
        LoadListFollower();
        // Only the entry at index 0 exists, so there is no follower to show.
        if (GameManager.playerUser.characters.Count <= 1)
        {
            currentFollowerIndex = -1;
        }
        else
        {
            currentFollowerIndex = 1;
            // Each match overwrites the index, so when several characters are flagged the last one
            // wins, and with none flagged index 1 stays. Example: [main, A, B(follower)] selects
            // 2.
            for (int i = 1; i < GameManager.playerUser.characters.Count; i++)
            {
                if (GameManager.playerUser.characters[i].follower)
                {
                    currentFollowerIndex = i;
                }
            }
        }
        LoadFollower();
    }

    public override void DisableMenu()
    {
        base.DisableMenu();
        // Closes every popup this menu can open, so none stays over the next screen.
        PopupMenuController.staticScript.PopupCharacterSlotInfo.ClosePopup();
        PopupMenuController.staticScript.PopupSelectItem.ClosePopup();
        PopupMenuController.staticScript.PopupItemUpgrade.ClosePopup();
        PopupMenuController.staticScript.PopupCharacterDetail.ClosePopup();
        PopupMenuController.staticScript.PopupRecruitment.ClosePopup();
        PopupMenuController.staticScript.PopupUpgradeFollower.ClosePopup();
        PopupMenuController.staticScript.PopupSkillFollower.ClosePopup();
    }

    private void Awake()
    {
        staticScript = this;
    }

    private void LoadListFollower()
    {
        // Hidden first and shown again only over the slot whose character is flagged follower, so
        // it stays hidden when no follower is deployed.
        CheckMark.SetActive(false);
        for (int i = 0; i < listFollowerSlot.Count; i++)
        {
            // With 3 characters, slots 0 and 1 show characters 1 and 2 and every later slot is
            // hidden.
            if (i < GameManager.playerUser.characters.Count - 1)
            {
                listFollowerSlot[i].SetActive(true);
                AtlasManager.LoadSprite(listFollowerSlot[i].transform.Find("Image").gameObject, Common.StrAvatarFollower(GameManager.playerUser.characters[i + 1].characterData.code));
                listFollowerSlot[i].GetComponent<UIButton>().normalSprite = Common.StrBorderByQuality(GameManager.playerUser.characters[i + 1].qualityNum);
                if (GameManager.playerUser.characters[i + 1].follower)
                {
                    CheckMark.SetActive(true);
                    CheckMark.transform.position = listFollowerSlot[i].transform.position;
                }
            }
            else
            {
                listFollowerSlot[i].SetActive(false);
            }
        }
    }

    private void LoadFollower()
    {
        // Info is drawn first; the highlight then moves to slot index minus one, e.g. follower 2
        // highlights listFollowerSlot[1].
        LoadInfoCharacter();
        if (currentFollowerIndex == -1)
        {
            Highlight.SetActive(false);
        }
        else
        {
            Highlight.SetActive(true);
            Highlight.transform.position = listFollowerSlot[currentFollowerIndex - 1].transform.position;
        }
    }

    private void LoadInfoCharacter()
    {
        // With a follower every label is filled; without one the groups are hidden and the labels
        // blanked, so text from the previous follower does not remain.
        if (currentChar != null)
        {
            LoadEquipItem();
            LblName.GetComponent<UILabel>().text = Common.StrColorQuality(currentChar.GetCharacterName, currentChar.qualityNum);
            string text = string.Empty;
            text = text + GameText.MENUPU_MAIN_ATTRIBUTE + ": " + currentChar.MainStat;
            LblDescription.GetComponent<UILabel>().text = text;
            LblHp.GetComponent<UILabel>().text = currentChar.TotalHealth.ToString();
            LblMana.GetComponent<UILabel>().text = currentChar.TotalMana.ToString();
            LblRank.GetComponent<UILabel>().text = GameText.MENUPU_RANK + " " + currentChar.level_individual;
            LblMetaPower.GetComponent<UILabel>().text = GameText.METAPOWER + ": " + currentChar.numMetaPower;
            // Four lines in the order strength, dexterity, energy, vitality.
            string text2 = string.Format("{0}\n{1}\n{2}\n{3}", currentChar.TotalStrength, currentChar.TotalDexterity, currentChar.TotalEnergy, currentChar.TotalVitality);
            BasicInfoGroup.transform.Find("LblValue").GetComponent<UILabel>().text = text2;
            // Damage range, accuracy and dodge are rounded to whole numbers by the "0" format;
            // attack speed arrives already formatted.
            string text3 = string.Format("{0}-{1}\n{2}\n{3}\n{4}", currentChar.SumMinDamage.ToString("0"), currentChar.SumMaxDamage.ToString("0"), currentChar.TotalAccuracy.ToString("0"), currentChar.TotalDodge.ToString("0"), currentChar.StrTotalAttackSpeed);
            BasicInfoGroup.transform.Find("LblValue2").GetComponent<UILabel>().text = text3;
            // The red upgrade button is shown only for quality 4.
            btnRedUpgrade.SetActive(currentChar.qualityNum == 4);
            BasicInfoGroup.SetActive(true);
            InfoGroup.SetActive(true);
            BtnXuatChien.SetActive(true);
            // The deploy button's look follows whether this follower is the active one.
            SetBtnUsingFollower(currentChar.follower);
        }
        else
        {
            LoadEquipItem();
            BasicInfoGroup.SetActive(false);
            InfoGroup.SetActive(false);
            BtnXuatChien.SetActive(false);
            LblName.GetComponent<UILabel>().text = string.Empty;
            LblDescription.GetComponent<UILabel>().text = string.Empty;
            LblHp.GetComponent<UILabel>().text = string.Empty;
            LblMana.GetComponent<UILabel>().text = string.Empty;
            LblRank.GetComponent<UILabel>().text = string.Empty;
            LblMetaPower.GetComponent<UILabel>().text = string.Empty;
            BasicInfoGroup.transform.Find("LblValue").GetComponent<UILabel>().text = string.Empty;
            BasicInfoGroup.transform.Find("LblValue2").GetComponent<UILabel>().text = string.Empty;
        }
    }

    private void LoadEquipItem()
    {
        if (currentChar != null)
        {
            // Loops over the character's frame, so listCharacterSlot and needNotify need at least
            // frame.Count entries.
            for (int i = 0; i < currentChar.frame.Count; i++)
            {
                // Clears a slot's flag when no unequipped item of the slot's type exists that this
                // character can equip. Slot i maps to item type i + 1 clamped to 1..10, so slot 0
                // checks type 1 and slots 9 and above all check type 10. This only clears flags;
                // SelectFollowerSucceed sets them.
                if (!GameManager.playerUser.listItem.Exists((ItemScript x) => (int)x.itemType == Mathf.Clamp(i + 1, 1, 10) && !x.equipped && currentChar.CanEquipAnItem(x)))
                {
                    needNotify[i] = false;
                }
                if (!string.IsNullOrEmpty(currentChar.frame[i]))
                {
                    ItemScript itemScript = GameManager.currentUser.GetItemById(currentChar.frame[i]);
                    listCharacterSlot[i].GetComponent<CharacterSlotObject>().LoadItem(itemScript);
                    // The dot shows only when the flag is set and the shown character is the
                    // player's active follower, so a resting follower shows no dots.
                    listCharacterSlot[i].GetComponent<CharacterSlotObject>().Notify.SetActive(needNotify[i] && currentChar == GameManager.playerUser.followerChar);
                }
                else
                {
                    listCharacterSlot[i].GetComponent<CharacterSlotObject>().LoadItem(null);
                    listCharacterSlot[i].GetComponent<CharacterSlotObject>().Notify.SetActive(needNotify[i] && currentChar == GameManager.playerUser.followerChar);
                }
            }
            BtnQuickEquip.SetActive(true);
            // Always visible for a follower, but clickable only when the HUD notify flag is set
            // and the shown character is the active follower.
            BtnQuickEquip.GetComponent<UIButton>().isEnabled = NotificationController.staticScript.needNotifyFollowerHud && currentChar == GameManager.playerUser.followerChar;
            return;
        }
        // No follower: every slot is emptied and its dot hidden.
        for (int j = 0; j < listCharacterSlot.Count; j++)
        {
            listCharacterSlot[j].GetComponent<CharacterSlotObject>().LoadItem(null);
            listCharacterSlot[j].GetComponent<CharacterSlotObject>().Notify.SetActive(false);
        }
        BtnQuickEquip.SetActive(false);
    }

    public void OnClickCharacterSlot(GameObject sender)
    {
        // Slot clicks do nothing while no follower is shown.
        if (currentChar == null)
        {
            return;
        }
        // The slot type cast to int is the index into listCharacterSlot and needNotify.
        selectedSlot = (int)sender.GetComponent<CharacterSlotObject>().slotType;
        ItemScript.ItemType itemType = sender.GetComponent<CharacterSlotObject>().itemType;
        ItemScript itemScript = sender.GetComponent<CharacterSlotObject>().itemScript;
        // A filled slot clears its dot and opens the info popup, whose unequip, change and upgrade
        // buttons call back into this class with the item.
        if (itemScript != null)
        {
            needNotify[selectedSlot] = false;
            listCharacterSlot[selectedSlot].GetComponent<CharacterSlotObject>().Notify.SetActive(false);
            PopupMenuController.staticScript.PopupCharacterSlotInfo.LoadItem(itemScript, UnequipItem, ChangeItem, UpgradeItem);
            return;
        }
        // An empty slot lists every unequipped item of its type, sorted with
        // Common.CompareItemPower. The character's class and gender are passed to the popup along
        // with the list.
        List<ItemScript> list = new List<ItemScript>();
        for (int i = 0; i < GameManager.playerUser.listItem.Count; i++)
        {
            ItemScript itemScript2 = GameManager.playerUser.listItem[i];
            if (itemScript2.itemType == itemType && !itemScript2.equipped)
            {
                list.Add(itemScript2);
            }
        }
        if (!MzUtilities.IsNullOrEmpty(list))
        {
            Comparison<ItemScript> comparison = new Comparison<ItemScript>(Common.CompareItemPower);
            list.Sort(comparison);
            PopupMenuController.staticScript.PopupSelectItem.ShowPopup(list, EquipItem, null, currentChar.characterClass, currentChar.gender);
        }
        else
        {
            // Nothing to offer, so the slot's flag is cleared and a message is shown.
            needNotify[selectedSlot] = false;
            SystemManager.staticScript.DialogMessage.ShowMessage("Không có trang bị tương thích");
        }
    }

    public void OnClickBtnQuickEquip()
    {
        CharacterUpdateFrame characterUpdateFrame = new CharacterUpdateFrame();
        // currentChar is used without a null check; LoadEquipItem hides this button when no
        // follower is shown.
        characterUpdateFrame.character_id = currentChar.id;
        // The server receives the whole frame, one id per slot in slot order, so every slot is
        // added here. Unflagged slots keep their current id.
        characterUpdateFrame.frame = new List<string>();
        // Becomes true once the first flagged ring slot has taken list[0], so a later ring slot
        // takes list[1] instead of the same item. Example: two flagged ring slots with candidates
        // [R1, R2] get R1 and R2; with only [R1], the second slot keeps its current item.
        bool flag = false;
        // Slot-and-item pairs to apply locally, used only after the server accepts the frame.
        List<KeyValuePair<int, ItemScript>> listQuickEquip = new List<KeyValuePair<int, ItemScript>>();
        for (int i = 0; i < listCharacterSlot.Count; i++)
        {
            if (needNotify[i])
            {
                ItemScript.ItemType itemType = listCharacterSlot[i].GetComponent<CharacterSlotObject>().itemType;
                int num = 0;
                if (listCharacterSlot[i].GetComponent<CharacterSlotObject>().itemScript != null)
                {
                    // An empty slot keeps num at 0, so any candidate with positive meta_power
                    // qualifies.
                    num = listCharacterSlot[i].GetComponent<CharacterSlotObject>().itemScript.meta_power;
                }
                List<ItemScript> list = new List<ItemScript>();
                for (int j = 0; j < GameManager.playerUser.listItem.Count; j++)
                {
                    ItemScript itemScript = GameManager.playerUser.listItem[j];
                    // Candidates must be unequipped, of the slot's type, equippable by this
                    // character and above the current item's meta_power. The first one after
                    // sorting with CompareItemPower is taken.
                    if (itemScript.itemType == itemType && itemScript.meta_power > num && currentChar.CanEquipAnItem(itemScript) && !itemScript.equipped)
                    {
                        list.Add(itemScript);
                    }
                }
                Comparison<ItemScript> comparison = new Comparison<ItemScript>(Common.CompareItemPower);
                list.Sort(comparison);
                if (!MzUtilities.IsNullOrEmpty(list))
                {
                    if (itemType == ItemScript.ItemType.RING)
                    {
                        if (!flag)
                        {
                            characterUpdateFrame.frame.Add(list[0].id);
                            listQuickEquip.Add(new KeyValuePair<int, ItemScript>(i, list[0]));
                            flag = true;
                            continue;
                        }
                        if (list.Count >= 2)
                        {
                            characterUpdateFrame.frame.Add(list[1].id);
                            listQuickEquip.Add(new KeyValuePair<int, ItemScript>(i, list[1]));
                            continue;
                        }
                        characterUpdateFrame.frame.Add(currentChar.frame[i]);
                        continue;
                    }
                    characterUpdateFrame.frame.Add(list[0].id);
                    listQuickEquip.Add(new KeyValuePair<int, ItemScript>(i, list[0]));
                }
                else
                {
                    // Flagged slot with no better item: its current id is kept.
                    characterUpdateFrame.frame.Add(currentChar.frame[i]);
                }
            }
            else
            {
                characterUpdateFrame.frame.Add(currentChar.frame[i]);
            }
        }
        string s = MzConverter.ToJson(characterUpdateFrame);
        // The frame is sent to the same endpoint that EquipItem and UnequipItem use;
        // QuickEquipSuccess runs only with the server's reply.
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlUpdateFrame, s, delegate (string result)
        {
            QuickEquipSuccess(result, listQuickEquip);
        }));
    }

    private void QuickEquipSuccess(string result, List<KeyValuePair<int, ItemScript>> listQuickEquip)
    {
        for (int i = 0; i < listQuickEquip.Count; i++)
        {
            // For each accepted pair: draw the item, clear the slot's flag and record the equip in
            // player data. The stats are redrawn once after the loop.
            listCharacterSlot[listQuickEquip[i].Key].GetComponent<CharacterSlotObject>().LoadItem(listQuickEquip[i].Value);
            needNotify[listQuickEquip[i].Key] = false;
            GameManager.playerUser.CharacterEquipItem(currentChar, listQuickEquip[i].Value, listQuickEquip[i].Key, true);
        }
        LoadInfoCharacter();
    }

    /// <summary>
    /// Callback of the item selection popup. It sends a copy of the frame with only selectedSlot
    /// replaced.
    /// </summary>
    private void EquipItem(ItemScript item)
    {
        GameObject gameObject = listCharacterSlot[selectedSlot];
        if (gameObject != null)
        {
            // Sends nothing when huyentinh_config exists, the item passes the HuyenTinh check and
            // the player has not unlocked it. It shows the level and tower requirements instead.
            if (GameManager.gameData.huyentinh_config != null && item.IsRealFukingHuyenTinh && !currentChar.userInfo.player.IsUnlockHuyenTinh())
            {
                int lvReq = GameManager.gameData.huyentinh_config.level_require;
                int towerReq = GameManager.gameData.huyentinh_config.tower_require;
                SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.NotRequirementForHuyenTinhMenu, lvReq, towerReq));
            }
            else
            {
                CharacterUpdateFrame characterUpdateFrame = new CharacterUpdateFrame();
                characterUpdateFrame.character_id = currentChar.id;
                characterUpdateFrame.frame = new List<string>();
                for (int i = 0; i < currentChar.frame.Count; i++)
                {
                    if (i == selectedSlot)
                    {
                        characterUpdateFrame.frame.Add(item.id);
                    }
                    else
                    {
                        characterUpdateFrame.frame.Add(currentChar.frame[i]);
                    }
                }
                // Null entries become empty strings, so empty slots are sent as "".
                for (int j = 0; j < characterUpdateFrame.frame.Count; j++)
                {
                    if (string.IsNullOrEmpty(characterUpdateFrame.frame[j]))
                    {
                        characterUpdateFrame.frame[j] = string.Empty;
                    }
                }
                // Local data changes only in UpdateFrameSucceed, once the server replies.
                UpdateCharacterFrame(characterUpdateFrame, item);
            }
        }
        else
        {
            Debug.LogWarning("Can't find slot type: " + item.itemType);
        }
    }

    /// <summary>
    /// Same frame copy as EquipItem, with the selected slot emptied. Passing a null item makes
    /// UpdateFrameSucceed unequip.
    /// </summary>
    private void UnequipItem(ItemScript item)
    {
        GameObject gameObject = listCharacterSlot[selectedSlot];
        if (gameObject != null)
        {
            CharacterUpdateFrame characterUpdateFrame = new CharacterUpdateFrame();
            characterUpdateFrame.character_id = currentChar.id;
            characterUpdateFrame.frame = new List<string>();
            for (int i = 0; i < currentChar.frame.Count; i++)
            {
                if (i == selectedSlot)
                {
                    characterUpdateFrame.frame.Add(string.Empty);
                }
                else
                {
                    characterUpdateFrame.frame.Add(currentChar.frame[i]);
                }
            }
            for (int j = 0; j < characterUpdateFrame.frame.Count; j++)
            {
                if (string.IsNullOrEmpty(characterUpdateFrame.frame[j]))
                {
                    characterUpdateFrame.frame[j] = string.Empty;
                }
            }
            UpdateCharacterFrame(characterUpdateFrame, null);
        }
        else
        {
            Debug.LogWarning("Can't find slot type: " + item.itemType);
        }
    }

    private void ChangeItem(ItemScript item)
    {
        // Every unequipped item of the same type is listed, except the one being replaced.
        List<ItemScript> list = new List<ItemScript>();
        for (int i = 0; i < GameManager.playerUser.listItem.Count; i++)
        {
            ItemScript itemScript = GameManager.playerUser.listItem[i];
            if (itemScript.itemType == item.itemType && !itemScript.equipped && !itemScript.id.Equals(item.id))
            {
                list.Add(itemScript);
            }
        }
        Comparison<ItemScript> comparison = new Comparison<ItemScript>(Common.CompareItemPower);
        list.Sort(comparison);
        // For rings, the items in entries 9 and 10 of characters[0]'s frame are also removed from
        // the list. List.Remove does nothing when the item is not in the list.
        if (item != null && item.itemType == ItemScript.ItemType.RING)
        {
            ItemScript itemById = GameManager.playerUser.GetItemById(GameManager.playerUser.characters[0].frame[9]);
            ItemScript itemById2 = GameManager.playerUser.GetItemById(GameManager.playerUser.characters[0].frame[10]);
            list.Remove(itemById);
            list.Remove(itemById2);
        }
        // The replaced item is passed to the popup along with the candidates.
        PopupMenuController.staticScript.PopupSelectItem.ShowPopup(list, EquipItem, item, currentChar.characterClass, currentChar.gender);
    }

    private void UpgradeItem(ItemScript item)
    {
        // Items with open sockets cannot be upgraded; only a message is shown.
        if (item.socketAvailable > 0)
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.CannotUpgradeHuyenTinhWithSocketAvailable);
            return;
        }
        // EventDelegate.Set replaces any earlier close handlers, so only the stats redraw runs
        // when this popup closes.
        EventDelegate.Set(PopupMenuController.staticScript.PopupItemUpgrade.EventOnClosePopup, LoadInfoCharacter);
        PopupMenuController.staticScript.PopupItemUpgrade.ShowPopupUpgrade(item);
    }

    /// <summary>
    /// Shared by equip and unequip; the item (null for unequip) is carried to the success callback
    /// through a closure.
    /// </summary>
    private void UpdateCharacterFrame(CharacterUpdateFrame updateFrame, ItemScript item)
    {
        string s = MzConverter.ToJson(updateFrame);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlUpdateFrame, s, delegate (string result)
        {
            UpdateFrameSucceed(result, item);
        }));
    }

    private void UpdateFrameSucceed(string result, ItemScript item)
    {
        // Uses selectedSlot as it is when the reply arrives. A non-null item means equip, null
        // means unequip.
        GameObject gameObject = listCharacterSlot[selectedSlot];
        if (item != null)
        {
            gameObject.GetComponent<CharacterSlotObject>().LoadItem(item);
            needNotify[(int)gameObject.GetComponent<CharacterSlotObject>().slotType] = false;
            GameManager.playerUser.CharacterEquipItem(currentChar, item, selectedSlot, true);
        }
        else
        {
            gameObject.GetComponent<CharacterSlotObject>().LoadItem(null);
            GameManager.playerUser.CharacterUnequipItem(currentChar, selectedSlot, true);
        }
        LoadInfoCharacter();
    }

    private void OnSubmitRecruitment(bool useCoin)
    {
        // Two gates: the follower count is below GameSetting.MaxNumberFollower, and the main level
        // meets the threshold for the current count. Example: with 1 follower, level 30 passes the
        // 25 threshold and level 20 shows FOLLOWER_MES_MAX1.
        if (followerCount < GameSetting.MaxNumberFollower)
        {
            if (GameManager.playerUser.mainChar.level >= this.UnlockFollowerRecruit[followerCount])
            {
                JSONObject jSONObject = new JSONObject();
                jSONObject.AddField("choose_coin", useCoin);
                // Stored on the field so the reply handler can tell which currency was chosen.
                this.useCoin = useCoin;
                StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlFollowerRecruit, jSONObject.ToString(), OnRecruitSucceed));
            }
            else
            {
                // Zero followers gets no message here; OnClickBtnRecruitment already checks the
                // first threshold before the popup opens.
                if (this.followerCount == 1)
                {
                    SystemManager.staticScript.DialogMessage.ShowMessage(GameText.FOLLOWER_MES_MAX1);
                }
                else
                {
                    if (this.followerCount == 2)
                    {
                        SystemManager.staticScript.DialogMessage.ShowMessage(GameText.FOLLOWER_MES_MAX2);
                    }
                }
            }
        }
        else
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.FOLLOWER_MES_MAXNUMBER);
        }
    }

    private void OnRecruitSucceed(string result)
    {
        FollowerRecruitResponse followerRecruitResponse = MzConverter.JsonToObject<FollowerRecruitResponse>(result);
        // The new character and its skills are added to the player data before the currency
        // counters and balances are updated.
        GameManager.playerUser.characters.Add(followerRecruitResponse.character);
        GameManager.playerUser.listSkill.AddRange(followerRecruitResponse.character_skills);
        if (useCoin)
        {
            GameManager.playerUser.totalFollowerRecruitingCoin++;
            useCoin = false;
            GameManager.playerUser.SetCoinChange(followerRecruitResponse.coin_change, false);
        }
        else
        {
            GameManager.playerUser.totalFollowerRecruitingSilver++;
            GameManager.playerUser.SetSilverChange(followerRecruitResponse.silver_change, false);
        }
        // Rebuilds the icons and reselects. The recruit is added unflagged, so selection goes to
        // the flagged follower, or index 1 if none is flagged.
        EnableMenu();
        HudEffectController.staticScript.RecruitFollowerEffect.ShowByName(Common.StrClassCreateThumb(followerRecruitResponse.character.characterData.code));
        HudController.staticScript.RefreshHud();
    }

    private void DisbandFollower()
    {
        JSONObject jSONObject = new JSONObject();
        jSONObject.AddField("character_id", currentChar.id);
        // Runs only after the confirmation dialog is accepted.
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlFollowerDelete, jSONObject.ToString(), DisbandSucceed));
    }

    private void DisbandSucceed(string result)
    {
        // Skills are found and removed by the character's id before the character itself is
        // removed, while currentChar still points to it.
        List<SkillScript> skillsByCharacterId = GameManager.playerUser.GetSkillsByCharacterId(currentChar.id);
        for (int i = 0; i < skillsByCharacterId.Count; i++)
        {
            GameManager.playerUser.listSkill.Remove(skillsByCharacterId[i]);
        }
        GameManager.playerUser.characters.RemoveAt(currentFollowerIndex);
        // EnableMenu right after recomputes the index from the shortened list.
        currentFollowerIndex = -1;
        EnableMenu();
    }

    private void SelectFollower()
    {
        JSONObject jSONObject = new JSONObject();
        jSONObject.AddField("follower_id", currentChar.id);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlFollowerSelect, jSONObject.ToString(), SelectFollowerSucceed));
    }

    private void SelectFollowerSucceed(string result)
    {
        // Toggle: the active follower is rested, its check mark hidden and every slot flag
        // cleared.
        if (currentChar.follower)
        {
            currentChar.follower = false;
            CheckMark.SetActive(false);
            for (int i = 0; i < needNotify.Count; i++)
            {
                needNotify[i] = false;
            }
        }
        else
        {
            // Clears the flag on every character first, so only one follower is active at a time.
            for (int j = 0; j < GameManager.playerUser.characters.Count; j++)
            {
                GameManager.playerUser.characters[j].follower = false;
            }
            currentChar.follower = true;
            CheckMark.SetActive(true);
            CheckMark.transform.position = listFollowerSlot[currentFollowerIndex - 1].transform.position;
            // Rebuilds the flags for the new follower. A filled slot is flagged when an unequipped
            // item of the same type has higher meta_power; an empty slot is flagged when any
            // unequipped item of its mapped type exists. LoadEquipItem below then clears flags for
            // slots with no item this character can equip.
            for (int k = 0; k < currentChar.frame.Count; k++)
            {
                needNotify[k] = false;
                if (!string.IsNullOrEmpty(currentChar.frame[k]))
                {
                    ItemScript _item = GameManager.currentUser.GetItemById(currentChar.frame[k]);
                    if (GameManager.playerUser.listItem.Exists((ItemScript x) => x.itemType == _item.itemType && x.meta_power > _item.meta_power && !x.equipped))
                    {
                        needNotify[k] = true;
                    }
                }
                else if (GameManager.playerUser.listItem.Exists((ItemScript x) => (int)x.itemType == Mathf.Clamp(k + 1, 1, 10) && !x.equipped))
                {
                    needNotify[k] = true;
                }
            }
        }
        LoadEquipItem();
        SetBtnUsingFollower(currentChar.follower);
    }

    /// <summary>
    /// Deployed shows the red sprites with the rest label; not deployed shows the green sprites
    /// with the deploy label.
    /// </summary>
    private void SetBtnUsingFollower(bool isFollow)
    {
        if (isFollow)
        {
            BtnXuatChien.GetComponent<UIButton>().normalSprite = "bt_red_none";
            BtnXuatChien.GetComponent<UIButton>().hoverSprite = "bt_red_active";
            BtnXuatChien.GetComponent<UIButton>().pressedSprite = "bt_red_active";
            BtnXuatChien.transform.Find("Label").GetComponent<UILabel>().text = GameText.Follower_Rest;
        }
        else
        {
            BtnXuatChien.GetComponent<UIButton>().normalSprite = "bt_green_none";
            BtnXuatChien.GetComponent<UIButton>().hoverSprite = "bt_green_active";
            BtnXuatChien.GetComponent<UIButton>().pressedSprite = "bt_green_active";
            BtnXuatChien.transform.Find("Label").GetComponent<UILabel>().text = GameText.Follower_Deploy;
        }
    }

    public void OnClickBtnViewDetailFollower()
    {
        PopupMenuController.staticScript.PopupCharacterDetail.ShowDetailCharacter(currentChar, false);
        // The stats are redrawn when the detail popup closes.
        EventDelegate.Set(PopupMenuController.staticScript.PopupCharacterDetail.EventOnClosePopup, LoadInfoCharacter);
    }

    public void OnClickBtnRecruitment()
    {
        // The first threshold (level 15) is checked here, before the recruitment popup opens.
        if (GameManager.playerUser.mainChar.level < UnlockFollowerRecruit[0])
        {
            SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.NotEnoughLevelToUnlock, UnlockFollowerRecruit[0]));
        }
        else if (GameManager.playerUser.characters.Count > GameSetting.MaxNumberFollower)
        {
            SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.CantRecruitMoreFollower);
        }
        else
        {
            PopupMenuController.staticScript.PopupRecruitment.ShowPopup(OnSubmitRecruitment);
        }
    }

    public void OnClickIconDeTu(GameObject sender)
    {
        // The icon's GameObject name is parsed as the character index, so icons are named by the
        // index of the follower they show (1, 2, ...).
        int num = MzConverter.SafeConvertStringToInt(sender.name);
        currentFollowerIndex = num;
        LoadFollower();
    }

    public void OnclickBtnDisband()
    {
        SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.FollowerConfirmDisband, DisbandFollower);
    }

    public void OnClickBtnUpgradeNormal()
    {
        // A fixed level 15, the same as the first recruit threshold.
        if (GameManager.playerUser.mainChar.level < 15)
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.NotEnoughLevelToUnlock, 15));
        }
        else
        {
            // The popup receives the character index; LoadFollower redraws the screen when it
            // closes.
            PopupMenuController.staticScript.PopupUpgradeFollower.ShowPopup(currentFollowerIndex);
            EventDelegate.Set(PopupMenuController.staticScript.PopupUpgradeFollower.EventOnClosePopup, LoadFollower);
        }
    }

    public void OnClickBtnUpgradeSuper()
    {
        if (GameManager.playerUser.mainChar.level < GameSetting.UnlockFollowerInvidual)
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.NotEnoughLevelToUnlock, GameSetting.UnlockFollowerInvidual));
        }
        else
        {
            PopupMenuController.staticScript.PopupUpgradeFollower.ShowPopupUpgradeSuper(currentFollowerIndex);
            EventDelegate.Set(PopupMenuController.staticScript.PopupUpgradeFollower.EventOnClosePopup, LoadFollower);
        }
    }

    public void OnClickBtnUsingFollower()
    {
        SelectFollower();
    }

    public void OnClickBtnSkillFollower()
    {
        // LoadFollower is passed as the callback for when the skill popup is done.
        PopupMenuController.staticScript.PopupSkillFollower.ShowPopup(currentFollowerIndex, LoadFollower);
    }

    public void OnClickBtnTangKinhCac()
    {
        PopupMenuController.staticScript.PopupTangKinhCac.ShowPopup(currentChar, LoadFollower);
    }

    public void OnClickBtnUpgradeRedFollower()
    {
        // ReopenMenu is passed as the callback for the red upgrade popup.
        PopupMenuController.staticScript.PopupUpgradeFollowerRed.ShowPopup(currentChar, ReopenMenu);
    }
}
