/*
 * Equipment slot widget whose slot is read from its own GameObject name, falling back to Unknown
 * when that name does not parse. It holds the item it shows, toggles the item view on load, and
 * forwards clicks to whichever menu HomeMenuController reports as last opened.
 */
using UnityEngine;

public class CharacterSlotObject : MonoBehaviour
{
    public GameObject ItemObject;
    public GameObject Notify;
    public ItemScript itemScript;
    public CharacterMenuController.SlotType slotType
    {
        get
        {
            try
            {
                return MzUtilities.ToEnum<CharacterMenuController.SlotType>(gameObject.name, true);
            }
            catch
            {
                return CharacterMenuController.SlotType.Unknown;
            }
        }
    }
    /// <summary>
    /// Item types run one above slot index (WEAPON 0 becomes type 1); both ring slots, RINGTOP and
    /// up, map to RING.
    /// </summary>
    public ItemScript.ItemType itemType
    {
        get
        {
            if (slotType >= CharacterMenuController.SlotType.RINGTOP)
                return ItemScript.ItemType.RING;
            else return (ItemScript.ItemType)((int)slotType + 1);
        }
    }
    /// <summary>
    /// A null item hides and clears the item view. itemScript is set either way, and callers read
    /// it to tell filled slots from empty ones.
    /// </summary>
    public void LoadItem(ItemScript item)
    {
        itemScript = item;
        if (item != null)
        {
            ItemObject.SetActive(true);
            ItemObject.GetComponent<ItemObjectScript>().LoadItem(item, true, string.Empty);
        }
        else
        {
            ItemObject.SetActive(false);
            ItemObject.GetComponent<ItemObjectScript>().ClearItem();
        }
    }
    public void OnClick()
    {
        // Clicks while any other menu is last are ignored.
        if (HomeMenuController.staticScript.lastMenu == HomeMenuController.GameMenu.CharacterInfo)
            CharacterMenuController.staticScript.OnClickCharacterSlot(gameObject);
        else if (HomeMenuController.staticScript.lastMenu == HomeMenuController.GameMenu.FollowerMenu)
            FollowerMenuController.staticScript.OnClickCharacterSlot(gameObject);
    }
}
