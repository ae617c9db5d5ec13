/*
 * Shows one item's icon, name and description in a popup, filling the labels differently depending
 * on whether it is given a ShopItemScript, an ItemScript or an ItemCheckIn. Each branch loads the
 * icon through ItemObjectScript and then writes the two labels. A recognised item wires the close
 * button and shows the popup. Any other type hides the popup instead.
 */
using UnityEngine;

public class PopupItemInfoController : MonoBehaviour
{
	public enum ItemInfoType
	{
		DetailInfo = 1,
		Undentified = 2
	}

	public GameObject BtnClose;

	public GameObject ItemObject;

	public GameObject LblName;

	public GameObject LblDescription;

	public void ShowPopup(object obj, ItemInfoType type = ItemInfoType.DetailInfo)
	{
		// The checks compare exact runtime types, so a subclass of these types falls through to
		// the hidden case. A null obj throws here.
		if (obj.GetType() == typeof(ShopItemScript))
		{
			ShopItemScript shopItemScript = obj as ShopItemScript;
			ItemObject.GetComponent<ItemObjectScript>().LoadItem(shopItemScript);
			LblName.GetComponent<UILabel>().text = shopItemScript.GetItemName;
			// Equipment shows its generated description, while other shop items show the raw
			// description field.
			if (shopItemScript.IsEquipment)
			{
				LblDescription.GetComponent<UILabel>().text = shopItemScript.GetItemDescription;
			}
			else
			{
				LblDescription.GetComponent<UILabel>().text = shopItemScript.description;
			}
		}
		else if (obj.GetType() == typeof(ItemScript))
		{
			ItemScript itemScript = (ItemScript)obj;
			// Real non-equipment items get the raw description added on a new line under the
			// generated one. Fake items show only the generated text.
			if (!itemScript.isFakeItem)
			{
				ItemObject.GetComponent<ItemObjectScript>().LoadItem((ItemScript)obj);
				LblName.GetComponent<UILabel>().text = itemScript.GetItemName;
				LblDescription.GetComponent<UILabel>().text = itemScript.GetItemDescription;
				if (!itemScript.IsEquipment)
				{
					UILabel component = LblDescription.GetComponent<UILabel>();
					component.text = component.text + "\n" + itemScript.description;
				}
			}
			else
			{
				ItemObject.GetComponent<ItemObjectScript>().LoadItem((ItemScript)obj);
				LblName.GetComponent<UILabel>().text = itemScript.GetItemName;
				LblDescription.GetComponent<UILabel>().text = itemScript.GetItemDescription;
			}
		}
		else if (obj.GetType() == typeof(ItemCheckIn))
		{
			ItemCheckIn itemCheckIn = (ItemCheckIn)obj;
			// Builds a temporary ItemScript from the check-in data so the shared icon view can
			// draw it. The quantity is cast to int.
			ItemScript itemDetail = new ItemScript
			{
				code = itemCheckIn.code,
				quality = itemCheckIn.quality,
				quantity = (int)itemCheckIn.quantity,
				isFakeSetItem = itemCheckIn.is_item_set,
				name = itemCheckIn.name
			};
			ItemObject.GetComponent<ItemObjectScript>().LoadItem(itemDetail);
			LblName.GetComponent<UILabel>().text = Common.StrColorQuality(itemCheckIn.name, itemCheckIn.qualityNum);
			LblDescription.GetComponent<UILabel>().text = $"{GameText.LBL_QUANTITY}: {itemCheckIn.quantity}";
			if (!string.IsNullOrEmpty(itemCheckIn.description))
			{
				UILabel component2 = LblDescription.GetComponent<UILabel>();
				component2.text = component2.text + "\n" + itemCheckIn.description;
			}
		}
		else
		{
			// Returns before wiring the close button, so nothing else happens for an unknown type.
			base.gameObject.SetActive(value: false);
			return;
		}
		// EventDelegate.Set replaces any existing handlers, so showing the popup again does not
		// stack extra close callbacks.
		EventDelegate.Set(BtnClose.GetComponent<UIButton>().onClick, ClosePopup);
		base.gameObject.SetActive(value: true);
	}

	public void ClosePopup()
	{
		base.gameObject.SetActive(value: false);
	}
}
