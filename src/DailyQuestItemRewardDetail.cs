using UnityEngine;

/// <summary>
/// Marker of a bonus reward on a points bar: the milestone, the reward's first item, and whether it
/// is claimed. Pressing it claims the bonus when it can be claimed, and otherwise shows the item.
/// </summary>
public class DailyQuestItemRewardDetail : MonoBehaviour
{
	public enum Direction
	{
		Left,
		Right
	}

	/// <summary>
	/// Side of the bar the marker's content sits on; set before LoadReward.
	/// </summary>
	public Direction Direc;

	public Transform Content;
	public GameObject LblMilestone;
	public GameObject ItemObject;
	public GameObject SprReceived;
	public GameObject SprCanReceive;

	private DailyQuestRewardBonusDetail _data;

	public void LoadReward(DailyQuestRewardBonusDetail data)
	{
		_data = data;
		Vector3 pos = Content.localPosition;
		pos.x = (Direc == Direction.Right) ? Mathf.Abs(pos.x) : -Mathf.Abs(pos.x);
		Content.localPosition = pos;
		LblMilestone.GetComponent<UILabel>().text = data.milestone.ToString("0");
		ItemObject.GetComponent<ItemObjectScript>().ClearItem();
		ItemScript item = FirstItem;
		if (item != null)
		{
			ItemObject.GetComponent<ItemObjectScript>().LoadItem(item, true, string.Empty);
		}
		SprReceived.SetActive(data.isReceived);
		SprCanReceive.SetActive(data.canReceive && !data.isReceived);
		EventDelegate.Set(GetComponent<UIButton>().onClick, OnBtnRewardClick);
	}

	private ItemScript FirstItem
	{
		get
		{
			if (_data == null || _data.reward == null || MzUtilities.IsNullOrEmpty(_data.reward.listItemShow))
			{
				return null;
			}
			return _data.reward.listItemShow[0];
		}
	}

	public void OnBtnRewardClick()
	{
		if (_data == null)
		{
			return;
		}
		if (_data.canReceive && !_data.isReceived)
		{
			switch (_data.typeParent)
			{
			case DailyQuestRewardBonusDetail.TypeParent.BuySilver:
				PopupBuySilverManager.StaticScript.GetRewardBonus(_data.id);
				return;
			}
		}
		ItemScript item = FirstItem;
		if (item != null)
		{
			PopupMenuController.staticScript.PopupDailyQuestItem.LoadItem(item);
		}
	}
}
