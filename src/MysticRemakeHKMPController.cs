/*
 * Runs a panel where the player puts five items into slots and spends one of each configured
 * material to remake them. On first enable it clones extra material slots and draws the material
 * icons. Every enable re-reads the player's stacks of those materials and empties the slots. Slot
 * clicks open a filtered popup, the pick goes into listItemSelected and the view refreshes. The
 * remake button posts the item and material ids; the reply removes the five items, plays an
 * effect, adds the reward and deducts one of each material.
 */
using System.Collections.Generic;
using UnityEngine;

public class MysticRemakeHKMPController : MonoBehaviour
{
    public List<GameObject> listSlotItem;

    public List<GameObject> listSlotMaterial;

    public UIGrid groupMaterial;

    public GameObject BtnReroll;

    /// <summary>
    /// Config list of material parent ids; listMaterial holds the player's stack for each one, in
    /// the same order.
    /// </summary>
    List<string> listMaterialId
    {
        get
        {
            return GameManager.gameData.smithy_config.hkmp_box_materials;
        }
    }

    /// <summary>
    /// A null entry marks a material the player does not own.
    /// </summary>
    private List<ItemScript> listMaterial;

    /// <summary>
    /// Fixed at five slots; a null entry is an empty slot.
    /// </summary>
    ItemScript[] listItemSelected = new ItemScript[5];

    /// <summary>
    /// The slot index, parsed from the clicked slot's name, that the popup pick goes into.
    /// </summary>
    private int selectedIndex = -1;

    private bool isInit;

    void Init()
    {
        for (int i = 0; i < 5; i++)
        {
            // Clones the first slot five times and appends the clones, so the list grows by five
            // on each Init; isInit limits this to once.
            GameObject slot = MonoBehaviour.Instantiate(listSlotMaterial[0]) as GameObject;
            slot.transform.parent = groupMaterial.transform;
            slot.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            listSlotMaterial.Add(slot);
        }

        for (int i = 0; i < listSlotMaterial.Count; i++)
        {
            // Only slots with a configured material are activated and drawn; the rest keep their
            // prior state.
            if (i < listMaterialId.Count)
            {
                listSlotMaterial[i].SetActive(true);

                ItemData itemData = GameManager.gameData.GetItemData(listMaterialId[i]);
                AtlasManager.LoadSprite(listSlotMaterial[i], itemData.code);
                AtlasManager.LoadSprite(listSlotMaterial[i].transform.GetChild(0).gameObject, Common.StrBorderByQuality(itemData.qualityNum));
            }
        }

        isInit = true;
    }

    private void OnEnable()
    {
        if (!isInit) Init();

        listMaterial = new List<ItemScript>();
        for (int i = 0; i < GameManager.gameData.smithy_config.hkmp_box_materials.Count; i++)
        {
            ItemScript item = GameManager.playerUser.GetItemByParentId(GameManager.gameData.smithy_config.hkmp_box_materials[i]);
            listMaterial.Add(item);
        }

        ClearView();
    }

    private void ClearView()
    {
        for (int i = 0; i < listItemSelected.Length; i++)
        {
            listItemSelected[i] = null;
        }
        for (int i = 0; i < listSlotItem.Count; i++)
        {
            listSlotItem[i].GetComponent<MysticUpgradeNormalItem>().ClearData();
        }
        RefreshStaticInfo();
    }
    public void OnClickBtnSlotItem(GameObject obj)
    {
        // Candidates are unequipped quality 4, level 80 items that are not set items.
        var list = GameManager.playerUser.listItem.FindAll(x => x.qualityNum == 4 && x.level == 80 && !x.equipped && !x.isSetItem);

        // Drops items already placed in any slot so that one item cannot fill two.
        for (int i = 0; i < listItemSelected.Length; i++)
        {
            if (listItemSelected[i] != null && !string.IsNullOrEmpty(listItemSelected[i].id))
            {
                list.Remove(listItemSelected[i]);
            }
        }

        PopupMenuController.staticScript.PopupSelectItem.ShowPopup(list, OnSelectedItem);
        // The slot name must parse to 0–4, since OnSelectedItem indexes listItemSelected with it.
        selectedIndex = MzConverter.SafeConvertStringToInt(obj.name);
    }
    private void OnSelectedItem(ItemScript item)
    {
        listItemSelected[selectedIndex] = item;
        RefreshView();
    }
    void RefreshView()
    {
        for (int i = 0; i < listSlotItem.Count; i++)
        {
            // Slots beyond the five array entries are left as they are.
            if (i < listItemSelected.Length)
            {
                listSlotItem[i].GetComponent<MysticUpgradeNormalItem>().LoadData(listItemSelected[i]);
            }
        }

        RefreshStaticInfo();
    }


    /// <summary>
    /// True only when all five slots are filled and every configured material is owned at least
    /// once.
    /// </summary>
    bool CanReroll
    {
        get
        {
            for (int i = 0; i < listItemSelected.Length; i++)
            {
                if (listItemSelected[i] == null) return false;
            }

            for (int i = 0; i < listMaterial.Count; i++)
            {
                if (listMaterial[i] == null) return false;
                if (listMaterial[i].quantity < 1) return false;
            }

            return true;
        }
    }


    void RefreshStaticInfo()
    {
        BtnReroll.GetComponent<UIButton>().isEnabled = CanReroll;

        // Loops over the material slots that have a matching entry in listMaterial.
        for (int i = 0; i < listSlotMaterial.Count && i < listMaterial.Count; i++)
        {
            // Each material costs one per remake.
            int amountRequired = 1;

            int totalReserve = 0;
            if (listMaterial[i] != null)
            {
                totalReserve = listMaterial[i].quantity;
            }

            // The whole label takes the color; e.g. 3 owned gives "[00ff00]3/1[-]", and none owned
            // gives "[ff0000]0/1[-]".
            listSlotMaterial[i].transform.GetChild(1).GetComponent<UILabel>().text = string.Format("{0}/{1}[-]", (totalReserve < amountRequired ? "[ff0000]" : "[00ff00]") + totalReserve, amountRequired);
        }
    }

    public void OnClickBtnRemake()
    {
        var requestForm = new RemakeRequestForm();
        requestForm.equipment_ids = new List<string>();
        for (int i = 0; i < listItemSelected.Length; i++)
        {
            // Empty slots and unowned materials are left out of the request.
            if (listItemSelected[i] != null)
            {
                requestForm.equipment_ids.Add(listItemSelected[i].id);
            }
        }

        requestForm.materials = new List<string>();
        for (int i = 0; i < listMaterial.Count; i++ )
        {
            if (listMaterial[i] != null)
            {
                requestForm.materials.Add(listMaterial[i].id);
            }
        }

        var data = MzConverter.ToJson(requestForm);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlRemakeHKMP, data, OnRerollSuccess));
    }

    private void OnRerollSuccess(string result)
    {
        RewardScript rewardPack = MzConverter.JsonToObject<RewardScript>(result);

        List<string> listName = new List<string>();

        // Reads each slot's code, so this relies on all five slots being filled, which CanReroll
        // requires before the button is enabled.
        for (int i = 0; i < listItemSelected.Length; i++)
        {
            listName.Add(listItemSelected[i].code);
            //Remove old item
            GameManager.playerUser.RemoveItem(listItemSelected[i]);
            listItemSelected[i] = null;
        }

        HudEffectController.staticScript.SocketItemEffect.ShowByListName(rewardPack.item, listName, delegate ()
        {
            PopupMenuController.staticScript.PopupReward.ShowPopup(rewardPack, string.Empty, string.Empty);
        });

        //Add new item
        GameManager.playerUser.AddReward(rewardPack);

        for (int i = 0; i < listMaterial.Count; i++)
        {
            // One of each material is deducted locally after the reward is added.
            GameManager.playerUser.UsingItem(listMaterial[i], 1);
        }

        // Resets the slots and refreshes the button and labels.
        ClearView();
    }

    #region RerollRequestJson
    /// <summary>
    /// Serialized as the request body; its field names become the JSON keys.
    /// </summary>
    class RemakeRequestForm
    {
        public List<string> equipment_ids;
        public List<string> materials;
    }
    #endregion
}
