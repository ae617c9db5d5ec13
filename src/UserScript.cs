/*
 * Holds one player's account state: characters, items, skills, currencies and assorted counters,
 * with the operations that keep them consistent and refresh the HUD. Characters refer to items and
 * skills by id through their frame, right_frame and bonus_frame slot lists, and MarkEquippedItem
 * resolves those ids into objects once after loading. Its markOnInit flag also tells the
 * skill-bonus methods whether live character slots exist and must be re-equipped when a skill's
 * level changes. Currency updates use a remain/change pair in which a negative remain means "apply
 * the delta". AddReward routes experience, currencies, items and skill experience through the
 * other methods.
 */
using System;
using System.Collections.Generic;

public class UserScript
{
    /// <summary>
    /// Set by MarkEquippedItem after its first full pass, so later calls do nothing; while false,
    /// AddSkillBonusLevel and AddAllSkillBonusLevel change skill levels without touching character
    /// slots.
    /// </summary>
    public bool markOnInit;
    /// <summary>
    /// Ledger of bonus levels keyed by character id plus skill parent id, or the key "all"; entries
    /// whose total drops to zero or below are removed.
    /// </summary>
    public List<SkillBonusInfo> ListSkillBonusInfo = new List<SkillBonusInfo>();

    /// <summary>
    /// Only listItem, listSkill and characters start as empty lists; listMail, listQuest, inventory
    /// and the other reference properties stay null until assigned, and getNumberItemInventory
    /// writes to inventory, so inventory must be set before that property is read.
    /// </summary>
    public UserScript()
    {
        listItem = new List<ItemScript>();
        listSkill = new List<SkillScript>();
        characters = new List<CharacterScript>();
    }
    /// <summary>
    /// Player Information
    /// </summary>
    public PlayerScript player { get; set; }
    /// <summary>
    /// A List of Characters a player posibbly have, [0] is Warrior, [1] is Mage, [2] is Archer
    /// </summary>
    public List<CharacterScript> characters { get; set; }
    /// <summary>
    /// A list of Items a player have
    /// </summary>
    public List<ItemScript> listItem { get; set; }
    /// <summary>
    /// A list of Skills a player have
    /// </summary>
    public List<SkillScript> listSkill { get; set; }
    /// <summary>
    /// A list of Emails a player have
    /// </summary>
    public List<MailScript> listMail { get; set; }
    /// <summary>
    /// Size of Inventory
    /// </summary>
    public InventorySize inventory { get; set; }
    /// <summary>
    /// Counts only equipment that is not equipped, meaning gear lying in the bag, and stores the
    /// result in inventory.count as a side effect on every read. Example: 10 items, of which 6 are
    /// equipment and 2 of those are equipped, gives 4.
    /// </summary>
    public int getNumberItemInventory
    {
        get
        {
            // IsNullOrEmpty is called as an extension method, so a null listItem takes this branch
            // and still resets inventory.count to 0.
            if (listItem.IsNullOrEmpty())
            {
                inventory.count = 0;
                return 0;
            }
            else 
            { 
                int count = 0;
                for (int i = 0; i < listItem.Count; i++)
                {
                    if (listItem[i].IsEquipment && !listItem[i].equipped)
                    {
                        count++;
                    }
                }
                inventory.count = count;
                return inventory.count;
            }
            
        }
    }

    /// <summary>
    /// Returns true when the bag can take count more pieces of loose equipment; otherwise it shows
    /// a dialog and returns false. Example: size 50 with 48 used and count 3 gives 51 &gt; 50, so
    /// the dialog is shown and false is returned. Zero or negative counts always pass.
    /// </summary>
    public bool availabelForItems(int count)
    {
        if (count <= 0)
            return true;
        if (getNumberItemInventory + count <= inventory.size)
            return true;
        else
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NotEnoughSpaceForBuyAll);
            return false;
        }
    }
    /// <summary>
    /// A list of Quests a player have
    /// </summary>
    public List<QuestScript> listQuest { get; set; }
    /// <summary>
    /// Battle Report is used for Battle, it is sent after win
    /// </summary>
    public BattleReport battle_offline { get; set; }
    /// <summary>
    /// Setting is used for storing user preferences 
    /// (auto sell in getItembyCode: null = does not config, true = yes , false = no)
    /// </summary>
    public UserSetting setting { get; set; }
    /// <summary>
    /// A List of Maps
    /// </summary>
    public UserMapInfo userMapInfo { get; set; }
    /// <summary>
    /// Config of BXH
    /// </summary>
    public List<ApiRanking> configRanking { get; set; }
    /// <summary>
    /// Information about user's friends
    /// </summary>
    public FriendData friendData { get; set; }
    /// <summary>
    /// Chat history
    /// </summary>
    public List<ChatHistory> chatHistory { get; set; }
    /// <summary>
    /// Notifications on joining the game
    /// </summary>
    public List<NotifyJoinGame> notifies { get; set; }
    /// <summary>
    /// Player tutorial
    /// </summary>
    public TutorialData tutorial { get; set; }
    /// <summary>
    /// Daily rewads when the player first time login in a day. Provide: credit, tkpoint, item, silver
    /// </summary>
    public PlayerTimeBonus playerBonusItem { get; set; }
    /// <summary>
    /// Provide reward after first time player svip level up (1,2,3,4,5)
    /// </summary>
    public RewardScript rewardFirstPurchase { get; set; }
    /// <summary>
    /// List Kinh Mach has acivated
    /// </summary>
    public List<KinhMachActivated> kinh_mach_activated { get; set; }
    /// <summary>
    /// return a skill is training and require training
    /// </summary>
    public SkillRedTrain skill_train { get; set; }
    /// <summary>
    /// count days player login
    /// </summary>
    public int checkInCount { get; set; }
    /// <summary>
    /// check if player has been checkIn today
    /// </summary>
    public bool isCheckInToday { get; set; }
    /// <summary>
    /// Check if player use inaap Not use in new version, to hide buy silver button
    /// </summary>
    public bool inapp { get; set; }
    /// <summary>
    /// Countdow time to get reward online
    /// </summary>
    public int countdownOnlineReward { get; set; }    
    /// <summary>
    /// count how many time player buy boss
    /// </summary>
    public int turnBuyBossMap { get; set; }    
    /// <summary>
    /// recruit follower coin turn
    /// </summary>
    public int totalFollowerRecruitingCoin { get; set; }
     /// <summary>
     /// recruit follower silver turn
     /// </summary>
    public int totalFollowerRecruitingSilver { get; set; }
    /// <summary>
    /// fast fight turn
    /// </summary>
    public int turnFastFighting { get; set; }
    /// <summary>
    /// skill refresh coin turn
    /// </summary>
    public int turnRefreshSkill { get; set; }
    /// <summary>
    /// lucky rotation turns
    /// </summary>
    public int turnFreeLuckyRotation { get; set; }
    /// <summary>
    /// day event started at
    /// </summary>
    public int day_event_newbie { get; set; }
    /// <summary>
    /// turn iap
    /// </summary>
    public int turn_payment { get; set; }

    #region Common GetSet Infomration

    /// <summary>
    /// Index 0 is treated as the main character, so the list must hold at least one entry whenever
    /// this is read; only a null list returns null.
    /// </summary>
    public CharacterScript mainChar
    {
        get
        {
            if (characters != null)
                return characters[0];
            else
                return null;
        }
    }

    /// <summary>
    /// Returns the first character flagged as follower, or null if none is or the list is null.
    /// </summary>
    public CharacterScript followerChar
    {
        get
        {
            if (characters != null)
            {
                for (int i = 0; i < characters.Count; i++)
                {
                    if (characters[i].follower)
                    {
                        return characters[i];
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Linear search by id; every character must have a non-null id, because Equals is called on
    /// each stored id.
    /// </summary>
    public CharacterScript GetCharacterById(string id)
    {
        for (int i = 0; i < characters.Count; i++)
        {
            if (characters[i].id.Equals(id))
            {
                return characters[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Keeps at most one entry per id: a match is replaced at the same index, which keeps its
    /// position (index 0 is still the main character); otherwise the character is appended.
    /// </summary>
    public void AddOrReplaceCharacter(CharacterScript newChar)
    {
        for (int i = 0; i < characters.Count; i++)
        {
            if (characters[i].id.Equals(newChar.id))
            {
                characters[i] = newChar;
                return;
            }
        }

        characters.Add(newChar);
    }

    /// <summary>
    /// Binds saved slot ids to live objects. For each character it sets the back reference, then
    /// equips items from frame, passives from right_frame and bonus passives from bonus_frame. Any
    /// id that cannot be resolved is logged and blanked in place, so the slot reads as empty from
    /// then on.
    /// </summary>
    public void MarkEquippedItem()
    {
        if (!this.markOnInit)
        {
            for (int i = 0; i < characters.Count; i++)
            {
                // Set before any Equip...Init call, so those calls can reach this user.
                characters[i].SetUser(this);         //Set User for CharacterScript
                for (int j = 0; j < characters[i].frame.Count; j++)
                {
                    // Empty or null entries mean the slot is empty and are skipped.
                    if (!string.IsNullOrEmpty(characters[i].frame[j])) //Trang Bi
                    {
                        ItemScript item = GetItemById(characters[i].frame[j]);
                        if (item == null)
                        {
                            DebugManager.staticScript.DebugLogError("Can't find item equipped - id: " + characters[i].frame[j]);
                            characters[i].frame[j] = string.Empty;
                        }
                        else
                        {
                            characters[i].EquipItemOnInit(item, j);
                        }
                    }
                }
                for (int j = 0; j < characters[i].right_frame.Count; j++)
                {
                    if (!string.IsNullOrEmpty(characters[i].right_frame[j])) //Cong phap
                    {
                        SkillScript skill = GetSkillById(characters[i].right_frame[j]);
                        if (skill == null)
                        {
                            DebugManager.staticScript.DebugLogError("Can't find passive equipped - id: " + characters[i].right_frame[j]);
                            characters[i].right_frame[j] = string.Empty;
                        }
                        else
                        {
                            characters[i].EquipPassiveInit(skill, j);
                        }
                    }
                }
                for (int j = 0; j < characters[i].bonus_frame.Count; j++)
                {
                    if (!string.IsNullOrEmpty(characters[i].bonus_frame[j])) //Tao Hoa
                    {
                        SkillScript skill = GetSkillById(characters[i].bonus_frame[j]);
                        if (skill == null)
                        {
                            DebugManager.staticScript.DebugLogError("Can't find passive bonus equipped - id: " + characters[i].bonus_frame[j]);
                            characters[i].bonus_frame[j] = string.Empty;
                        }
                        else
                        {
                            characters[i].EquipPassiveBonusInit(skill, j);
                        }
                    }
                }
            }
            // Set only after every character is processed, so an exception part way through leaves
            // the flag false and a later call runs the whole pass again.
            this.markOnInit = true;
        }
    }

    /// <summary>
    /// Sorts listItem in place using Common.CompareItemQualityLevel; any index held from before the
    /// call no longer points to the same item.
    /// </summary>
    public void OrderListItem()
    {
        Comparison<ItemScript> comparison = new Comparison<ItemScript>(Common.CompareItemQualityLevel);
        listItem.Sort(comparison);
    }

    /// <summary>
    /// Re-tags every item whose parent_id appears in the huyentinh config. A parent_id in the
    /// huyentinh list gives HUYENTINH. Otherwise, the first stones group that contains it gives
    /// HUYENTINHSTONE. Items matching neither keep their current type.
    /// </summary>
    public void DefineHuyenTinhItem()
    {
        try
        {
            for (int i = 0; i < this.listItem.Count; i++)
            {
                // The huyentinh list is checked first, so an id listed both there and in a stones
                // group ends up as HUYENTINH.
                if (GameManager.gameData.huyentinh_config.huyentinh.Exists(x => x.Equals(this.listItem[i].parent_id)))
                {
                    this.listItem[i].itemType = ItemScript.ItemType.HUYENTINH;
                }
                else
                {
                    for (int j = 0; j < GameManager.gameData.huyentinh_config.stones.Count; j++)
                    {
                        if (GameManager.gameData.huyentinh_config.stones[j].Exists(x => x.Equals(this.listItem[i].parent_id)))
                        {
                            this.listItem[i].itemType = ItemScript.ItemType.HUYENTINHSTONE;
                            break;
                        }
                    }
                }
            }
        }
        catch { }
    }

    /// <summary>
    /// A null or empty id returns null without searching, and items with empty ids are never
    /// matched, so blank ids cannot pair up.
    /// </summary>
    public ItemScript GetItemById(string id)
    {
        if (!string.IsNullOrEmpty(id))
        {
            for (int i = 0; i < listItem.Count; i++)
            {
                if (!string.IsNullOrEmpty(listItem[i].id) && listItem[i].id.Equals(id))
                {
                    return listItem[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// With includeEquipped false, items currently equipped on a character are left out; either way
    /// a new list is returned, so changes to that list do not touch listItem.
    /// </summary>
    public List<ItemScript> GetListItemByType
        (ItemScript.ItemType itemType, bool includeEquipped = true)
    {
        List<ItemScript> listItemScript = new List<ItemScript>();
        for (int i = 0; i < this.listItem.Count; i++)
        {
            if (includeEquipped)
            {
                if (this.listItem[i].itemType == itemType)
                {
                    listItemScript.Add(this.listItem[i]);
                }
            }
            else
            {
                if (this.listItem[i].itemType == itemType && !this.listItem[i].equipped)
                {
                    listItemScript.Add(this.listItem[i]);
                }
            }
        }
        return listItemScript;
    }

    /// <summary>
    /// Returns the first item whose itemData.code matches; every item must have itemData and a code
    /// set, because Equals is called on each.
    /// </summary>
    public ItemScript GetItemByCode(string code)
    {
        for (int i = 0; i < listItem.Count; i++)
        {
            if (listItem[i].itemData.code.Equals(code))
            {
                return listItem[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns only the first item with this parent_id; use GetItemsByParentId when several stacks
    /// or copies can share it.
    /// </summary>
    public ItemScript GetItemByParentId(string parentId)
    {
        for (int i = 0; i < listItem.Count; i++)
        {
            if (listItem[i].parent_id.Equals(parentId))
            {
                return listItem[i];
            }
        }

        return null;
    }

    public List<ItemScript> GetItemsByParentId(string parentId)
    {
        List<ItemScript> listItemScript = new List<ItemScript>();
        for (int i = 0; i < listItem.Count; i++)
        {
            if (listItem[i].parent_id.Equals(parentId))
            {
                listItemScript.Add(listItem[i]);
            }
        }
        return listItemScript;
    }

    /// <summary>
    /// The result is grouped in the order of listParentId, not inventory order; a parent id given
    /// twice adds its items twice.
    /// </summary>
    public List<ItemScript> GetItemsByParentIds(List<string> listParentId)
    {
        List<ItemScript> listItemScript = new List<ItemScript>();
        for (int i = 0; i < listParentId.Count; i++)
        {
            string parentId = listParentId[i];
            for (int j = 0; j < listItem.Count; j++)
            {
                if (listItem[j].parent_id.Equals(parentId))
                {
                    listItemScript.Add(listItem[j]);
                }
            }
        }
        return listItemScript;
    }

    /// <summary>
    /// Get the list of skills of the character is equiped
    /// </summary>
    /// <param name="charId">Character idThe id of character needs to get</param>
    /// <returns>List of Skills</returns>
    public List<SkillScript> GetSkillsByCharacterId(string charId)
	{
        // Reads GameManager.playerUser.listSkill, not this instance's listSkill, and matches on
        // character_id only, so it returns every skill assigned to that character whether or not
        // it is equipped.
        List<SkillScript> listSkillScript = new List<SkillScript>();
        
        for (int j = 0; j < GameManager.playerUser.listSkill.Count; j++)
        {
            if (GameManager.playerUser.listSkill[j].character_id.Equals(charId))
            {
                listSkillScript.Add(GameManager.playerUser.listSkill[j]);
            }
        }
        
        return listSkillScript;
    }

    /// <summary>
    /// Filters on equipmentType alone, with no check of IsEquipment or equipped.
    /// </summary>
    public List<ItemScript> GetItemsByEquimentType(ItemScript.EquipmentType type)
    {
        List<ItemScript> listItemScript = new List<ItemScript>();
        for (int i = 0; i < listItem.Count; i++)
        {
            if (listItem[i].equipmentType == type)
            {
                listItemScript.Add(listItem[i]);
            }
        }
        return listItemScript;
    }

    /// <summary>
    /// Same type filter as GetListItemByType with equipped items included, minus one given item,
    /// which is compared with !=.
    /// </summary>
    public List<ItemScript> GetListItemByTypeExceptItem
        (ItemScript.ItemType itemType, ItemScript item)
    {
        List<ItemScript> listItemScript = new List<ItemScript>();
        for (int i = 0; i < this.listItem.Count; i++)
        {
            if (this.listItem[i].itemType == itemType)
            {
                if (this.listItem[i] != item)
                {
                    listItemScript.Add(this.listItem[i]);
                }
            }
        }
        return listItemScript;
    }

    /// <summary>
    /// List all equipment 
    /// </summary>
    public List<ItemScript> listEquipment
    {
        get
        {
            List<ItemScript> list = new List<ItemScript>();
            for (int i = 0; i<this.listItem.Count;i++)
            {
                if (this.listItem[i].IsEquipment)
                {
                    list.Add(this.listItem[i]);
                }
            }
            return list;
        }
    }

    /// <summary>
    /// Get list equipment in inventory (not include in player)
    /// </summary>
    public List<ItemScript> listEquipmentInInventory
    {
        get
        {
            List<ItemScript> list = new List<ItemScript>();
            for (int i = 0; i < this.listItem.Count; i++)
            {
                if (this.listItem[i].IsEquipment && !this.listItem[i].equipped)
                {
                    list.Add(this.listItem[i]);
                }
            }
            return list;
        }
    }

    /// <summary>
    /// Complement of listEquipment: everything that is not equipment, whether or not it is marked
    /// equipped.
    /// </summary>
    public List<ItemScript> listMiscellaneous
    {
        get
        {
            List<ItemScript> list = new List<ItemScript>();
            for (int i = 0; i < this.listItem.Count; i++)
            {
                if (!this.listItem[i].IsEquipment)
                {
                    list.Add(this.listItem[i]);
                }
            }
            return list;
        }
    }

    /// <summary>
    /// Swaps the stored item with the same id for the incoming one and returns whether a match was
    /// found. The new item is appended before the old one is removed, so index i still points to
    /// the old item while its characterId and characterSlot are read. The replacement ends up at
    /// the end of the list, not at the old position.
    /// </summary>
    public bool ReplaceItem(ItemScript item)
    {
        for (int i = 0; i < listItem.Count; i++)
        {
            if (listItem[i].id.Equals(item.id))
            {
                if (listItem[i].equipped) //item co trang bi nhan vat hay khong
                {
                    listItem.Add(item);
                    //----------Tháo item cũ-----
                    characters.Find(x => x.id.Equals(listItem[i].characterId)).EquipItem(item, listItem[i].characterSlot);
                    listItem.RemoveAt(i);
                }
                else
                {
                    listItem.Add(item);
                    listItem.RemoveAt(i);
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// For an equipped item, first clears every frame slot holding its id on every character, then
    /// removes the first list entry with that id. The HUD's full-inventory notice is refreshed only
    /// when something was actually removed.
    /// </summary>
    public bool RemoveItem(ItemScript item)
    {
        if (item != null)
        {
            if (item.equipped)
            {
                for (int i = 0; i < characters.Count; i++)
                {
                    for (int j = 0; j < characters[i].frame.Count; j++)
                    {
                        // Every frame entry must be non-null here, because Equals is called on it;
                        // blank slots hold string.Empty, as MarkEquippedItem writes.
                        if (characters[i].frame[j].Equals(item.id))
                        {
                            characters[i].UnequipItem(j);
                        }
                    }
                }
            }
            for (int i = 0; i < listItem.Count; i++)
            {
                if (listItem[i].id.Equals(item.id))
                {
                    listItem.RemoveAt(i);
                    HudController.staticScript.RefreshNotiFullInventory();
                    return true;
                }
            }
        }
        return false;
    }
    
    public void RemoveItemByQuality(string quality)
    {
        // Walks backwards so RemoveAt does not shift items that have not been checked yet. Only
        // loose equipment of that quality is dropped; equipped gear and non-equipment stay.
        for (int i = listItem.Count - 1 ; i >= 0 ; i--)
        {
            if (listItem[i].quality.Equals(quality) && !listItem[i].equipped && listItem[i].IsEquipment)
            {
                listItem.RemoveAt(i);
            }
        }
        HudController.staticScript.RefreshNotiFullInventory();
    }

    /// <summary>
    /// The comparison dialog is built from the new item against whatever is currently in
    /// character.listEquipItemScript[slot], so it must run before EquipItem replaces that entry.
    /// </summary>
    public void CharacterEquipItem(CharacterScript character , ItemScript item , int slot , bool showCompare = true)
    {
        if (showCompare) SystemManager.staticScript.DialogMessage.ShowMessage(item.CompareItem(character.listEquipItemScript[slot]), true);
        character.EquipItem(item, slot);
    }

    public void CharacterUnequipItem(CharacterScript character, int slot, bool showCompare = true)
    {
        if (showCompare)
        {
            // An empty item with an empty options list stands for "nothing equipped", so the
            // dialog shows the stats lost by taking off the slot's item.
            ItemScript itemTakeOff = new ItemScript();
            itemTakeOff.options = new List<ItemOption>();
            SystemManager.staticScript.DialogMessage.ShowMessage(itemTakeOff.CompareItem(character.listEquipItemScript[slot]), true);
        }
        character.UnequipItem(slot);
    }

    /// <summary>
    /// Updates every entry with this id, not just the first; entries that are null are skipped.
    /// </summary>
    public void SetEquipItem(string itemId , bool isEquiped)
    {
        if (!string.IsNullOrEmpty(itemId))
        {
            for (int i = 0; i < listItem.Count; i++)
            {
                if (listItem[i] != null && listItem[i].id.Equals(itemId))
                {
                    listItem[i].equipped = isEquiped;
                }
            }
        }
    }

    /// <summary>
    /// Consumes quantityUsing from the stored copy found by id. If it uses up the whole stack, the
    /// item is removed and true is returned. If the stack is larger, it is reduced and false is
    /// returned; for example, 5 minus 2 leaves 3 and returns false. Asking for more than the stack
    /// holds changes nothing.
    /// </summary>
    public bool UsingItem(ItemScript item , int quantityUsing)
    {
        if (item != null)
        {
            ItemScript itemScript = GetItemById(item.id);
            if (itemScript != null)
            {
                if (itemScript.quantity == quantityUsing)
                {
                    RemoveItem(itemScript);
                    return true;
                }
                else if (itemScript.quantity > quantityUsing)
                {
                    itemScript.quantity -= quantityUsing;
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// Finds the item by the configured nganphieu_id parent, removes it when change.remain is zero
    /// or less, and otherwise sets its quantity to remain. result is never reassigned, so the
    /// method returns false on every path.
    /// </summary>
    public bool SetRemainNganPhieuItem(NganPhieu_Change change)
    {
        bool result = false;
        ItemScript item = GetItemByParentId(GameManager.gameData.game_config.nganphieu_id);
        if (item != null)
        {
            if (change.remain <= 0)
            {
                RemoveItem(item);
            }
            else
            {
                item.quantity = change.remain;
            }
        }
        return result;
    }

    /// <summary>
    /// For an id already held, a non-equipment stack takes the incoming quantity as its new total
    /// rather than adding to it (held 3, incoming 5, result 5), and equipment is replaced at the
    /// same index. Only items new to the list are appended and classified against the huyentinh
    /// config, using the same rules as DefineHuyenTinhItem.
    /// </summary>
    public void AddItem(ItemScript item)
    {
        ItemScript buffer = GetItemById(item.id);
        if (buffer != null)
        {
            if (!buffer.IsEquipment)
            {
                buffer.quantity = item.quantity;
            }
            else
                listItem[listItem.IndexOf(buffer)] = item;
        }
        else
        {
            listItem.Add(item);
            try
            {
                if (GameManager.gameData.huyentinh_config.huyentinh.Exists(x => x.Equals(item.parent_id)))
                {
                    item.itemType = ItemScript.ItemType.HUYENTINH;
                }
                else
                {
                    for (int j = 0; j < GameManager.gameData.huyentinh_config.stones.Count; j++)
                    {
                        if (GameManager.gameData.huyentinh_config.stones[j].Exists(x => x.Equals(item.parent_id)))
                        {
                            item.itemType = ItemScript.ItemType.HUYENTINHSTONE;
                            break;
                        }
                    }
                }
            }
            catch { }
        }
            
        // Runs for any equipment, whether it was new or replaced an existing entry.
        if (item.IsEquipment)
        {
            HudController.staticScript.RefreshNotiFullInventory();
            HudController.staticScript.SetNotiNewEquipment(item);
        }
    }

    /// <summary>
    /// The parameter hides the listItem property, so inside this method listItem means the incoming
    /// list; each element goes through AddItem, which writes to the property.
    /// </summary>
    public void AddListItem(List<ItemScript> listItem)
    {
        for (int i = 0; i < listItem.Count; i++)
        {
            AddItem(listItem[i]);
        }
    }

    /// <summary>
    /// For each configured type in config order, every activated entry with a matching id loads its
    /// spots onto mainChar; an activated id with no config match is ignored, and a null activated
    /// list skips the whole step.
    /// </summary>
    public void InitKinhMach()
    {
        if(this.kinh_mach_activated == null)
            return;
        for (int i = 0; i < GameManager.gameData.kinh_mach_config.Count; i++)
        {
            for (int j = 0; j < this.kinh_mach_activated.Count; j++)
            {
                if (this.kinh_mach_activated[j].id_kinh_mach.Equals(GameManager.gameData.kinh_mach_config[i].id))
                {
                    LoadKinhMachType( GameManager.gameData.kinh_mach_config[i] , this.kinh_mach_activated[j].index_floor, this.kinh_mach_activated[j].index_mach );
                }
            }
        }
    }

    /// <summary>
    /// floor counts from 1 and mach is how many spots of that floor are done. Example: floor 3 and
    /// mach 2 load every spot of kinh_mach[0] and kinh_mach[1], then collect_mach[0] and [1] of
    /// kinh_mach[2]. When mach is above zero, floor must be at least 1, because the second loop
    /// indexes floor - 1.
    /// </summary>
    void LoadKinhMachType(KinhMachType type , int floor , int mach )
    {
        //For Begin
        for (int i = 0; i < floor - 1; i++)
        {
            for (int j = 0; j < type.kinh_mach[i].collect_mach.Count; j++)
            {
                mainChar.LoadActiveSpot(type.kinh_mach[i].collect_mach[j]);
            }
        }
        //For Current And Not Finish Floor
        for (int i = 0; i < mach; i++)
        {
            mainChar.LoadActiveSpot(type.kinh_mach[floor - 1].collect_mach[i]);
        }
    }

    /// <summary>
    /// Updates an existing skill by copying level, equipped, exp and character_id into the stored
    /// object, which keeps the same instance in the list. Other fields, including bonusLevel, are
    /// left untouched. An unknown id is appended.
    /// </summary>
    public void AddOrReplaceSkill(SkillScript newSkill)
    {
        for (int i = 0; i < listSkill.Count; i++)
        {
            if (listSkill[i].id.Equals(newSkill.id))
            {
                listSkill[i].level = newSkill.level;
                listSkill[i].equipped = newSkill.equipped;
                listSkill[i].exp = newSkill.exp;
                listSkill[i].character_id = newSkill.character_id;
                return;
            }
        }
        listSkill.Add(newSkill);
    }

    /// <summary>
    /// Same merge as AddOrReplaceSkill, except that bonusLevel is reset to 0 on each matched skill.
    /// Bonuses still listed in ListSkillBonusInfo are then no longer applied to that skill;
    /// AddSkillBonusLevel with isRefresh true can apply them again without counting them twice in
    /// the ledger.
    /// </summary>
    public void AddListSkillOnRefresh(List<SkillScript> newSkills)
    {
        for (int i = 0; i < newSkills.Count; i++)
        {
            SkillScript buffer = listSkill.Find(x => x.id.Equals(newSkills[i].id));
            if (buffer != null)
            {
                buffer.level = newSkills[i].level;
                buffer.bonusLevel = 0;  //belong new update
                buffer.equipped = newSkills[i].equipped;
                buffer.exp = newSkills[i].exp;
                buffer.character_id = newSkills[i].character_id;
            }
            else
            {
                listSkill.Add(newSkills[i]);
            }
        }
    }

    /// <summary>
    /// Unlike GetItemById there is no guard on the argument; every stored skill must have a
    /// non-null id.
    /// </summary>
    public SkillScript GetSkillById(string id)
    {
        for (int i = 0; i < listSkill.Count; i++)
        {
            if (listSkill[i].id.Equals(id))
            {
                return listSkill[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Copies only level and exp; an id that is not in the list is ignored.
    /// </summary>
    public void SetSkill(SkillScript skill)
    {
        for (int i = 0; i < listSkill.Count; i++)
        {
            if (listSkill[i].id.Equals(skill.id))
            {
                listSkill[i].level = skill.level;
                listSkill[i].exp = skill.exp;
                return;
            }
        }
    }

    /// <summary>
    /// Adds level to the bonus of the skill with this parent id on this character, and also records
    /// it in the ledger unless isRefresh is true. Example: +2 then -2 without refresh leaves the
    /// ledger entry at 0, so it is removed. Only the first matching skill is changed.
    /// </summary>
    public void AddSkillBonusLevel(string characterId, string skillId, int level, bool isRefresh = false)
    {
        if(!string.IsNullOrEmpty(skillId))
        {
            SkillBonusInfo skillBonusInfo = ListSkillBonusInfo.Find(x => x.characterId.Equals(characterId) && x.skillId.Equals(skillId));
            if(!isRefresh)
            {
                if (skillBonusInfo == null)
                    ListSkillBonusInfo.Add(new SkillBonusInfo(characterId, skillId, level));
                else
                {
                    skillBonusInfo.level += level;
                    if (skillBonusInfo.level <= 0)
                        ListSkillBonusInfo.Remove(skillBonusInfo);
                }
            }
            for (int i=0; i< listSkill.Count; i++)
            {
                if(listSkill[i].parent_id.Equals(skillId) && listSkill[i].character_id.Equals(characterId))
                {
                    // A follower-class skill that is equipped takes priority; the passive flag
                    // excludes followers, so at most one branch applies.
                    bool isFollowerSkill = listSkill[i].skillData.SkillClass == CharacterClass.FOLLOWER && listSkill[i].equipped ? true : false;
                    bool isPassiveSkill = listSkill[i].skillType == SkillType.PASSIVE && listSkill[i].equipped && !isFollowerSkill ? true : false;
                    // The slot index is read before the slot is cleared, so the skill goes back
                    // into the same slot even if clearing changes indexSlot.
                    int index = listSkill[i].indexSlot;
                    // When markOnInit is set, the skill is taken out of its character slot before
                    // its level is recalculated and put back afterwards, so the character drops
                    // the old bonus and applies the new one. Before markOnInit, slots are not
                    // bound yet and only the skill object changes.
                    if (isFollowerSkill && markOnInit)
                        characters.Find(x => x.id.Equals(characterId)).EquipPassiveBonus(null, listSkill[i].indexSlot);
                    else if(isPassiveSkill && markOnInit)
                        characters.Find(x => x.id.Equals(characterId)).EquipPassive(null, listSkill[i].indexSlot);
                    listSkill[i].bonusLevel += level;
                    listSkill[i].SetSkill();
                    if (isFollowerSkill && markOnInit)
                        characters.Find(x => x.id.Equals(characterId)).EquipPassiveBonus(listSkill[i], index);
                    else if (isPassiveSkill && markOnInit)
                        characters.Find(x => x.id.Equals(characterId)).EquipPassive(listSkill[i], index);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Same as AddSkillBonusLevel but stores the bonus under the fixed key "all" and applies it to
    /// every skill held by the character, with no break after the first match. A skill with both a
    /// specific bonus and the "all" bonus gets the sum of the two in bonusLevel.
    /// </summary>
    public void AddAllSkillBonusLevel(string characterId, int level, bool isRefresh = false)
    {
        string skillId = "all";
        SkillBonusInfo skillBonusInfo = ListSkillBonusInfo.Find(x => x.characterId.Equals(characterId) && x.skillId.Equals(skillId));
        if (!isRefresh)
        {
            if (skillBonusInfo == null)
                ListSkillBonusInfo.Add(new SkillBonusInfo(characterId, skillId, level));
            else
            {
                skillBonusInfo.level += level;
                if (skillBonusInfo.level <= 0)
                    ListSkillBonusInfo.Remove(skillBonusInfo);
            }
        }
        for (int i = 0; i < listSkill.Count; i++)
        {
            if (listSkill[i].character_id.Equals(characterId))
            {
                bool isFollowerSkill = listSkill[i].skillData.SkillClass == CharacterClass.FOLLOWER && listSkill[i].equipped ? true : false;
                // This flag does not exclude follower skills, but the follower branch is tested
                // first in the else-if chains, so an equipped follower skill still goes through
                // EquipPassiveBonus only.
                bool isPassiveSkill = listSkill[i].skillType == SkillType.PASSIVE && listSkill[i].equipped ? true : false;
                int index = listSkill[i].indexSlot;
                if (isFollowerSkill && markOnInit)
                    characters.Find(x => x.id.Equals(characterId)).EquipPassiveBonus(null, listSkill[i].indexSlot);
                else if (isPassiveSkill && markOnInit)
                    characters.Find(x => x.id.Equals(characterId)).EquipPassive(null, listSkill[i].indexSlot);
                listSkill[i].bonusLevel += level;
                listSkill[i].SetSkill();
                if (isFollowerSkill && markOnInit)
                    characters.Find(x => x.id.Equals(characterId)).EquipPassiveBonus(listSkill[i], index);
                else if (isPassiveSkill && markOnInit)
                    characters.Find(x => x.id.Equals(characterId)).EquipPassive(listSkill[i], index);
            }
        }
    }

    /// <summary>
    /// Experience still needed for the next main-character level. Example: exps[6] = 1000 at level
    /// 5 with 400 experience gives 600.
    /// </summary>
    public double ExpNextLevel {
        get {
            return GameManager.gameData.exps[this.mainChar.level + 1] - this.mainChar.exp;
        }
    }

    /// <summary>
    /// Experience goes to mainChar only; CheckCanLevelUp then raises every character together.
    /// </summary>
    public void AddExp(long exp)
    {
        this.mainChar.exp += exp;
        CheckCanLevelUp();
    }

    /// <summary>
    /// Each pass that crosses the threshold raises every character one level, copies the level into
    /// player.level and gives mainChar 15 stat points and 1 skill point. It then subtracts the
    /// threshold, exps[new level], which is the same value just compared. It recurses until the
    /// threshold is not met or max_level is reached. Example: level 5 with 1500 experience, exps[6]
    /// = 1000 and exps[7] = 2000 ends at level 6 with 500 experience.
    /// </summary>
    void CheckCanLevelUp()
    {
        // Both sides of the && use mainChar, so any other character's level follows the main one
        // rather than its own experience.
        if (this.mainChar.exp >= GameManager.gameData.exps[this.mainChar.level +1] && this.mainChar.level < GameManager.gameData.game_config.max_level)
        {
            for (int i=0; i< characters.Count; i++)
            {
                characters[i].level += 1;
            }
            this.player.level = this.mainChar.level;
            this.mainChar.stat_point += 15;
            this.mainChar.skill_point += 1;
            this.mainChar.exp -= GameManager.gameData.exps[this.mainChar.level];
            HudEffectController.staticScript.LevelUpeffect.Show();
            CameraManager.staticScript.CameraShake();
            CheckCanLevelUp();
        }
        // These refreshes run once per recursion level, including the last one that does not level
        // up.
        HudController.staticScript.RefreshExpBar();
        HudController.staticScript.RefreshHudAvatarPlayer(null);
    }
    
    /// <summary>
    /// A negative Remain means the server sent only a delta, so Change is added. Otherwise Remain
    /// is the new absolute balance. Example: Remain -1 with Change 200 adds 200; Remain 500 sets
    /// silver to 500 whatever Change holds.
    /// </summary>
    public void SetSilverChange(SilverChange silver_change , bool showSilverChange = false)
    {
        if (silver_change != null)
        {
            if (silver_change.Remain < 0) player.silver += silver_change.Change;
            else // Remain >= 0
            {
                player.silver = silver_change.Remain;
            }
            HudController.staticScript.RefreshHud();
        
            if (showSilverChange)
            {
                SystemManager.staticScript.DialogMessage.ShowSilverChangeMessage(silver_change);
            }
        }
    }

    /// <summary>
    /// Same remain/change rule as SetSilverChange, applied to player.coin.
    /// </summary>
    public void SetCoinChange(CoinChange coin_change, bool showCoinChange = false)
    {
        if (coin_change != null)
        {
            if (coin_change.remain < 0) player.coin += coin_change.change;
            else
            {
                player.coin = coin_change.remain;
            }
            HudController.staticScript.RefreshHud();

            if (showCoinChange)
            {
                SystemManager.staticScript.DialogMessage.ShowCoinChangeMessage(coin_change);
            }
        }
    }

    /// <summary>
    /// Always assigns remain directly, with no negative-remain delta case and no HUD refresh,
    /// unlike the other currency setters.
    /// </summary>
    public void SetMatDoPointChange(MatDoPointChange point_change , bool showCoinChange = false)
    {
        if (point_change != null)
        {
            player.matDoPoint = point_change.remain;

            if (showCoinChange)
            {
                SystemManager.staticScript.DialogMessage.ShowMatDoPointChangeMessage(point_change);
            }
        }
    }

    /// <summary>
    /// Same remain/change rule as SetSilverChange, applied to player.nganphieu.
    /// </summary>
    public void SetNganPhieuChange(NganPhieu_Change point_change , bool showCoinChange = false)
    {
        if (point_change != null)
        {
            if (point_change.remain < 0) player.nganphieu += point_change.change;
            else
            {
                player.nganphieu = point_change.remain;
            }
            HudController.staticScript.RefreshHud();

            if (showCoinChange)
            {
                SystemManager.staticScript.DialogMessage.ShowNganPhieuChangeMessage(point_change);
            }
        }
    }

    /// <summary>
    /// Applies experience first, so any level-up and its HUD refresh happen before currencies and
    /// items change. Currency setters are called with their messages off. Both items and item are
    /// applied when present, each going through AddItem's merge rules.
    /// </summary>
    public void AddReward(RewardScript reward)
    {
        if (reward != null)
        {
            AddExp(reward.exp);
            player.credit += reward.credit;
            player.tk_point += reward.tk_point;
            player.dedicate += reward.dedicate;

            if (reward.silver_change != null)
                SetSilverChange(reward.silver_change, false);

            if (reward.coin_change != null)
                SetCoinChange(reward.coin_change , false);

            if (reward.point_change != null)
                SetMatDoPointChange(reward.point_change , false);

            if (reward.nganphieu_change != null)
                SetNganPhieuChange(reward.nganphieu_change, false);

            if (reward.items != null)
            {
                AddListItem(reward.items);
            }
            if (reward.item != null)
            {
                AddItem(reward.item);
            }
            // Skill experience goes only to skills of the main character that are equipped and
            // have require_train set. The list is read from GameManager.playerUser rather than
            // from this instance.
            if (reward.exp_skill > 0)
            {
                for (int i = 0; i < GameManager.playerUser.listSkill.Count; i++)
                {
                    if (GameManager.playerUser.listSkill[i].skillData.require_train && GameManager.playerUser.listSkill[i].character_id.Equals(GameManager.playerUser.mainChar.id) && GameManager.playerUser.listSkill[i].equipped) 
                    {
                        GameManager.playerUser.listSkill[i].AddExp(reward.exp_skill);
                    }
                       
                }
            }
        }
    }
    #endregion
}
