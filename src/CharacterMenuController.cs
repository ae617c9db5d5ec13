/*
 * Drives the character screen for either the local player or another player's character, always
 * reading character index 0 of GameManager.currentUser. LoadInfoCharacter fills the labels and,
 * through LoadEquipItem, the equipment slots. Slot clicks open popups whose callbacks build a full
 * CharacterUpdateFrame and post it. Only the success callbacks change the local slots and the
 * player's item state, and then they redraw. selectedSlot, set on each slot click, is the shared
 * index those callbacks write to, and quick equip follows the same post-then-apply path for
 * several slots at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterMenuController : MzMenuController
{
    public Dictionary<FiveElements, FiveElements> listNguHanh = new Dictionary<FiveElements, FiveElements>()
    {
        {FiveElements.KIM, FiveElements.THO},
        {FiveElements.THUY,FiveElements.KIM},
        {FiveElements.MOC,FiveElements.THUY },
        {FiveElements.HOA,FiveElements.MOC },
        {FiveElements.THO,FiveElements.HOA },
    };
    public Dictionary<SlotType, List<int>> listItemNguHanh = new Dictionary<SlotType, List<int>>()
    {
        {SlotType.WEAPON, new List<int>(){ 2,7 } },
        {SlotType.HELM, new List<int>(){ 2,7 } },
        {SlotType.ARMOR, new List<int>(){ 4,10} },
        {SlotType.NECKLACE,new List<int> {4,10 } },
        {SlotType.BELT,new List<int>(){ 3,8} },
        {SlotType.RINGBOTTOM, new List<int>(){ 3,8} },
        {SlotType.GLOVE, new List<int>(){ 5,9} },
        {SlotType.JEWELRY, new List<int>(){ 5,9} },
        {SlotType.RINGTOP, new List<int>(){ 0,1} },
        {SlotType.BOOTS, new List<int>(){ 0,1}},
    };

    /// <summary>
    /// Set in Awake so other scripts, such as CharacterSlotObject, can reach this menu without
    /// holding a reference.
    /// </summary>
    public static CharacterMenuController staticScript;
    public GameObject LblTitle;
    /// <summary>
    /// Slot objects indexed by SlotType value, WEAPON at 0 through RINGBOTTOM at 10. The same index
    /// addresses currentChar.frame and needNotify.
    /// </summary>
    public List<GameObject> listCharacterSlot;
    public GameObject BasicInfoGroup;
    public GameObject LblLevel;
    public GameObject TitleClass;
    public GameObject IconStat;
    public GameObject Artwork;
    public GameObject LblHp;
    public GameObject LblMana;
    public GameObject BtnDetail;
    public GameObject BtnQuickEquip;
    public GameObject BtnTangKinhCac;
    public GameObject LblMetaPower;

    /// <summary>
    /// Values 0 to 10 are positions in the frame and slot lists. None and Unknown sit far outside
    /// that range, and Unknown is what CharacterSlotObject returns when its object name does not
    /// parse.
    /// </summary>
    public enum SlotType
    {
        WEAPON,
        HELM,
        ARMOR,
        GLOVE,
        BELT,
        BOOTS,
        MOUNT,
        NECKLACE,
        JEWELRY,
        RINGTOP,
        RINGBOTTOM,
        None = 100,
        Unknown = 404,
    }
    /// <summary>
    /// Per-slot flags stored on NotificationController, so clearing one here changes what that
    /// controller holds. Indexed by slot position.
    /// </summary>
    public List<bool> needNotify
    {
        get
        {
            return NotificationController.staticScript.characterNotify;
        }
        set
        {
            NotificationController.staticScript.characterNotify = value;
        }
    }
    /// <summary>
    /// Always character 0 of whichever user is shown. The setter writes into that user's list,
    /// which AfterViewDetailInfo uses to refresh from the local player.
    /// </summary>
    CharacterScript currentChar
    {
        get
        {
            return GameManager.currentUser.characters[0];
        }
        set
        {
            GameManager.currentUser.characters[0] = value;
        }
    }
    /// <summary>
    /// -1 until the first slot click. EquipItem, UnequipItem, UpdateFrameSucceed and CompareItem
    /// index with it, so they only work after OnClickCharacterSlot has set it.
    /// </summary>
    int selectedSlot = -1;
    /// <summary>
    /// True while viewing someone else's character. It hides the editing buttons and sends slot
    /// clicks to read-only popups.
    /// </summary>
    bool isOtherPlayer;
    bool isFriend;
    /// <summary>
    /// GameManager.currentUser must already point at the user to show, because LoadInfoCharacter
    /// reads it. The detail button is reset because ShowOtherPlayerCharacter may have relabelled or
    /// disabled it.
    /// </summary>
    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu();
        isOtherPlayer = false;
        LoadInfoCharacter();
        BtnDetail.transform.GetChild(0).GetComponent<UILabel>().text = GameText.LBL_DETAIL;
        BtnDetail.GetComponent<UIButton>().isEnabled = true;
    }
    /// <summary>
    /// Replaces GameManager.currentUser before loading, so every later currentChar read refers to
    /// the viewed user's first character. The detail button becomes a friend action: disabled when
    /// already friends, and an add-friend button otherwise, including when no friend data is
    /// loaded.
    /// </summary>
    public void ShowOtherPlayerCharacter(UserScript user)
    {
        GameManager.currentUser = user;
        isOtherPlayer = true;
        isFriend = false;
        LoadInfoCharacter();
        if (GameManager.playerUser.friendData != null)
        {
            if (GameManager.playerUser.friendData.IsFriend(user.player.id))
            {
                BtnDetail.transform.GetChild(0).GetComponent<UILabel>().text = GameText.LBL_ONFRIENDLIST;
                BtnDetail.GetComponent<UIButton>().isEnabled = false;
                isFriend = true;
            }
            else
            {
                BtnDetail.transform.GetChild(0).GetComponent<UILabel>().text = GameText.LBL_ADDFRIEND;
                BtnDetail.GetComponent<UIButton>().isEnabled = true;
            }
        }
        else
        {
            BtnDetail.transform.GetChild(0).GetComponent<UILabel>().text = GameText.LBL_ADDFRIEND;
            BtnDetail.GetComponent<UIButton>().isEnabled = true;
        }
    }
    public override void DisableMenu()
    {
        base.DisableMenu();
        // With currentUser cleared, the next opening must set it again before LoadInfoCharacter
        // runs.
        GameManager.currentUser = null;
        PopupMenuController.staticScript.PopupCharacterSlotInfo.ClosePopup();
        PopupMenuController.staticScript.PopupCharacterDetail.ClosePopup();
        PopupMenuController.staticScript.PopupSelectItem.ClosePopup();
        PopupMenuController.staticScript.PopupCompare.ClosePopup();
        PopupMenuController.staticScript.PopupItemUpgrade.ClosePopup();
    }
    void Awake()
    {
        staticScript = this;
    }
    /// <summary>
    /// Redraws the whole screen from currentChar. It runs after every successful equip or unequip,
    /// and after the upgrade, detail and other popups close.
    /// </summary>
    void LoadInfoCharacter()
    {
        BtnTangKinhCac.SetActive(!isOtherPlayer);
        LblTitle.GetComponent<UILabel>().text = GameManager.currentUser.player.name;
        LoadEquipItem();
        // Four lines in label order: strength, dexterity, energy, vitality.
        string basicInfo1 = string.Format("{0}\n{1}\n{2}\n{3}",
            currentChar.TotalStrength, currentChar.TotalDexterity,
            currentChar.TotalEnergy, currentChar.TotalVitality);
        BasicInfoGroup.transform.Find("LblValue").GetComponent<UILabel>().text = basicInfo1;

        string basicInfo2 = string.Format("{0}-{1}\n{2}\n{3}\n{4}",
            currentChar.SumMinDamage.ToString("0"), currentChar.SumMaxDamage.ToString("0"),
            currentChar.TotalAccuracy.ToString("0"), currentChar.TotalDodge.ToString("0"), currentChar.StrTotalAttackSpeed);
        BasicInfoGroup.transform.Find("LblValue2").GetComponent<UILabel>().text = basicInfo2;

        LblLevel.GetComponent<UILabel>().text = currentChar.level.ToString();
        // The sprite name is built from the lower-cased class; for example, a class "Warrior"
        // gives "name_warrior".
        TitleClass.GetComponent<UISprite>().spriteName = "name_" + currentChar.characterData.character_class.ToLower();
        AtlasManager.LoadSprite(IconStat, currentChar.characterData.GetIconStat);
        TitleClass.GetComponent<UISprite>().MakePixelPerfect();
        LblHp.GetComponent<UILabel>().text = currentChar.TotalHealth.ToString();
        LblMana.GetComponent<UILabel>().text = currentChar.TotalMana.ToString();
        LblMetaPower.GetComponent<UILabel>().text = GameText.METAPOWER + ": " + currentChar.numMetaPower;
        AtlasManager.LoadResourcesTexture(Artwork, "Artwork/art_" + currentChar.characterData.code, true);

    }

    /// <summary>
    /// Walks every frame position, drawing each slot's item or an empty slot, together with its
    /// notify marker.
    /// </summary>
    private void LoadEquipItem()
    {
        for (int i = 0; i < currentChar.frame.Count; i++)
        {
            if (!isOtherPlayer)
            {
                // For the local player, a slot's flag is cleared when no unequipped, equippable
                // item of the matching type exists. The type is the slot index plus one, clamped
                // to 10, so i = 9 and i = 10 both test type 10.
                if (!GameManager.playerUser.listItem.Exists(x => ((int)x.itemType == Mathf.Clamp(i + 1, 1, 10) && !x.equipped && currentChar.CanEquipAnItem(x))))
                    needNotify[i] = false;
                BtnQuickEquip.SetActive(true);
            }
            else
                BtnQuickEquip.SetActive(false);
            if (!string.IsNullOrEmpty(currentChar.frame[i]))
            {
                ItemScript equipedItem = GameManager.currentUser.GetItemById(currentChar.frame[i]);
                listCharacterSlot[i].GetComponent<CharacterSlotObject>().LoadItem(equipedItem);
                // Markers never show on another player's character.
                listCharacterSlot[i].GetComponent<CharacterSlotObject>().Notify.SetActive(needNotify[i] && !isOtherPlayer);
            }
            else
            {
                listCharacterSlot[i].GetComponent<CharacterSlotObject>().LoadItem(null);
                listCharacterSlot[i].GetComponent<CharacterSlotObject>().Notify.SetActive(needNotify[i] && !isOtherPlayer);
            }
        }
        BtnQuickEquip.GetComponent<UIButton>().isEnabled = NotificationController.staticScript.needNotifyCharacterHud;
    }
    public void OnClickCharacterSlot(GameObject sender)
    {
        // selectedSlot comes from the slot object's name parsed into SlotType.
        selectedSlot = (int)sender.GetComponent<CharacterSlotObject>().slotType;
        ItemScript.ItemType slotType = sender.GetComponent<CharacterSlotObject>().itemType;
        ItemScript slotItem = sender.GetComponent<CharacterSlotObject>().itemScript;
        if (isOtherPlayer)
        {
            if (slotItem != null)
                PopupMenuController.staticScript.PopupCharacterSlotInfo.LoadItemOtherPlayer(slotItem, CompareItem);
        }
        else
        {
            if (slotItem != null)
            {
                // Opening a filled slot clears its marker. The popup receives the unequip, change
                // and upgrade callbacks.
                needNotify[selectedSlot] = false;
                listCharacterSlot[selectedSlot].GetComponent<CharacterSlotObject>().Notify.SetActive(false);
                PopupMenuController.staticScript.PopupCharacterSlotInfo.LoadItem(slotItem, UnequipItem, ChangeItem, UpgradeItem);
            }
            else
            {
                // An empty slot offers every unequipped item of the slot's type, sorted with
                // Common.CompareItemPower. Picking one goes through EquipItem.
                List<ItemScript> listItemSlots = new List<ItemScript>();
                for (int i = 0; i < GameManager.playerUser.listItem.Count; i++)
                    if (GameManager.playerUser.listItem[i].itemType == slotType && !GameManager.playerUser.listItem[i].equipped)
                        listItemSlots.Add(GameManager.playerUser.listItem[i]);

                if (!listItemSlots.IsNullOrEmpty())
                {
                    var compareItem = new Comparison<ItemScript>(Common.CompareItemPower);
                    listItemSlots.Sort(compareItem);
                    PopupMenuController.staticScript.PopupSelectItem.ShowPopup(listItemSlots, EquipItem, null, currentChar.characterClass, currentChar.gender);
                }
                else
                {
                    // With nothing to offer, the marker is cleared as well, so the slot stops
                    // prompting.
                    needNotify[selectedSlot] = false;
                    SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MES_NOEQUIPMENT);
                }
            }
        }
    }
    /// <summary>
    /// Builds one frame entry per slot, in slot order. Flagged slots get the first candidate from a
    /// filtered, sorted list, and every other slot keeps its current id. Only slots that change are
    /// recorded in listQuickEquip, paired with their index, so the success callback touches only
    /// those.
    /// </summary>
    public void OnClickBtnQuickEquip()
    {
        CharacterUpdateFrame updateFrame = new CharacterUpdateFrame();
        updateFrame.character_id = currentChar.id;
        updateFrame.frame = new List<string>();
        // Records that one ring slot has already taken a ring during this pass.
        bool flag = false;//check bien ring
        List<KeyValuePair<int, ItemScript>> listQuickEquip = new List<KeyValuePair<int, ItemScript>>();
        for (int i = 0; i < listCharacterSlot.Count; i++)
        {
            if (needNotify[i])
            {
                ItemScript.ItemType slotType = listCharacterSlot[i].GetComponent<CharacterSlotObject>().itemType;
                int currentPower = 0;
                if (listCharacterSlot[i].GetComponent<CharacterSlotObject>().itemScript != null)
                    currentPower = listCharacterSlot[i].GetComponent<CharacterSlotObject>().itemScript.meta_power;
                List<ItemScript> listItemSlots = new List<ItemScript>();
                for (int j = 0; j < GameManager.playerUser.listItem.Count; j++)
                {
                    ItemScript item = GameManager.playerUser.listItem[j];
                    // A candidate must match the slot type, beat the equipped item's meta_power (0
                    // for an empty slot), be equippable and not be equipped. For example, an
                    // equipped power of 120 with spares of 100, 150 and 200 leaves 150 and 200.
                    if (item.itemType == slotType && item.meta_power > currentPower && currentChar.CanEquipAnItem(item) && !item.equipped)
                        listItemSlots.Add(item);
                }

                var compareItem = new Comparison<ItemScript>(Common.CompareItemPower);
                listItemSlots.Sort(compareItem);
                if (!listItemSlots.IsNullOrEmpty())
                {
                    // Both ring slots draw from the same kind of pool. The first ring slot takes
                    // entry 0, so the second takes entry 1, and it keeps its current ring when
                    // only one candidate exists.
                    if (slotType == ItemScript.ItemType.RING)
                    {
                        if (flag == false)
                        {
                            updateFrame.frame.Add(listItemSlots[0].id);
                            listQuickEquip.Add(new KeyValuePair<int, ItemScript>(i, listItemSlots[0]));
                            flag = true;
                        }
                        else
                        {
                            if (listItemSlots.Count >= 2)
                            {
                                updateFrame.frame.Add(listItemSlots[1].id);
                                listQuickEquip.Add(new KeyValuePair<int, ItemScript>(i, listItemSlots[1]));
                            }
                            else
                                updateFrame.frame.Add(currentChar.frame[i]);
                        }
                    }
                    else
                    {
                        updateFrame.frame.Add(listItemSlots[0].id);
                        listQuickEquip.Add(new KeyValuePair<int, ItemScript>(i, listItemSlots[0]));
                    }
                }
                else updateFrame.frame.Add(currentChar.frame[i]);
            }
            else
                updateFrame.frame.Add(currentChar.frame[i]);
        }

        // The whole frame is posted. Local slots and items change only in the success callback.
        string param = MzConverter.ToJson(updateFrame);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlUpdateFrame, param, result =>
               {
                   QuickEquipSuccess(result, listQuickEquip);
               }));

    }
    /// <summary>
    /// The response text is not read. Each recorded slot is redrawn, its flag cleared and the item
    /// marked equipped on the player, followed by one full redraw.
    /// </summary>
    private void QuickEquipSuccess(string result, List<KeyValuePair<int, ItemScript>> listQuickEquip)
    {
        for (int i = 0; i < listQuickEquip.Count; i++)
        {
            listCharacterSlot[listQuickEquip[i].Key].GetComponent<CharacterSlotObject>().LoadItem(listQuickEquip[i].Value);
            needNotify[listQuickEquip[i].Key] = false;
            GameManager.playerUser.CharacterEquipItem(currentChar, listQuickEquip[i].Value, listQuickEquip[i].Key, true);
        }
        LoadInfoCharacter();
    }
    /// <summary>
    /// Callback from the item picker. Items passing IsRealFukingHuyenTinh are refused, with a
    /// message naming the required level and tower, when a config exists and the player has not
    /// unlocked them. Otherwise the frame is copied with the selected slot replaced by the item id.
    /// </summary>
    private void EquipItem(ItemScript item)
    {
        GameObject slotObject = listCharacterSlot[selectedSlot];
        if (slotObject != null)
        {
            if (GameManager.gameData.huyentinh_config != null && item.IsRealFukingHuyenTinh && !currentChar.userInfo.player.IsUnlockHuyenTinh())
            {
                int level = GameManager.gameData.huyentinh_config.level_require;
                int tower = GameManager.gameData.huyentinh_config.tower_require;
                SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.NotRequirementForHuyenTinhMenu, level, tower));
                return;
            }
            CharacterUpdateFrame updateFrame = new CharacterUpdateFrame();
            updateFrame.character_id = currentChar.id;
            updateFrame.frame = new List<string>();
            for (int i = 0; i < currentChar.frame.Count; i++)
            {
                if (i == selectedSlot)
                    updateFrame.frame.Add(item.id);
                else
                    updateFrame.frame.Add(currentChar.frame[i]);
            }
            // Null entries become empty strings, so the posted frame holds a string at every
            // position.
            for (int i = 0; i < updateFrame.frame.Count; i++)
            {
                if (string.IsNullOrEmpty(updateFrame.frame[i]))
                    updateFrame.frame[i] = string.Empty;
            }
            UpdateCharacterFrame(updateFrame, item);
        }
        else
            Debug.LogWarning("Can't find slot type: " + item.itemType);
    }
    /// <summary>
    /// Works like EquipItem but writes an empty id at the selected slot and passes no item, which
    /// UpdateFrameSucceed treats as an unequip.
    /// </summary>
    private void UnequipItem(ItemScript item)
    {
        GameObject slotObject = listCharacterSlot[selectedSlot];
        if (slotObject != null)
        {
            CharacterUpdateFrame updateFrame = new CharacterUpdateFrame();
            updateFrame.character_id = currentChar.id;
            updateFrame.frame = new List<string>();
            for (int i = 0; i < currentChar.frame.Count; i++)
            {
                if (i == selectedSlot)
                    updateFrame.frame.Add(string.Empty);
                else
                    updateFrame.frame.Add(currentChar.frame[i]);
            }
            for (int i = 0; i < updateFrame.frame.Count; i++)
            {
                if (string.IsNullOrEmpty(updateFrame.frame[i]))
                    updateFrame.frame[i] = string.Empty;
            }
            UpdateCharacterFrame(updateFrame, null);
        }
        else
            Debug.LogWarning("Can't find slot type: " + item.itemType);
    }
    /// <summary>
    /// Offers unequipped items of the same type, except the one in the slot, sorted the same way.
    /// The choice goes through EquipItem, so it replaces the selected slot.
    /// </summary>
    private void ChangeItem(ItemScript item)
    {
        List<ItemScript> listChangeSlot = new List<ItemScript>();
        for (int i = 0; i < GameManager.playerUser.listItem.Count; i++)
        {
            ItemScript itemChange = GameManager.playerUser.listItem[i];
            if (itemChange.itemType == item.itemType && !itemChange.equipped && !itemChange.id.Equals(item.id))
                listChangeSlot.Add(itemChange);
        }
        var compareItem = new Comparison<ItemScript>(Common.CompareItemPower);
        listChangeSlot.Sort(compareItem);

        // For rings, the items in the local player's two ring slots are also dropped. Remove
        // leaves the list unchanged when an item is not in it.
        if (item != null && item.itemType == ItemScript.ItemType.RING)
        {
            ItemScript ringTop = GameManager.playerUser.GetItemById(GameManager.playerUser.characters[0].frame[(int)SlotType.RINGTOP]);
            ItemScript ringBot = GameManager.playerUser.GetItemById(GameManager.playerUser.characters[0].frame[(int)SlotType.RINGBOTTOM]);
            listChangeSlot.Remove(ringTop);
            listChangeSlot.Remove(ringBot);
        }
        PopupMenuController.staticScript.PopupSelectItem.ShowPopup(listChangeSlot, EquipItem, item, currentChar.characterClass, currentChar.gender);
    }
    /// <summary>
    /// Items with free sockets are refused. Otherwise the upgrade popup's close event is set to
    /// LoadInfoCharacter so changed stats appear once it closes; EventDelegate.Set replaces any
    /// earlier handler on that event.
    /// </summary>
    void UpgradeItem(ItemScript item)
    {
        if (item.socketAvailable > 0)
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.CannotUpgradeHuyenTinhWithSocketAvailable);
        else
        {
            EventDelegate.Set(PopupMenuController.staticScript.PopupItemUpgrade.EventOnClosePopup, LoadInfoCharacter);
            PopupMenuController.staticScript.PopupItemUpgrade.ShowPopupUpgrade(item);
        }
    }
    /// <summary>
    /// Shared post step for equip and unequip. The item reaches the success handler through the
    /// closure, and null means unequip.
    /// </summary>
    private void UpdateCharacterFrame(CharacterUpdateFrame updateFrame, ItemScript item)
    {
        string param = MzConverter.ToJson(updateFrame);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlUpdateFrame, param, result =>
           {
               UpdateFrameSucceed(result, item);
           }));
    }
    /// <summary>
    /// Applies the change to selectedSlot as it stands when the response arrives, then redraws.
    /// </summary>
    private void UpdateFrameSucceed(string result, ItemScript item)
    {
        GameObject slotObject = listCharacterSlot[selectedSlot];
        if (item != null)
        {
            slotObject.GetComponent<CharacterSlotObject>().LoadItem(item);
            needNotify[(int)slotObject.GetComponent<CharacterSlotObject>().slotType] = false;
            GameManager.playerUser.CharacterEquipItem(currentChar, item, selectedSlot, true);
        }
        else
        {
            slotObject.GetComponent<CharacterSlotObject>().LoadItem(null);
            GameManager.playerUser.CharacterUnequipItem(currentChar, selectedSlot, true);
        }
        LoadInfoCharacter();
    }
    /// <summary>
    /// Used from the other-player popup. It compares the viewed item with whatever the local
    /// player's main character wears in the same slot, or shows a message when that slot is empty.
    /// </summary>
    private void CompareItem(ItemScript focusItem)
    {
        ItemScript equippedItem = GameManager.playerUser.GetItemById(GameManager.playerUser.mainChar.frame[selectedSlot]);
        if (equippedItem != null)
        {
            PopupMenuController.staticScript.PopupCompare.ShowPopup(equippedItem, focusItem, null);
        }
        else
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NoEquipAnyItem);
    }
    /// <summary>
    /// For another player this is the add-friend button, and it does nothing once they are a
    /// friend. For the local player it opens the detail popup and reloads when the popup closes.
    /// </summary>
    public void OnClickCharacterDetail()
    {
        if (isOtherPlayer)
        {
            if (!isFriend)
                HomeMenuController.staticScript.AddFriend(GameManager.currentUser.player.id, GameManager.currentUser.player.name);
        }
        else
        {
            PopupMenuController.staticScript.PopupCharacterDetail.ShowDetailCharacter(GameManager.playerUser.characters[0], true);
            EventDelegate.Set(PopupMenuController.staticScript.PopupCharacterDetail.EventOnClosePopup, AfterViewDetailInfo);
        }
    }
    private void AddFriendSucceed(string result)
    {
        SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.FRI_SendFriendRequest, GameManager.currentUser.player.name));
    }

    void AfterViewDetailInfo()
    {
        // Copies the local player's first character into currentUser so the screen reflects
        // changes made in the detail popup.
        currentChar = GameManager.playerUser.characters[0];
        LoadInfoCharacter();
    }

    public void OnClickBtnTangKinhCac()
    {
        // LoadInfoCharacter is handed over as the callback, so the screen redraws from the popup's
        // changes.
        PopupMenuController.staticScript.PopupTangKinhCac.ShowPopup(currentChar, LoadInfoCharacter);
    }
}
/// <summary>
/// Request body serialized to JSON for the frame update: the character id and one item id per slot
/// position, with an empty string for an empty slot.
/// </summary>
public class CharacterUpdateFrame
{
    public string character_id;
    public List<string> frame;
    public List<string> left_frame;
    public List<string> right_frame;
}
