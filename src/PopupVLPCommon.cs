/*
 * Provides the parts shared by the popup's tabs: a filter popup that builds one button per option
 * and reports the chosen index, and item and skill tab controllers that sort game data into
 * per-category lists. Each tab loads its data, then passes its category names to
 * PopupVlpFilter.SetButtonsContent with a callback. That call immediately selects index 0, so the
 * callback fills the InfiniteScroll with the matching list. Scroll entries (PopupVlpItem,
 * PopupVlpSkill) keep the data object they display, and clicks on them move a shared focus border
 * and refresh the detail labels. PopupVlpItemEffect animates set-item borders by cycling atlas
 * sprites.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Text;

#region FILTER
/// <summary>
/// Popup with one button per option. btnDefault carries entry 0 and cloned buttons carry the rest.
/// Choosing any option writes its text onto btnFilter, reports the index and closes the popup.
/// </summary>
public class PopupVlpFilter : MonoBehaviour
{
    public delegate void OnHideMe();
    public delegate void OnShowMe();

    public delegate void OnOptionButtonClick(int index);

    public UILabel lblTitle;
    public UIButton btnClose;
    public UIButton btnFilter;
    public Transform buttonsGroup;
    public Transform btnDefault;
    /// <summary>
    /// Option texts from the last SetButtonsContent call. onButtonClick indexes into this array and
    /// ShowMe reads its length.
    /// </summary>
    string[] tempContents;

    public int selectedId;

    public OnShowMe onShowMe;
    public OnHideMe onHideMe;
    /// <summary>
    /// Set by SetButtonsContent and replaced on every call, so only the most recently loaded tab
    /// receives clicks.
    /// </summary>
    OnOptionButtonClick onOptionButtonClick;

    public void ShowMe()
    {
        // With zero or one option there is nothing to choose, so the popup stays hidden, though
        // onShowMe still fires.
        if (tempContents != null && tempContents.Length > 1)
            gameObject.SetActive(true);
        if (onShowMe != null)
            onShowMe();
    }

    public void HideMe()
    {
        if (onHideMe != null)
            onHideMe();
        gameObject.SetActive(false);
    }

    void Awake()
    {
        // The close button hides the popup without choosing an option, so no callback runs.
        EventDelegate.Set(btnClose.onClick, HideMe);
    }

    public void SetButtonsContent(string[] optionsContent, OnOptionButtonClick onOptionButtonClick = null, string title = "")
    {
        if (string.IsNullOrEmpty(title))
            title = GameText.LBL_FILTER;
        tempContents = optionsContent;

        // Child 0 is the template button and is kept; every clone from an earlier call is
        // destroyed.
        for (int i = 1; i < buttonsGroup.childCount; i++)
            Destroy(buttonsGroup.GetChild(i).gameObject);

        lblTitle.text = title;

        // Rows of three, at least one. Example: 11 options give (11 + 11 % 3) / 3 = (11 + 2) / 3 =
        // 4 rows, so the background becomes 490 by 264.
        int rowCount = Mathf.Max((optionsContent.Length + optionsContent.Length % 3) / 3, 1);
        Vector2 detailSize = new Vector2(490, 66 * rowCount);
        buttonsGroup.GetComponent<UISprite>().SetRect(-detailSize.x / 2, -detailSize.y / 2f, detailSize.x, detailSize.y);

        Transform defaultButton = buttonsGroup.GetChild(0);
        defaultButton.gameObject.SetActive(false);
        float difPos = 10f;
        Vector2 tempSizeButton, size = defaultButton.GetComponent<BoxCollider2D>().size;
        tempSizeButton = new Vector2(size.x, defaultButton.GetComponent<BoxCollider2D>().size.y);
        // Each cell is a third of the 490 width and 66 high, less the 10 spacing, giving about
        // 153.33 by 56.
        Vector2 buttonSemiSize = new Vector2(detailSize.x / 3 - difPos, 66 - difPos);
        int rowId = 0;
        // Entry 0 belongs to btnDefault, so only entries 1 to Length - 1 get cloned buttons; clone
        // i shows optionsContent[i + 1].
        for (int i = 0; i < optionsContent.Length - 1; i++)
        {
            Transform tempButton = (Transform)Instantiate(defaultButton);
            tempButton.parent = defaultButton.parent;
            tempButton.localScale = Vector3.one;

            // Every third clone starts a new row, and i % 3 gives the column.
            if (i > 0 && i % 3 == 0)
                rowId++;

            tempButton.localPosition = new Vector2(buttonSemiSize.x * (i % 3) - (detailSize.x / 2 - buttonSemiSize.x / 2) + difPos * 3 / 2, rowId * -buttonSemiSize.y + (detailSize.y / 2 - buttonSemiSize.y / 2) - difPos * rowCount / 2);
            tempButton.GetChild(0).GetComponent<UILabel>().text = optionsContent[i + 1];
            // The handler reads the clone's sibling index when it is clicked and passes it on as
            // the option index into tempContents.
            EventDelegate.Set(tempButton.GetComponent<UIButton>().onClick, delegate () { onButtonClick(tempButton.GetSiblingIndex()); });
            tempButton.gameObject.SetActive(true);
        }

        btnDefault.GetChild(0).GetComponent<UILabel>().text = optionsContent[0];
        EventDelegate.Set(btnDefault.GetComponent<UIButton>().onClick, delegate () { onButtonClick(btnDefault.GetSiblingIndex()); });


        // The callback is stored before index 0 is selected. Loading options therefore reports
        // index 0 to the caller at once and closes the popup; the tabs rely on this to show their
        // first list.
        this.onOptionButtonClick = onOptionButtonClick;
        onButtonClick(0);
    }

    public void SetOptionActive(int index, bool active)
    {
        // Index 0 or below refers to btnDefault; higher indexes refer to children of buttonsGroup.
        if (index > 0)
        {
            if (buttonsGroup.GetChild(index) != null)
                buttonsGroup.GetChild(index).GetComponent<UIButton>().isEnabled = active;
        }
        else btnDefault.GetComponent<UIButton>().isEnabled = active;
    }

    /// <summary>
    /// Shared by every option button. It labels btnFilter with the chosen text unless that entry is
    /// null, notifies the caller, then hides the popup.
    /// </summary>
    void onButtonClick(int index)
    {
        if (tempContents[index] != null)
            btnFilter.transform.Find("Text").GetComponent<UILabel>().text = tempContents[index];
        if (onOptionButtonClick != null)
            onOptionButtonClick(index);

        HideMe();
    }
}
#endregion

#region Items
/// <summary>
/// Controller for the two item tabs. It is not a component: it sorts items into category lists and
/// drives the scroll list and the detail panel, and its coroutine runs on scrlItemsList.
/// </summary>
[System.Serializable]
public class Popup_VLP_Tab_Items
{
    public UISprite sprItemIcon;
    public UILabel lblItemName;
    public UILabel lblItemType;
    public UILabel lblItemSetInfo;
    public InfiniteScroll scrlItemsList;
    public PopupVlpItem sampleItemPrefab;
    public Transform focusBorder;

    /// <summary>
    /// Item whose details are shown. It is compared by reference against each scroll entry's
    /// tempItemData.
    /// </summary>
    ItemScript focusingItem;
    /// <summary>
    /// One list per equipFilterData entry: slot 0 holds every equipment item, and slots 1 to 10
    /// hold one equipment type each.
    /// </summary>
    List<ItemScript>[] loadedEquips;
    List<ItemScript> loadedItems;
    /// <summary>
    /// 0 for the equipment tab and 1 for the other item tab, as passed in by the popup.
    /// </summary>
    int loadedType;
    int filterId;

    string[] equipFilterData = { GameText.ITEM_TYPE_ALL, GameText.ITEM_TYPE_WEAPON, GameText.ITEM_TYPE_HELM, GameText.ITEM_TYPE_ARMOR, GameText.ITEM_TYPE_GLOVE, GameText.ITEM_TYPE_BELT, GameText.ITEM_TYPE_BOOTS, GameText.ITEM_TYPE_RING, GameText.ITEM_TYPE_NECKLACE, GameText.ITEM_TYPE_JEWELRY, GameText.ITEM_TYPE_MOUNT };

    /// <summary>
    /// The list on show: for type 0 or below, the equipment bucket chosen by filterId; otherwise
    /// all non-equipment items, whatever filterId is.
    /// </summary>
    List<ItemScript> currentList { get { return loadedType <= 0 ? loadedEquips[filterId] : loadedItems;} }
    #region Functions

    /// <summary>
    /// Rebuilds both groupings, then configures the filter. That call selects index 0 and so fills
    /// the scroll through doneReload.
    /// </summary>
    public void LoadItemsData(List<ItemData> items, PopupVlpFilter filter, int type)
    {
        loadedType = type;
        filterId = 0;

        focusingItem = null;
        // Parking the border under the scroll root marks that no entry holds the focus;
        // setFocusBorder and onScrlItemUpdate test for this.
        focusBorder.SetParent(scrlItemsList.transform);
        focusBorder.gameObject.SetActive(false);
        // Lists are cleared and reused on later loads instead of reallocated.
        if (loadedEquips != null)
        {
            for (int i = 0; i < loadedEquips.Length; i++)
                loadedEquips[i].Clear();
        }
        else
        { 
            loadedEquips = new List<ItemScript>[equipFilterData.Length];
            for (int i = 0; i < loadedEquips.Length; i++)
                loadedEquips[i] = new List<ItemScript>();
        }

        if (loadedItems != null)
            loadedItems.Clear();
        else
            loadedItems = new List<ItemScript>();

        for (int i = 0; i < items.Count; i++)
        {
            // Items with visible_doc false are left out of every list.
            if (!items[i].visible_doc) continue;
            
            ItemScript temp = new ItemScript() { parent_id = items[i].id, doc_type = items[i].doc_type};

            // Equipment always goes into slot 0; a type not named in the switch stays only there.
            if (temp.IsEquipment)
            {
                loadedEquips[0].Add(temp);
                switch(temp.itemType)
                {
                    case ItemScript.ItemType.WEAPON:
                        loadedEquips[1].Add(temp);
                        break;
                    case ItemScript.ItemType.HELM:
                        loadedEquips[2].Add(temp);
                        break;
                    case ItemScript.ItemType.ARMOR:
                        loadedEquips[3].Add(temp);
                        break;
                    case ItemScript.ItemType.GLOVE:
                        loadedEquips[4].Add(temp);
                        break;
                    case ItemScript.ItemType.BELT:
                        loadedEquips[5].Add(temp);
                        break;
                    case ItemScript.ItemType.BOOTS:
                        loadedEquips[6].Add(temp);
                        break;
                    case ItemScript.ItemType.RING:
                        loadedEquips[7].Add(temp);
                        break;
                    case ItemScript.ItemType.NECKLACE:
                        loadedEquips[8].Add(temp);
                        break;
                    case ItemScript.ItemType.JEWELRY:
                        loadedEquips[9].Add(temp);
                        break;
                    case ItemScript.ItemType.MOUNT:
                        loadedEquips[10].Add(temp);
                        break;
                }
            }
            else
            { 
                loadedItems.Add(temp);
            }
        }

        // The non-equipment tab gets a single option, so PopupVlpFilter.ShowMe will not open for
        // it.
        filter.SetButtonsContent(loadedType <= 0 ? equipFilterData : new string[] { GameText.ITEM_TYPE_ALL }, doneReload, loadedType <= 0 ? GameText.MENUPU_VLP_ITEM_FILTER : GameText.MENUPU_VLP_MATERIAL_FILTER);
    }

    /// <summary>
    /// Filter callback, where index selects the equipment bucket. Focus is cleared first so the
    /// panel never shows an item from another list.
    /// </summary>
    void doneReload(int index)
    { 
        filterId = index;

        focusingItem = null;
        focusBorder.SetParent(scrlItemsList.transform);
        focusBorder.gameObject.SetActive(false);

        scrlItemsList.LoadInfiniteScroll(currentList, onScrlItemUpdate);
        // An empty category has no first element, so the detail panel is cleared instead.
        if (currentList.Count == 0)
        {
            resetDetailInfo();
            // resetDetailInfo leaves lblItemSetInfo's text alone when nothing is focused, so it is
            // emptied here.
            lblItemSetInfo.text = string.Empty;
            return;
        }
        focusingItem = currentList[0];
        // The scroll is loaded again now that focusingItem is set, so onScrlItemUpdate can match
        // entries against it.
        scrlItemsList.LoadInfiniteScroll(currentList, onScrlItemUpdate);
        // Started on the scroll component, because this plain class cannot run coroutines itself.
        scrlItemsList.StartCoroutine(setFocusBorder());
    }

    /// <summary>
    /// Polls once per frame while the border is still parked under the scroll root, waiting for the
    /// first scroll entry to become active. It then treats that entry as clicked, attaches the
    /// border and reloads the list so entries refresh their border state.
    /// </summary>
    IEnumerator setFocusBorder()
    {
        while (focusBorder.parent == scrlItemsList.transform)
        {
            for (int i = 0; i < scrlItemsList.listItemInScroll.Count; i++)
            {
                if (i == 0 && scrlItemsList.listItemInScroll[i].gameObject.activeInHierarchy)
                {
                    onItemClick(scrlItemsList.listItemInScroll[i]);                    
                    focusBorder.parent = scrlItemsList.listItemInScroll[i].transform;
                    focusBorder.localPosition = Vector3.zero;
                    scrlItemsList.LoadInfiniteScroll(currentList, onScrlItemUpdate); 
                    yield break;
                }
                yield return 0;
            }
            yield return 0;
        }
    }
    /// <summary>
    /// Called for each scroll entry as it loads. It rebinds the click to this entry, then searches
    /// the loaded entries for the focused item. The border moves only when it already sits on an
    /// entry, and it is hidden when no loaded entry holds the focused item.
    /// </summary>
    void onScrlItemUpdate(GameObject sender)
    {
        EventDelegate.Set(sender.GetComponent<UIButton>().onClick, delegate () { onItemClick(sender); });
        
        if (focusingItem != null)
        {
            bool focus = false;
            for (int i = 0; i < scrlItemsList.listItemInScroll.Count; i++)
            {
                if (scrlItemsList.listItemInScroll[i] != null && scrlItemsList.listItemInScroll[i].GetComponent<PopupVlpItem>().tempItemData == focusingItem)
                {
                    focus = true;
                    if (focusBorder.parent != scrlItemsList.transform)
                    {
                        focusBorder.parent = scrlItemsList.listItemInScroll[i].transform;
                        focusBorder.localPosition = Vector3.zero;
                    }
                    break;
                }
            }

            focusBorder.gameObject.SetActive(focus);
        }
    }
    void onItemClick(GameObject sender)
    {
        focusingItem = sender.GetComponent<PopupVlpItem>().tempItemData;
        focusBorder.parent = sender.transform;
        focusBorder.localPosition = Vector3.zero;
        resetDetailInfo();
    }

    /// <summary>
    /// Shows or hides the detail widgets depending on whether an item is focused, and fills them
    /// from focusingItem.
    /// </summary>
    void resetDetailInfo()
    {    
        bool ok = focusingItem != null;

        sprItemIcon.transform.parent.gameObject.SetActive(ok);
        lblItemName.gameObject.SetActive(ok);
        lblItemType.gameObject.SetActive(ok);
        focusBorder.gameObject.SetActive(ok);

        lblItemSetInfo.gameObject.SetActive(true);

        if (ok)
        {   
            AtlasManager.LoadSprite(sprItemIcon.gameObject, focusingItem.code);
            lblItemName.text = focusingItem.name;
            // A type with no description leaves the type label blank rather than printing the
            // prefix alone.
            if (string.IsNullOrEmpty(ItemScript.GetItemTypeDescription(focusingItem.itemType)))
            { 
                lblItemType.text = string.Empty;
            }
            else
            { 
                lblItemType.text = string.Format("[988575]{1}:[-] {0}", ItemScript.GetItemTypeDescription(focusingItem.itemType), GameText.ITEM_EQUIP_TYPE);
            }

            StringBuilder strDesc = new StringBuilder();
            if (!string.IsNullOrEmpty(focusingItem.description))
            {
                strDesc.AppendFormat("[988575]{0}[-]\n", focusingItem.description);
            }

            if (!string.IsNullOrEmpty(focusingItem.itemData.GetSetDescription))
            {
                // The set name is the item name up to its second space. Example: "Alpha Beta
                // Gamma" gives id1 = 5, id2 = 10 and "Alpha Beta". A name with fewer than two
                // spaces gives id2 = -1, clamped to 0, so the set name is empty.
                string setName = focusingItem.name;

                int id1 = setName.IndexOf(" ");
                int id2 = setName.IndexOf(" ", id1 + 1);

                setName = setName.Substring(0, Mathf.Clamp(id2, 0, setName.Length - 1));

                strDesc.AppendFormat("[ffff00]{0} {1}[-]\n", setName, GameText.Lbl_SetItem);
                strDesc.Append(focusingItem.itemData.GetSetDescription);
            }
            lblItemSetInfo.text = strDesc.ToString();
        }
    }
    #endregion
}

/// <summary>
/// Scroll entry for one item. It keeps the ItemScript it shows so the tab can match it against the
/// focus.
/// </summary>
public class PopupVlpItem : InfiniteObject
{
    public UISprite sprBackground;
    public UISprite sprIcon;
    public PopupVlpItemEffect borderEffect;

    [HideInInspector]
    public ItemScript tempItemData;

    #region Functions
    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);

        // The effect is switched off before every load so an entry never keeps it from earlier
        // data.
        borderEffect.gameObject.SetActive(false);

        // Exact type check; an object of any other type leaves tempItemData as it was.
        if (obj.GetType() == typeof(ItemScript))
        {
            tempItemData = (ItemScript)obj;

            AtlasManager.LoadSprite(sprIcon.gameObject, tempItemData.code);

            // Items that have a set description get the animated border.
            if (!string.IsNullOrEmpty(tempItemData.itemData.GetSetDescription))
            {
                borderEffect.gameObject.SetActive (true);
            }
        }
    }
    #endregion
}

/// <summary>
/// Frame animation that plays every atlas sprite whose name contains the starting sprite's name up
/// to its last underscore, in atlas order.
/// </summary>
public class PopupVlpItemEffect : MonoBehaviour
{
    UISprite uiSprite;
    float realFrame;
    int frameId;
    public float framesPerSecond = 10;
    List<string> spritesName = new List<string>();

    #region Functions
    void Start()
    {
        uiSprite = GetComponent<UISprite>();
        List<UISpriteData> listSprData = uiSprite.atlas.spriteList;
        // The starting sprite name must contain an underscore, or Substring gets a length of -1
        // and throws. Example: "fx_3" gives the prefix "fx".
        string spriteName = uiSprite.spriteName.Substring(0, uiSprite.spriteName.LastIndexOf("_"));

        for (int i = 0; i < listSprData.Count; i++)
        {
            if (listSprData[i].name.IndexOf(spriteName) >= 0)
                spritesName.Add(listSprData[i].name);
        }

        realFrame = frameId = 0;
    }

    void Update()
    {
        // realFrame counts frames as a float at framesPerSecond, and frameId is the whole frame
        // shown, advancing at most one per Update. Example at 10 fps with 8 sprites: after 0.8 s
        // realFrame reaches 8, wraps to 0 and the first sprite shows again.
        realFrame += Time.deltaTime * framesPerSecond;
        if (realFrame >= spritesName.Count)
        {
            realFrame = frameId = 0;
            uiSprite.spriteName = spritesName[frameId];
        }

        if (realFrame >= frameId + 1)
        {
            frameId++;
            uiSprite.spriteName = spritesName[frameId];
        }
    }
    #endregion
}
#endregion

#region Skills

/// <summary>
/// Controller for the skill tab. It sorts class skills into one list per class filter, and its flow
/// mirrors Popup_VLP_Tab_Items.
/// </summary>
[System.Serializable]
public class Popup_VLP_Tab_Skills
{
    public UISprite sprSkillIcon;
    public UILabel lblSkillName;
    public UILabel lblSkillDescription;
    public UILabel lblSkillStats;
    public UILabel lblSkillCooldown;
    public UILabel lblSkillManaCost;
    public Transform focusBorder;

    public InfiniteScroll scrlSkillsList;


    /// <summary>
    /// Slot 0 holds every class skill, and slots 1 to 8 hold one class each, in the order of
    /// filterData.
    /// </summary>
    List<SkillScript>[] tempSkillData;

    SkillScript focusingSkill;
    int filterId;
    string[] filterData = { GameText.CLASS_ALL, GameText.CLASS_THIEULAM, GameText.CLASS_NGAMY, GameText.CLASS_VODANG, GameText.CLASS_DUONGMON, GameText.CLASS_CAIBANG, GameText.CLASS_NGUDOC, GameText.CLASS_THIENNHAN, GameText.CLASS_THUYYEN };

    #region Functions
    public void LoadSkillsData(List<SkillData> skillsData, PopupVlpFilter filter)
    {
        focusingSkill = null;
        focusBorder.parent = scrlSkillsList.transform;
        focusBorder.gameObject.SetActive(false);

        // Allocated once; later loads clear and reuse the lists.
        if (tempSkillData == null)
            tempSkillData = new List<SkillScript>[filterData.Length + 1];

        for(int i = 0; i < tempSkillData.Length; i++)
        { 
            if (tempSkillData[i] != null)
                tempSkillData[i].Clear();
            else
                tempSkillData[i] = new List<SkillScript>();
        }

        for (int i = 0; i < skillsData.Count; i++)
        {
            // Only skills flagged as class skills are listed.
            if (!skillsData[i].IsClassSkill) continue;

            SkillScript temp = new SkillScript()
            {
                parent_id = skillsData[i].id
            };

            tempSkillData[0].Add(temp);

            // A class string not matched here leaves the skill only in slot 0.
            switch (temp.skillData.character_class)
            {
                case "THIEU_LAM":
                    tempSkillData[1].Add(temp);
                    break;
                case "NGA_MY":
                    tempSkillData[2].Add(temp);
                    break;
                case "VO_DANG":
                    tempSkillData[3].Add(temp);
                    break;
                case "DUONG_MON":
                    tempSkillData[4].Add(temp);
                    break;
                case "CAI_BANG":
                    tempSkillData[5].Add(temp);
                    break;
                case "NGU_DOC":
                    tempSkillData[6].Add(temp);
                    break;
                case "THIEN_NHAN":
                    tempSkillData[7].Add(temp);
                    break;
                case "THUY_YEN":
                    tempSkillData[8].Add(temp);
                    break;
            }
        }

        // Selecting index 0 inside this call fills the scroll with all class skills.
        filter.SetButtonsContent(filterData, loadSkillsByFilter, GameText.MENUPU_VLP_SKILL_FILTER);
    }

    void loadSkillsByFilter(int index)
    {
        focusingSkill = null;
        focusBorder.parent = scrlSkillsList.transform;
        focusBorder.gameObject.SetActive(false);

        filterId = index;
        scrlSkillsList.LoadInfiniteScroll(tempSkillData[filterId], onScrlItemUpdate);
        // If the chosen class has no skills, the detail panel is cleared instead.
        if (tempSkillData[filterId].Count == 0)
        {
            resetDetailInfo();
            // resetDetailInfo leaves lblSkillStats untouched when nothing is focused, so it is
            // blanked here.
            lblSkillStats.text = string.Empty;
            return;
        }
        focusingSkill = tempSkillData[filterId][0];
        scrlSkillsList.LoadInfiniteScroll(tempSkillData[filterId], onScrlItemUpdate);
        scrlSkillsList.StartCoroutine(setFocusBorder());
    }

    /// <summary>
    /// Unlike the item tab, this takes the first active entry at any position, and each check waits
    /// a frame.
    /// </summary>
    IEnumerator setFocusBorder()
    {
        while (focusBorder.parent == scrlSkillsList.transform)
        {
            for (int i = 0; i < scrlSkillsList.listItemInScroll.Count; i++)
            {
                if (scrlSkillsList.listItemInScroll[i].gameObject.activeInHierarchy)
                {
                    onSkillClick(scrlSkillsList.listItemInScroll[i]);
                    focusBorder.parent = scrlSkillsList.listItemInScroll[i].transform;
                    focusBorder.localPosition = Vector3.zero;
                    scrlSkillsList.LoadInfiniteScroll(tempSkillData[filterId], onScrlItemUpdate);
                    yield break;
                }
                yield return 0;
            }
            yield return 0;
        }
    }

    /// <summary>
    /// Same matching as the item tab, by reference to the focused SkillScript.
    /// </summary>
    void onScrlItemUpdate(GameObject sender)
    {
        EventDelegate.Set(sender.GetComponent<UIButton>().onClick, delegate () { onSkillClick(sender); });

        if (focusingSkill != null)
        {
            bool focus = false;
            for (int i = 0; i < scrlSkillsList.listItemInScroll.Count; i++)
            {
                if (scrlSkillsList.listItemInScroll[i] != null && scrlSkillsList.listItemInScroll[i].GetComponent<PopupVlpSkill>().tempSkillData == focusingSkill)
                {
                    focus = true;
                    if (focusBorder.parent != scrlSkillsList.transform)
                    {
                        focusBorder.parent = scrlSkillsList.listItemInScroll[i].transform;
                        focusBorder.localPosition = Vector3.zero;
                    }
                    break;
                }
            }

            focusBorder.gameObject.SetActive(focus);
        }
    }
    void onSkillClick(GameObject sender)
    {
        focusingSkill = sender.GetComponent<PopupVlpSkill>().tempSkillData;
        focusBorder.parent = sender.transform;
        focusBorder.localPosition = Vector3.zero;
        resetDetailInfo();
    }

    /// <summary>
    /// lblSkillCooldown and lblSkillStats are never hidden here, and the cooldown text is always
    /// emptied.
    /// </summary>
    void resetDetailInfo()
    {
        bool ok = focusingSkill != null;

        sprSkillIcon.transform.parent.gameObject.SetActive(ok);
        lblSkillName.gameObject.SetActive(ok);
        lblSkillDescription.gameObject.SetActive(ok);
        lblSkillManaCost.gameObject.SetActive(ok);
        focusBorder.gameObject.SetActive(ok);

        if (ok)
        {
            AtlasManager.LoadSprite(sprSkillIcon.gameObject, focusingSkill.code);
            lblSkillName.text = focusingSkill.name;
            lblSkillCooldown.text = string.Empty;
            lblSkillDescription.text = string.Format("[988575]{0}[-]",focusingSkill.description);
            // Passive skills show no mana cost.
            lblSkillManaCost.text = focusingSkill.skillType == SkillType.PASSIVE ? string.Empty : "MP: " + focusingSkill.manaCost.ToString();
            lblSkillStats.text = string.Format("[988575]{0}[-]",focusingSkill.skillData.SkillDescription(1));
        }
    }
    #endregion
}

/// <summary>
/// Scroll entry for one skill. It keeps the SkillScript it shows so the tab can match it against
/// the focus.
/// </summary>
public class PopupVlpSkill : InfiniteObject
{
    public UISprite sprIcon;

    [HideInInspector]
    public SkillScript tempSkillData;
    #region Functions
    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);

        if (obj.GetType() == typeof(SkillScript))
        {
            tempSkillData = (SkillScript)obj;
            AtlasManager.LoadSprite(sprIcon.gameObject, tempSkillData.code);
        }
    }
#endregion
}
#endregion
