/*
 * Drives a skill menu with three tabs (the equipped active slots, two passive slots, and the full
 * skill list of the main character's class) plus a swap mode for reordering the active slots.
 * Assigning CurrentState is the central switch: it clears the detail panel, then either enters
 * swap mode or shows one group and reloads its contents. Clicks on slots store the clicked object
 * and its skill in focusObj and focusSkill, which the detail panel, the select list, the upgrade
 * actions and the save paths read afterwards. Equip changes are applied to the character's
 * left_frame or right_frame, redrawn, and then posted to the server. Upgrade and reset actions
 * post requests and change local data only inside their success callbacks before reloading the
 * view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Player data is read from GameManager.playerUser on every access, and no copy is kept apart from
/// the swap backup in _listEquip.
/// </summary>
public class SkillMenuController : MzMenuController
{
    #region local

    /// <summary>
    /// EnableMenu turns its subMenu argument 0, 1 or 2 into Active, Passive or All by adding one.
    /// Swap is a mode of the active tab and is entered through the CurrentState setter.
    /// </summary>
    public enum SkillMenuState
    {
        None = 0,
        Active = 1,
        Passive = 2,
        All = 3,
        Select = 4,
        Swap = 5,

    }

    public GameObject BoxLeft;
    public GameObject BoxRight;

    public GameObject BtnActiveTab;
    public GameObject BtnPassiveTab;
    public GameObject BtnAllTab;
    public GameObject BtnSwap;
    public GameObject BtnChange;
    public GameObject BtnRemove;
    public GameObject Background;
    public GameObject GroupActiveSkill;
    public GameObject GroupPassiveSkill;
    public GameObject GroupListSkill;

    public GameObject ListSkillScroll;

    public GameObject DetailGroup;
    public GameObject LblName;
    public GameObject SkillIcon;
    public GameObject LblDescription;
    public GameObject LblProperty;
    public GameObject LblValue;
    public GameObject LblMana;
    public GameObject BtnUpgrade;
    public GameObject BtnResetSkill;
    public GameObject Highlight;

    public GameObject ChangeIcon;

    public GameObject LblHint;

    /// <summary>
    /// Cac doi tuong dung de nang cap ki nang luc hanh.
    /// </summary>
    [SerializeField]private GameObject BtnMatTich;
    [SerializeField] private GameObject BtnTangCap120;
    [SerializeField] private UILabel LblQuantityMatTich;

    /// <summary>
    /// Starts at Active, so the first EnableMenu(0) assigns the same value, the setter returns
    /// early, and only EnableMenu's own switch loads the active slots.
    /// </summary>
    private SkillMenuState _currentState = SkillMenuState.Active;

    /// <summary>
    /// hidePos parks the detail box BoxRight off-screen and showPos slides it into view. flyTime is
    /// the tween length in seconds.
    /// </summary>
    private Vector3 hidePos = new Vector3(-1000f, 0f, 0f);
    private Vector3 showPos = new Vector3(-205f, 0f, 0f);
    private float flyTime = 0.2f;

    /// <summary>
    /// The setter does nothing when the value is unchanged. Otherwise it clears the selection, then
    /// either starts swap mode or leaves it, hides all three groups and shows the one for the new
    /// tab. Values other than Active, Passive, All and Swap leave all three groups hidden.
    /// </summary>
    public SkillMenuState CurrentState
    {
        get { return _currentState; }
        set
        {
            if (value != _currentState)
            {
                _currentState = value;

                ClearDetailSkillInfo();

                if (_currentState == SkillMenuState.Swap)
                {
                    BeginSwapActiveSkill();
                }
                else
                {
                    // Runs on every non-Swap change, even when swap mode was not active. It only
                    // resets highlights and button looks, so in that case it simply reapplies the
                    // default look.
                    EndSwapActiveSkill();

                    GroupActiveSkill.SetActive(false);
                    GroupPassiveSkill.SetActive(false);
                    GroupListSkill.SetActive(false);

                    switch (value)
                    {
                        case SkillMenuState.Active:
                            GroupActiveSkill.SetActive(true);
                            LoadSkillActive();
                            break;
                        case SkillMenuState.Passive:
                            GroupPassiveSkill.SetActive(true);
                            LoadPassive();
                            break;
                        case SkillMenuState.All:
                            GroupListSkill.SetActive(true);
                            LoadListSkill();
                            break;
                    }
                }
            }
        }
    }

    //SELECT GROUP

    public GameObject GroupSkillSelect;
    public GameObject SkillSelectScroll;

    /// <summary>
    /// Always the first entry of playerUser.characters. Other code here reads playerUser.mainChar
    /// instead for level and class checks.
    /// </summary>
    public CharacterScript currentCharacter
    {
        get { return GameManager.playerUser.characters[0]; }
        set { GameManager.playerUser.characters[0] = value; }
    }

    #endregion


    /// <summary>
    /// Resets the Change and Remove buttons to their default blue look and labels, and sets the tab
    /// toggles to Active whatever subMenu is. It also rebinds the click handlers. NGUI's
    /// EventDelegate.Set replaces the delegate list, so enabling the menu repeatedly does not stack
    /// handlers.
    /// </summary>
    public override void EnableMenu(int subMenu = 0)
    {
        //SWAP BUTTON
        BtnRemove.GetComponent<UIButton>().normalSprite = "bt_blue_none";
        BtnRemove.GetComponent<UIButton>().hoverSprite = "bt_blue_active";
        BtnRemove.GetComponent<UIButton>().pressedSprite = "bt_blue_active";
        BtnRemove.transform.Find("Label").GetComponent<UILabel>().text = GameText.Skl_UnequipSkill;

        BtnChange.GetComponent<UIButton>().normalSprite = "bt_blue_none";
        BtnChange.GetComponent<UIButton>().hoverSprite = "bt_blue_active";
        BtnChange.GetComponent<UIButton>().pressedSprite = "bt_blue_active";
        BtnChange.transform.Find("Label").GetComponent<UILabel>().text = GameText.Skl_EquipSkill;
        //SWAP BUTTON


        BtnAllTab.GetComponent<UIToggle>().Set(false);
        BtnPassiveTab.GetComponent<UIToggle>().Set(false);
        BtnActiveTab.GetComponent<UIToggle>().Set(true);

        EventDelegate.Set(BtnChange.GetComponent<UIButton>().onClick, OnClickBtnChange);
        EventDelegate.Set(BtnRemove.GetComponent<UIButton>().onClick, OnClickBtnRemove);
        EventDelegate.Set(BtnSwap.GetComponent<UIButton>().onClick, OnClickBtnSwap);

        base.EnableMenu();

        ClearDetailSkillInfo();

        // The enum addition maps the menu index to a state. For example, subMenu 1 gives Passive
        // (2), and subMenu 3 gives Select (4).
        CurrentState = (SkillMenuState)subMenu + 1;

        // The setter already loads content when the state changes. This switch loads again so the
        // view also refreshes when the state was unchanged and the setter returned early.
        switch (CurrentState)
        {
            case SkillMenuState.Active:
                LoadSkillActive();
                break;
            case SkillMenuState.Passive:
                LoadPassive();
                break;
            case SkillMenuState.All:
                LoadListSkill();
                break;
        }
        // Puts the detail box at hidePos at once, without waiting for the tween that
        // ClearDetailSkillInfo started.
        BoxRight.transform.localPosition = hidePos;



        // The background sprite name is derived from the current character's code through
        // Common.StrFormSlot.
        Background.GetComponent<UISprite>().spriteName = Common.StrFormSlot(currentCharacter.characterData.code);
    }

    /// <summary>
    /// Closes the upgrade and helper popups so they do not stay open after the menu is hidden.
    /// </summary>
    public override void DisableMenu()
    {
        base.DisableMenu();

        PopupMenuController.staticScript.PopupSkillUpgrade.ClosePopup();
        PopupMenuController.staticScript.PopupHelper.ClosePopup();
    }

    /// <summary>
    /// Builds a new list on every access. It keeps the player's skills whose class matches
    /// mainChar's class and sorts them with Common.CompareSkillScriptByLevelUnlock.
    /// </summary>
    private List<SkillScript> listMainSkill
    {
        get
        {
            List<SkillScript> listSlay = new List<SkillScript>();
            for (int i = 0; i < GameManager.playerUser.listSkill.Count; i++)
            {
                if (GameManager.playerUser.listSkill[i].skillData.character_class.Equals(GameManager.playerUser.mainChar.characterData.character_class))
                {
                    listSlay.Add(GameManager.playerUser.listSkill[i]);
                }
            }

            listSlay.Sort(Common.CompareSkillScriptByLevelUnlock);
            return listSlay;
        }
    }


    private void LoadListSkill()
    {
        ListSkillScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll(listMainSkill);
    }

    public GameObject SkillPassive;
    public GameObject SkillPassive120;

    /// <summary>
    /// Slot index 0 of right_frame feeds the normal passive slot and index 1 feeds the 120 slot.
    /// LoadIcon clears any lock, so SetLockSlot must come after it to re-lock a slot when
    /// mainChar's level is below the threshold.
    /// </summary>
    private void LoadPassive()
    {
        SkillPassive.GetComponent<SkillSlotObject>().LoadIcon(GameManager.playerUser.GetSkillById(currentCharacter.right_frame[0]));
        SkillPassive120.GetComponent<SkillSlotObject>().LoadIcon(GameManager.playerUser.GetSkillById(currentCharacter.right_frame[1]));

        if(GameManager.playerUser.mainChar.level < GameSetting.unlockSkill[0])
        {
            SkillPassive.GetComponent<SkillSlotObject>().SetLockSlot(GameSetting.unlockSkill[0]);
        }

        if(GameManager.playerUser.mainChar.level < GameSetting.unlockSkill_120)
        {
            SkillPassive120.GetComponent<SkillSlotObject>().SetLockSlot(GameSetting.unlockSkill_120);
        }
    }

    public List<GameObject> listSkillEquipObj;

    /// <summary>
    /// Scans the thresholds from the highest down and returns how many slots the level opens. With
    /// thresholds such as {1, 10, 20, 30} and level 15, i=4 and i=3 fail, i=2 passes (15 ≥ 10), so
    /// it returns 2. A level below every threshold returns 0. The count is only meaningful when
    /// unlockSkill is in ascending order.
    /// </summary>
    public static int UnlockSlotByLevel(int level)
    {
        for (int i = GameSetting.unlockSkill.Length; i > 0; i--)
        {
            if (level >= GameSetting.unlockSkill[i - 1])
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// The same scan for currentCharacter.level. It is recomputed on every read, including once per
    /// loop pass in LoadSkillActive.
    /// </summary>
    private int unlockSlot
    {
        get
        {
            for (int i = GameSetting.unlockSkill.Length; i > 0; i--)
            {
                if (currentCharacter.level >= GameSetting.unlockSkill[i - 1])
                {
                    return i;
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// For each left_frame entry, unlocked slots show the equipped skill or an empty "add" slot,
    /// and locked slots show the level from unlockSkill at the same index. listSkillEquipObj and
    /// unlockSkill therefore need at least as many entries as left_frame.
    /// </summary>
    private void LoadSkillActive()
    {
        int countActive = 0;
        for (int i = 0; i < currentCharacter.left_frame.Count; i++)
        {
            if (i < unlockSlot)
            {
                if (!string.IsNullOrEmpty(currentCharacter.left_frame[i]))
                {
                    countActive++;
                    SkillScript skill = GameManager.playerUser.GetSkillById(currentCharacter.left_frame[i]);
                    listSkillEquipObj[i].GetComponent<SkillSlotObject>().LoadIcon(skill);
                }
                else
                {
                    listSkillEquipObj[i].GetComponent<SkillSlotObject>().LoadIcon(null);
                }
            }
            else
            {
                listSkillEquipObj[i].GetComponent<SkillSlotObject>().SetLockSlot(GameSetting.unlockSkill[i]);
            }
        }

        // Swapping needs two filled, unlocked slots, so the button is disabled with zero or one.
        BtnSwap.GetComponent<UIButton>().isEnabled = countActive >= 2;
    }

    /// <summary>
    /// Posts the focused skill's id. Null is passed as the failure callback, so local data only
    /// changes in AddSkillPointSucceed.
    /// </summary>
    private void AddSkillPoint()
    {
        JSONObject requestData = new JSONObject();
        requestData.AddField("skill_id", focusSkill.id);
        string data = requestData.ToString();
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlAddSkillPoint, data, AddSkillPointSucceed, null));
    }

    /// <summary>
    /// indexSlot is read first because in the passive tab the skill is taken out of its slot before
    /// its level changes and is put back into that same slot afterwards. The local skill_point
    /// decrease mirrors the point the server spent.
    /// </summary>
    private void AddSkillPointSucceed(string result)
    {
        int indexSlot = focusSkill.indexSlot;

        if (CurrentState == SkillMenuState.Passive)
        {
            GameManager.playerUser.mainChar.EquipPassive(null, focusSkill.indexSlot);
        }

        focusSkill.level += 1;
        focusSkill.SetSkill();
        GameManager.playerUser.mainChar.skill_point -= 1;

        // Redraws the detail panel first, then the current tab so the slot icons show the new
        // level.
        LoadDetailSkillInfo(focusSkill);

        switch (CurrentState)
        {
            case SkillMenuState.Active:
                LoadSkillActive();
                break;
            case SkillMenuState.Passive:
                GameManager.playerUser.mainChar.EquipPassive(focusSkill, indexSlot);
                LoadPassive();
                break;
            case SkillMenuState.All:
                LoadListSkill();
                break;
        }

        // Reopens the upgrade popup with AddSkillPoint as its callback, so another point can be
        // added straight away.
        PopupMenuController.staticScript.PopupSkillUpgrade.ShowPopup(focusSkill, AddSkillPoint);
    }

    /// <summary>
    /// focusSkill is set by LoadDetailSkillInfo and cleared by ClearDetailSkillInfo. The upgrade
    /// buttons read it.
    /// </summary>
    private SkillScript focusSkill;
    /// <summary>
    /// focusObj is the clicked slot object, and null means no slot is selected. Its name is turned
    /// into a slot index by the GetIndexSlot…ByName methods.
    /// </summary>
    private GameObject focusObj;
    /// <summary>
    /// A null skill only hides DetailGroup and leaves BoxRight where it is. Otherwise the panel is
    /// filled and slid in. 120 passives use a material-based upgrade, and every other skill uses
    /// skill points.
    /// </summary>
    private void LoadDetailSkillInfo(SkillScript skill, bool isLock = false)
    {
        if (skill != null)
        {
            // The hint shows for level-0 skills. The branches below turn it off for skills that
            // are level-locked, locked, or 120 passives.
            LblHint.SetActive(skill.level <= 0);
            GroupSkillSelect.SetActive(false);
            DetailGroup.SetActive(true);

            focusSkill = skill;

            BtnChange.GetComponent<UIButton>().isEnabled = true;

            SkillIcon.GetComponent<SkillObjectScript>().LoadIcon(skill);

            if(GameManager.playerUser.mainChar.level < skill.skillData.level_unlock)
            {
                LblHint.SetActive(false);
                SkillIcon.GetComponent<SkillObjectScript>().SetNotEnoughLevel();
            }

            LblName.GetComponent<UILabel>().text = skill.GetNameWithLevel;
            // The [rrggbb]…[-] pairs are NGUI colour tags. Passive skills show no mana line.
            LblMana.GetComponent<UILabel>().text =
                skill.skillType == SkillType.PASSIVE ? string.Empty : "[00adee]MP: " + skill.manaCost + "[-]";
            // The second paragraph is generated from skillData at TotalLevel, not at the plain
            // level field.
            LblDescription.GetComponent<UILabel>().text = "[988575]" +
                                                          skill.description + "[-]"
                    + "\n\n[988575]" +
                skill.skillData.SkillDescription(skill.TotalLevel) + "[-]";
            if (skill.IsPassive120)
            {
                LblHint.SetActive(false);
                BtnUpgrade.SetActive(false);
                BtnResetSkill.SetActive(false);
                BtnMatTich.SetActive(true);
                BtnTangCap120.SetActive(true);
                // Below max level, the material code and required amount come from the parallel
                // arrays materials and exps, both indexed by skill.nextLv. For example, 3 owned
                // against 5 required shows "3/5" and keeps the button disabled.
                if (skill.level < GameSetting.MaxSkillLevel)
                {
                    LblQuantityMatTich.gameObject.SetActive(true);
                    /// Lấy mã mặt hàng, và kinh nghiệm cần có.
                    string _code = GameManager.gameData.skill_120_config.materials[skill.nextLv];
                    int _require = GameManager.gameData.skill_120_config.exps[skill.nextLv];
                    int _quantityInInventory = 0;

                    /// Lấy thông tin mặt hàng đó trong dữ liệu và trong bao đồ
                    ItemData _data = GameManager.gameData.GetItemData(_code);
                    // A missing inventory item counts as zero owned.
                    ItemScript _item = GameManager.playerUser.GetItemByParentId(_code);
                    if (_item != null)
                    {
                        _quantityInInventory = _item.quantity;
                    }

                    /// Load dữ liệu lên UI
                    AtlasManager.LoadSprite(LblQuantityMatTich.transform.GetChild(0).gameObject, _data.code);
                    LblQuantityMatTich.text = string.Format("{0}/{1}", _quantityInInventory, _require);
                    BtnTangCap120.GetComponent<UIButton>().isEnabled = _quantityInInventory >= _require;
                }
                else
                {
                    // At max level the label shows the max-level text and the upgrade button is
                    // disabled.
                    LblQuantityMatTich.text = GameText.Lbl_MaxLv;
                    BtnTangCap120.GetComponent<UIButton>().isEnabled = false;
                }
            }
            else
            {
                LblQuantityMatTich.gameObject.SetActive(false);
                BtnMatTich.SetActive(false);
                BtnTangCap120.SetActive(false);
                BtnResetSkill.SetActive(true);
                if (isLock)
                {
                    LblHint.SetActive(false);
                    SkillIcon.GetComponent<SkillObjectScript>().SetNotEnoughLevel();
                    BtnUpgrade.SetActive(false);
                }
                else
                {
                    BtnUpgrade.SetActive(true);
                }
                // This final assignment decides whether BtnUpgrade is visible. It is shown only if
                // the skill needs no training, the character has points, the skill is below max
                // level, and the character's level reaches level_unlock.
                BtnUpgrade.SetActive(!focusSkill.skillData.require_train && currentCharacter.skill_point > 0
                                     && skill.level < GameSetting.MaxSkillLevel && !(currentCharacter.level < skill.level_unlock));
            }

            TweenPosition.Begin(BoxRight, flyTime, showPos);
        }
        else
        {
            DetailGroup.SetActive(false);
        }
    }

    /// <summary>
    /// Drops the selection and slides the detail box out. It restores the default buttons (Swap
    /// shown, Change and Remove hidden), including the passive group's own buttons, which are found
    /// by child name.
    /// </summary>
    private void ClearDetailSkillInfo()
    {
        focusSkill = null;
        focusObj = null;
        Highlight.SetActive(false);
        GroupSkillSelect.SetActive(false);
        TweenPosition.Begin(BoxRight, flyTime, hidePos);

        BtnSwap.SetActive(true);
        BtnRemove.SetActive(false);
        BtnChange.SetActive(false);

        GroupPassiveSkill.transform.Find("BtnRemove").gameObject.SetActive(false);
        GroupPassiveSkill.transform.Find("BtnChange").gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills the select list from the player's skills that are unequipped, unlocked at mainChar's
    /// level and owned by mainChar's id. The active tab takes DAMAGE skills and the passive tab
    /// takes PASSIVE skills. In any other state only the group is shown and the box slides in.
    /// </summary>
    private void ShowSelectSkill()
    {
		GroupSkillSelect.SetActive(true);
		DetailGroup.SetActive (false);
        if (CurrentState == SkillMenuState.Active)
        {
            List<SkillScript> listSelect = new List<SkillScript>();
            for (int i = 0; i < GameManager.playerUser.listSkill.Count; i++)
            {
                SkillScript skill = GameManager.playerUser.listSkill[i];
                if (skill.skillType == SkillType.DAMAGE &&
                    !skill.equipped
                    && skill.skillData.level_unlock <= GameManager.playerUser.mainChar.level
                    && skill.character_id.Equals(GameManager.playerUser.mainChar.id))
                {
                    listSelect.Add(skill);
                }
            }

            SkillSelectScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll(listSelect);
        }
        else if (CurrentState == SkillMenuState.Passive)
        {
            // This needs focusObj to be set, which happens when a passive slot is clicked. The 120
            // slot only accepts skills whose level_unlock equals unlockSkill_120.
            bool isPassive120 = focusObj.name.Equals(SkillPassive120.name);
            List<SkillScript> listSelect = new List<SkillScript>();
            if (isPassive120)
            {
                for (int i = 0; i < GameManager.playerUser.listSkill.Count; i++)
                {
                    SkillScript skill = GameManager.playerUser.listSkill[i];
                    if (skill.skillType == SkillType.PASSIVE &&
                        !skill.equipped
                        && skill.skillData.level_unlock <= GameManager.playerUser.mainChar.level
                        && skill.character_id.Equals(GameManager.playerUser.mainChar.id)
                        && skill.skillData.level_unlock == GameSetting.unlockSkill_120)
                    {
                        listSelect.Add(skill);
                    }
                }
            }
            else
            {
                for (int i = 0; i < GameManager.playerUser.listSkill.Count; i++)
                {
                    SkillScript skill = GameManager.playerUser.listSkill[i];
                    if (skill.skillType == SkillType.PASSIVE &&
                        !skill.equipped
                        && skill.skillData.level_unlock <= GameManager.playerUser.mainChar.level
                        && skill.character_id.Equals(GameManager.playerUser.mainChar.id))
                    {
                        listSelect.Add(skill);
                    }
                }
            }
            SkillSelectScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll(listSelect);
        }

        TweenPosition.Begin(BoxRight, flyTime, showPos);

    }

    //Swap
    private List<string> _listEquip;

    /// <summary>
    /// Highlights every unlocked slot and turns Remove into a red Cancel button and Change into a
    /// green Save button for the duration of swap mode.
    /// </summary>
    private void BeginSwapActiveSkill()
    {
        _listEquip = new List<string>();
        _listEquip.AddRange(currentCharacter.left_frame);
        ChangeIcon.SetActive(false);
        for (int i = 0; i < unlockSlot; i++)
        {
            listSkillEquipObj[i].GetComponent<SkillSlotObject>().Highlight.SetActive(true);
        }

        BtnSwap.SetActive(false);
        BtnRemove.SetActive(true);
        BtnChange.SetActive(true);
        //CHANGE TO CANCEL
        BtnRemove.GetComponent<UIButton>().isEnabled = true;
        BtnRemove.GetComponent<UIButton>().normalSprite = "bt_red_none";
        BtnRemove.GetComponent<UIButton>().hoverSprite = "bt_red_active";
        BtnRemove.GetComponent<UIButton>().pressedSprite = "bt_red_active";
        BtnRemove.transform.Find("Label").GetComponent<UILabel>().text = GameText.Lbl_Cancel;

        //CHANGE TO SAVE
        BtnChange.GetComponent<UIButton>().isEnabled = true;
        BtnChange.GetComponent<UIButton>().normalSprite = "bt_green_none";
        BtnChange.GetComponent<UIButton>().hoverSprite = "bt_green_active";
        BtnChange.GetComponent<UIButton>().pressedSprite = "bt_green_active";
        BtnChange.transform.Find("Label").GetComponent<UILabel>().text = GameText.Lbl_Save;
    }

    /// <summary>
    /// Undoes BeginSwapActiveSkill: it clears the selection and swap marker, removes slot
    /// highlights, and restores the blue Equip and Unequip looks.
    /// </summary>
    private void EndSwapActiveSkill()
    {
        ClearDetailSkillInfo();
        ChangeIcon.SetActive(false);
        for (int i = 0; i < unlockSlot; i++)
        {
            listSkillEquipObj[i].GetComponent<SkillSlotObject>().Highlight.SetActive(false);
        }

        BtnSwap.SetActive(true);
        BtnRemove.SetActive(false);
        BtnChange.SetActive(false);

        //SWAP BUTTON
        BtnRemove.GetComponent<UIButton>().normalSprite = "bt_blue_none";
        BtnRemove.GetComponent<UIButton>().hoverSprite = "bt_blue_active";
        BtnRemove.GetComponent<UIButton>().pressedSprite = "bt_blue_active";
        BtnRemove.transform.Find("Label").GetComponent<UILabel>().text = GameText.Skl_UnequipSkill;

        BtnChange.GetComponent<UIButton>().normalSprite = "bt_blue_none";
        BtnChange.GetComponent<UIButton>().hoverSprite = "bt_blue_active";
        BtnChange.GetComponent<UIButton>().pressedSprite = "bt_blue_active";
        BtnChange.transform.Find("Label").GetComponent<UILabel>().text = GameText.Skl_EquipSkill;
        //SWAP BUTTON
    }

    /// <summary>
    /// Maps the active slot object names to left_frame indexes. An unknown name returns -1.
    /// </summary>
    private int GetIndexSlotActiveByName(string name)
    {
        switch (name)
        {
            case "SkillSlot1":
                return 0;
            case "SkillSlot2":
                return 1;
            case "SkillSlot3":
                return 2;
            case "SkillSlot4":
                return 3;
        }
        return -1;
    }

    /// <summary>
    /// Maps the two passive slot names to right_frame indexes. An unknown name returns -1.
    /// </summary>
    private int GetIndexSlotPassiveByName(string name)
    {
        switch (name)
        {
            case "Passive":
                return 0;
            case "Passive120":
                return 1;
        }
        return -1;
    }

    /// <summary>
    /// Locked slots ignore clicks. Outside swap mode, clicking a new slot focuses it and opens its
    /// details, and clicking the focused slot again deselects it. In swap mode, the first click
    /// marks a slot, a second click on the same slot unmarks it, and a click on another slot swaps
    /// the two entries.
    /// </summary>
    public void OnClickActiveSkillEquip(GameObject sender)
    {
        if (sender.GetComponent<SkillSlotObject>().isLockSlot)
        {
            return;
        }
        BtnChange.GetComponent<UIButton>().isEnabled = true;
        if (CurrentState != SkillMenuState.Swap)
        {
            if (focusObj != sender)
            {
                focusObj = sender;
                LoadDetailSkillInfo(sender.GetComponent<SkillSlotObject>().skillScript);

                Highlight.SetActive(true);
                Highlight.transform.position = focusObj.transform.position;
                // Reparenting makes the highlight follow the slot it marks.
                Highlight.transform.parent = focusObj.transform;

                BtnSwap.SetActive(false);
                BtnChange.SetActive(true);
                BtnRemove.SetActive(true);

                // Unequip only makes sense when the slot holds a skill.
                BtnRemove.GetComponent<UIButton>().isEnabled = sender.GetComponent<SkillSlotObject>().skillScript != null;

                // The 120 passive slot hides the passive group's own Remove and Change buttons.
                bool isPassive120 = sender.gameObject.name.Equals("Passive120");

                GroupPassiveSkill.transform.Find("BtnRemove").gameObject.SetActive(!isPassive120);
                GroupPassiveSkill.transform.Find("BtnChange").gameObject.SetActive(!isPassive120);
            }
            else
            {
                ClearDetailSkillInfo();
            }
        }
        else
        {
            //Swap
            if (focusObj == null)
            {
                focusObj = sender;
                ChangeIcon.SetActive(true);
                ChangeIcon.transform.position = focusObj.transform.position;
            }
            else if (focusObj == sender)
            {
                focusObj = null;
                ChangeIcon.SetActive(false);
            }
            else
            {
                ChangeIcon.SetActive(false);
                int indexFocus = GetIndexSlotActiveByName(focusObj.name);
                int indexClick = GetIndexSlotActiveByName(sender.name);
                // The swap only changes local data. For example, marking SkillSlot1 and then
                // clicking SkillSlot3 swaps left_frame[0] and left_frame[2]. Nothing is posted
                // until Save.
                MzUtilities.SwapValue(currentCharacter.left_frame, indexFocus, indexClick);
                LoadSkillActive();

                focusObj = null;
            }
        }

    }

    /// <summary>
    /// Toggles swap mode. Leaving through this button works as Cancel. The setter reloads slots
    /// with the swapped frame, so the backup is restored after it and the slots are drawn again.
    /// </summary>
    public void OnClickBtnSwap()
    {
        if (CurrentState != SkillMenuState.Swap)
        {
            CurrentState = SkillMenuState.Swap;
        }
        else
        {
            CurrentState = SkillMenuState.Active;
            //Cancel
            currentCharacter.left_frame = _listEquip;
            LoadSkillActive();
        }
    }

    /// <summary>
    /// Outside swap mode this opens the select list. On the active tab with nothing focused, it
    /// focuses slot 0 first so the chosen skill has a target. In swap mode it works as Save: it
    /// leaves swap mode and posts the current left_frame.
    /// </summary>
    public void OnClickBtnChange()
    {
        if (CurrentState != SkillMenuState.Swap)
        {
            if (CurrentState == SkillMenuState.Active && focusObj == null)
            {
                OnClickActiveSkillEquip(listSkillEquipObj[0]);
            }

            ShowSelectSkill();
        }
        else
        {
            CurrentState = SkillMenuState.Active;
            SaveListSkillActive();
        }
    }

    /// <summary>
    /// Outside swap mode this unequips the focused slot by saving null into it. In swap mode it
    /// works as Cancel and restores the backup after the state change.
    /// </summary>
    public void OnClickBtnRemove()
    {
        if (CurrentState != SkillMenuState.Swap)
        {
            SaveSkillFrame(null);
        }
        else
        {
            CurrentState = SkillMenuState.Active;
            //Cancel
            currentCharacter.left_frame = _listEquip;
            LoadSkillActive();
        }
    }

    /// <summary>
    /// Sends the character id with the whole left_frame. The frame was already changed locally.
    /// </summary>
    void SaveListSkillActive()
    {
        //Save
        CharacterUpdateFrame requestData = new CharacterUpdateFrame();
        requestData.character_id = currentCharacter.id;
        requestData.left_frame = currentCharacter.left_frame;
        string data = MzConverter.ToJson(requestData);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlUpdateListSkillActive, data, UpdateFrameSucceed, UpdateFrameFail));
    }

    /// <summary>
    /// Sends the character id with the whole right_frame.
    /// </summary>
    void SaveListSkillPassive()
    {
        //Save
        CharacterUpdateFrame requestData = new CharacterUpdateFrame();
        requestData.character_id = currentCharacter.id;
        requestData.right_frame = currentCharacter.right_frame;
        string data = MzConverter.ToJson(requestData);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlUpdateListSkillPassive, data, UpdateFrameSucceed, UpdateFrameFail));
    }

    /// <summary>
    /// Both callbacks are empty, so the frame applied locally stays in place whatever the server
    /// answers.
    /// </summary>
    private void UpdateFrameSucceed(string result)
    {

    }

    private void UpdateFrameFail(RequestResult result)
    {

    }

    /// <summary>
    /// Equips the chosen list entry into the focused slot and closes the list.
    /// </summary>
    public void OnClickSkillSelectObject(GameObject sender)
    {
        SaveSkillFrame(sender.GetComponent<SkillInfoObject>().skillScript);
        GroupSkillSelect.SetActive(false);
    }

    /// <summary>
    /// The slot index is read from focusObj before ClearDetailSkillInfo sets focusObj to null. The
    /// order is: change locally, redraw, clear the selection, then post. States other than Active
    /// and Passive do nothing.
    /// </summary>
    private void SaveSkillFrame(SkillScript skill)
    {
        if (CurrentState == SkillMenuState.Active)
        {
            currentCharacter.EquipSkill(skill, GetIndexSlotActiveByName(focusObj.name));
            LoadSkillActive();
            ClearDetailSkillInfo();
            SaveListSkillActive();
        }
        else if (CurrentState == SkillMenuState.Passive)
        {
            currentCharacter.EquipPassive(skill, GetIndexSlotPassiveByName(focusObj.name));
            LoadPassive();
            ClearDetailSkillInfo();
            SaveListSkillPassive();
        }
    }


    public void OnClickUpgrade()
    {
        PopupMenuController.staticScript.PopupSkillUpgrade.ShowPopup(focusSkill, AddSkillPoint);
    }

    /// <summary>
    /// Tab buttons are told apart by their GameObject names.
    /// </summary>
    public void OnClickChangeTab(GameObject sender)
    {
        switch (sender.name)
        {
            case "BtnActive":
                CurrentState = SkillMenuState.Active;
                break;
            case "BtnPassive":
                CurrentState = SkillMenuState.Passive;
                break;
            case "BtnAll":
                CurrentState = SkillMenuState.All;
                break;
        }
    }

    /// <summary>
    /// A reset costs one item per level above 1. For example, at level 30 the player needs 29. With
    /// enough items a confirmation opens with ResetSkill as its callback, and otherwise a message
    /// is shown.
    /// </summary>
    public void OnClickBtnReset()
    {
        int num = 0;
        int needItem = GameManager.playerUser.mainChar.level - 1;

        ItemScript thoaiCot = GameManager.playerUser.GetItemByParentId(GameManager.gameData.smithy_config.thoaicotdon_id);
        if (thoaiCot != null)
        {
            num = thoaiCot.quantity;
        }

        if (num >= needItem)
        {
            SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.Skl_ConfirmReset, needItem), ResetSkill);
        }
        else
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.NotEnoughQuantityItem, GameText.Skl_ResetItem));
        }
    }

    private void ResetSkill()
    {
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlThoaiCot, ResetSkillSuccess));
    }

    /// <summary>
    /// On success, level-1 items are consumed, the skills are reset locally, and the menu is
    /// rebuilt with EnableMenu's default, which is the active tab.
    /// </summary>
    private void ResetSkillSuccess(string result)
    {
        ItemScript thoaiCot = GameManager.playerUser.GetItemByParentId(GameManager.gameData.smithy_config.thoaicotdon_id);

        GameManager.playerUser.UsingItem(thoaiCot, GameManager.playerUser.mainChar.level - 1);

        GameManager.playerUser.mainChar.ResetSkill();

        EnableMenu();
    }

    public void OnClickBtnHelper()
    {
        PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType(HelpsDetail.TypeHelp.SKILL_MENU));
    }

    public void OnClickBtnMatTich()
    {
        PopupMenuController.staticScript.PopupUpgradeMatTich120.ShowPopupUpgradeMatTich();
    }

    /// <summary>
    /// Checks the owned amount against the requirement for focusSkill.nextLv again before posting.
    /// Nothing happens when materials are short.
    /// </summary>
    public void OnClickBtnTangCap120()
    {
        /// Lấy mã mặt hàng, và kinh nghiệm cần có.
        string _code = GameManager.gameData.skill_120_config.materials[focusSkill.nextLv];
        ItemData _data = GameManager.gameData.GetItemData(_code);
        ItemScript _mattich = GameManager.playerUser.GetItemByParentId(_code);
        int _quantityInInventory = _mattich == null ? 0 : _mattich.quantity;
        int _require = GameManager.gameData.skill_120_config.exps[focusSkill.nextLv];

        if(_quantityInInventory >= _require)
        {
            JSONObject requestData = new JSONObject();
            requestData.AddField("skill_id", focusSkill.id);
            string data = requestData.ToString();
            // The success callback raises the level of every IsPassive120 skill in the player's
            // list, not only focusSkill. It then consumes the required materials and redraws.
            StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlAddSkillPoint, data, (string result) =>
            {
                for (int i = 0; i < GameManager.playerUser.listSkill.Count; i++)
                {
                    if (GameManager.playerUser.listSkill[i].IsPassive120)
                    {
                        GameManager.playerUser.listSkill[i].level += 1;
                        GameManager.playerUser.listSkill[i].SetSkill();
                    }
                }
                LoadPassive();
                GameManager.playerUser.UsingItem(_mattich, _require);
                LoadDetailSkillInfo(focusSkill);
                return;
            }, null));
        }
    }
}
