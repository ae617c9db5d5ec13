using UnityEngine;

/// <summary>
/// Item icon used in every item grid: the icon, a border in the colour of the quality, the stack
/// count, the enhance level of equipment and a glow for set pieces. A part the prefab lacks is
/// skipped.
/// </summary>
public class ItemObjectScript : MonoBehaviour
{
    public GameObject Image;

    public GameObject Border;

    public GameObject LblQuantity;

    public GameObject LblLevel;

    public GameObject SetEffect;

    private bool showQuantity = true;

    /// <summary>
    /// A null item empties the icon; iconDefault then names a placeholder sprite for the empty
    /// slot. The count shows for stacks (not equipment) when showQuantity is set.
    /// </summary>
    public void LoadItem(ItemScript item, bool showQuantity = true, string iconDefault = "")
    {
        if (item == null)
        {
            ClearItem();
            if (!string.IsNullOrEmpty(iconDefault))
            {
                SetActive(Image, true);
                AtlasManager.LoadSprite(Image, iconDefault);
            }
            return;
        }
        LoadIcon(item.code, item.qualityNum);
        long amount = item.quantity_long > item.quantity ? item.quantity_long : item.quantity;
        SetQuantity(amount, showQuantity && !item.IsEquipment && amount > 0);
        bool hasLevel = item.IsEquipment && item.level_upgrade > 0;
        SetText(LblLevel, hasLevel, "+" + item.level_upgrade);
        SetActive(SetEffect, item.isSetItem);
    }

    /// <summary>
    /// Shows the item with the icon of another code.
    /// </summary>
    public void LoadItemWithOtherCode(ItemScript item, string code)
    {
        LoadItem(item);
        if (item != null && !string.IsNullOrEmpty(code))
        {
            AtlasManager.LoadSprite(Image, code);
        }
    }

    /// <summary>
    /// Shows an item definition: icon and quality only.
    /// </summary>
    public void LoadItemData(ItemData itemData)
    {
        if (itemData == null)
        {
            ClearItem();
            return;
        }
        LoadIcon(itemData.code, itemData.qualityNum);
        SetQuantity(0, false);
        SetActive(LblLevel, false);
        SetActive(SetEffect, !string.IsNullOrEmpty(itemData.id_set));
    }

    public void LoadItemDataByString(string id)
    {
        LoadItemData(GameManager.gameData.GetItemData(id));
    }

    public void ClearItem()
    {
        SetActive(Image, false);
        AtlasManager.LoadSprite(Border, Common.StrBorderByQuality(0));
        SetActive(LblQuantity, false);
        SetActive(LblLevel, false);
        SetActive(SetEffect, false);
    }

    /// <summary>
    /// Hides or shows the count for the items loaded from now on.
    /// </summary>
    public void SetShowQuantity(bool show)
    {
        showQuantity = show;
        if (!show)
        {
            SetActive(LblQuantity, false);
        }
    }

    private void LoadIcon(string code, int qualityNum)
    {
        SetActive(Image, true);
        AtlasManager.LoadSprite(Image, code);
        AtlasManager.LoadSprite(Border, Common.StrBorderByQuality(qualityNum));
    }

    private void SetQuantity(long amount, bool show)
    {
        SetText(LblQuantity, show && showQuantity, MzConverter.DoubleToShortString(amount));
    }

    private static void SetText(GameObject label, bool show, string text)
    {
        SetActive(label, show);
        if (show && label != null && label.GetComponent<UILabel>() != null)
        {
            label.GetComponent<UILabel>().text = text;
        }
    }

    private static void SetActive(GameObject go, bool active)
    {
        if (go != null)
        {
            go.SetActive(active);
        }
    }
}
