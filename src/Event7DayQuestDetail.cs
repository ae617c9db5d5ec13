/*
 * Fills one row of the seven-day event scroll with a quest's text, reward icons and claim state.
 * The scroll passes a row object to LoadItemInScroll. LoadData then finds the text templates for
 * the quest's type and formats them with its target and progress. It shows one slot per reward
 * item, hides the rest, and decides whether the claim button is visible and enabled. Reload
 * repeats this from the stored Quest, and the slot click handler also reads from that Quest to
 * open an item popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event7DayQuestDetail : InfiniteObject
{
	public GameObject BtnAccept;
	public GameObject SpRewarded;

	public List<GameObject> ListItem;

	public GameObject LblDetail;

	/// <summary>
	/// Text templates per quest type: detail takes the target in {0}; bonus takes a hex colour in
	/// {0} and the progress in {1}; special is used instead when the target is zero or less. Colour
	/// spans use UILabel's bracketed hex and [-] markup.
	/// </summary>
	private List<Event7DayDetailDescription> listStringDetail = new List<Event7DayDetailDescription>(){
		new Event7DayDetailDescription () {
			type = Event7DayTypeQuest.USE_COIN,
			detail = "Phần thưởng tích lũy tiêu [ffff00]{0} KNB[-] trong ngày",
			bonus = "Số lượng đã tiêu [{0}]{1} KNB[-]"
		},
		new Event7DayDetailDescription () {
			type = Event7DayTypeQuest.REWARD_BONUS,
			detail = "Quà tặng mỗi ngày",
			special = "Quà tặng mỗi ngày"
		},
		new Event7DayDetailDescription () {
			type = Event7DayTypeQuest.KILL_MOB,
			detail = "Tiêu diệt [ffff00]{0}[-] quái vật trong ngày",
			bonus = "Số lượng đã tiêu diệt [{0}]{1}[-]"
		},
		new Event7DayDetailDescription () {
			type = Event7DayTypeQuest.PARTY,
			detail = "Vượt ải tổ đội, vượt qua tầng thứ [ffff00]{0}[-]",
			bonus = "Số tầng đã vượt [{0}]{1}[-]"
		},
		new Event7DayDetailDescription () {
			type = Event7DayTypeQuest.HOA_SON,
			detail = "Đạt thứ hạng [ffff00]{0}[-]",
			bonus = "Thứ hạng đạt được [{0}]{1}[-]"
		},
		new Event7DayDetailDescription () {
			type = Event7DayTypeQuest.CUONG_HOA,
			detail = "Cường hóa [ffff00]{0}[-] lần ",
			bonus = "Số lần đã cường hóa [{0}]{1}[-]"
		},
		new Event7DayDetailDescription () {
			type = Event7DayTypeQuest.TINH_LUYEN,
			detail = "Tinh luyện [ffff00]{0}[-] trang bị ",
			bonus = "Số trang bị đã tinh luyện [{0}]{1}[-]"
		},
		new Event7DayDetailDescription () {
			type = Event7DayTypeQuest.BOSS_MAP,
			detail = "Đánh bại boss hành tẩu [ffff00]{0}[-] lần ",
			bonus = "Số lượng boss đã tiêu diệt [{0}]{1}[-]"
		},
		new Event7DayDetailDescription () {
			type = Event7DayTypeQuest.BOSS_HK,
			detail = "Tham gia đánh Boss Hoàng Kim [ffff00]{0}[-] trong ngày",
			bonus = "Số lần đã tham gia [{0}]{1} lần[-]"
		},
		new Event7DayDetailDescription () {
			type = Event7DayTypeQuest.PHONG_LANG_DO,
			detail = "Tham gia phong lăng độ [ffff00]{0}[-] lần",
			bonus = "Đã tham gia [{0}]{1}[-] lần"
		},
		new Event7DayDetailDescription () {
			type = Event7DayTypeQuest.TONG_KIM,
			detail = "Tham gia tống kim [ffff00]{0}[-] lần ",
			bonus = "Đã tham gia [{0}]{1}[-] lần"
		},
		new Event7DayDetailDescription () {
			type = Event7DayTypeQuest.HAO_HUU,
			detail = "Kết giao [ffff00]{0}[-] hảo hữu",
			bonus = "Đã kết giao [{0}]{1}[-] hảo hữu"
		},
		new Event7DayDetailDescription () {
			type = Event7DayTypeQuest.CHANGE_SILVER,
			detail = "Sử dụng tính năng Chiêu Tài [ffff00]{0}[-] lần",
			bonus = "Đã sử dụng [{0}]{1}[-] lần"
		},
		new Event7DayDetailDescription () {
			type = Event7DayTypeQuest.DA_TAU,
			detail = "Hoàn thành [ffff00]{0}[-] nhiệm vụ dã tẩu",
			bonus = "Số nhiệm vụ đã hoàn thành [{0}]{1}[-]"
		},
		new Event7DayDetailDescription () {
			type = Event7DayTypeQuest.CLAN_JOIN,
			detail = "Gia nhập bang hội bất kì",
			bonus = string.Empty
		},
		new Event7DayDetailDescription () {
			type = Event7DayTypeQuest.CLAN_DEDICATE,
			detail = "Cống hiến bang hội [ffff00]{0}[-] lần",
			bonus = "Số lần đã cống hiến [{0}]{1}[-]"
		},
		new Event7DayDetailDescription () {
			type = Event7DayTypeQuest.THOREN_REN,
			detail = "Rèn thành công [ffff00]{0}[-] lần",
			bonus = "Số lần thành công [{0}]{1}[-]"
		},
		new Event7DayDetailDescription () {
			type = Event7DayTypeQuest.THOREN_PHANGIAI,
			detail = "Phân giải thành công [ffff00]{0}[-] lần",
			bonus = "Số lần thành công [{0}]{1}[-]"
		},
		new Event7DayDetailDescription () {
			type = Event7DayTypeQuest.THOREN_HK,
			detail = "Rèn thành công [ffff00]{0}[-] trang bị HK bất kỳ",
			bonus = "Số lần thành công [{0}]{1}[-]"
		},
		new Event7DayDetailDescription () {
			type = Event7DayTypeQuest.MAP_PK,
			detail = "PK map [ffff00]{0}[-] lần",
			bonus = "Số lần PK [{0}]{1}[-]"
		},
	};

	/// <summary>
	/// The last quest loaded; Reload and OnBtnViewItemInfo1 read from it, so it stays null until a
	/// row has been loaded.
	/// </summary>
	public Event7DayQuestItemDetail Quest;

	public override void LoadItemInScroll (object obj)
	{
		base.LoadItemInScroll (obj);

		// Only an object whose exact type is Event7DayQuestItemDetail is drawn; any other object
		// leaves the row as the base class left it.
		if (obj.GetType () == typeof(Event7DayQuestItemDetail)) {
			LoadData ((Event7DayQuestItemDetail)obj);
		}
	}

	void LoadData (Event7DayQuestItemDetail quest)
	{
		this.Quest = quest;

		// Find returns the first entry with a matching type, or null; with null, the row stays
		// cleared and nothing else is drawn.
		Event7DayDetailDescription _info = listStringDetail.Find (x => x.type == quest.Type);

		// Clear 
		ClearDataObject ();

		// The row background sprite depends on the manager's current group: one sprite for
		// PhucLoi, another for any other group.
		AtlasManager.LoadSprite (gameObject, Event7DayManager.StaticScript.TypeGroup == Event7DayManager.ETypeGroup.PhucLoi ? "map_box_3" : "skill_list");

		if (_info != null) {
			string _detail = string.Empty;
			// A positive target gives a goal line plus a coloured progress line, e.g. require 5
			// with have 3 shows progress 3 in ff0000, while have 5 shows it in 00ff00.
			if (quest.require > 0) {
				string _detailFormat = string.Format (_info.detail, quest.require) + "\n";

				if (quest.Type != Event7DayTypeQuest.HOA_SON) {
					_detail = _detailFormat + string.Format (_info.bonus, quest.have < quest.require ? "ff0000" : "00ff00", quest.have);
				} else {
					// For HOA_SON a lower value is better: progress counts as met only when have
					// is between 1 and require, so have 0 or have 8 with require 5 shows red.
					_detail = _detailFormat + string.Format (_info.bonus, quest.have > quest.require || quest.have <= 0 ? "ff0000" : "00ff00", quest.have);
				}
			} else {
				// A zero or negative target shows only the special text, which REWARD_BONUS is the
				// only listed entry to set.
				_detail = _info.special;
			}

			LblDetail.GetComponent<UILabel> ().text = _detail;

			List<ItemScript> items = quest.reward.listItemShow;

			// Fills slots in order up to the smaller of the reward count and the slot count;
			// reward items beyond the slot count are not shown.
			for (int i = 0; i < items.Count; i++) {
				if (i < ListItem.Count) {
					ListItem [i].GetComponent<ItemObjectScript> ().LoadItem (items [i], true);
					ListItem [i].SetActive (true);
				} else {
					break;
				}
			}

			// Hides slots past the reward count, e.g. 2 rewards and 4 slots hide slots 2 and 3.
			if (items.Count < ListItem.Count) {
				for (int i = items.Count; i < ListItem.Count; i++) {
					ListItem [i].SetActive (false);
				}
			}

			// View panel quest

			SpRewarded.SetActive (quest.is_rewarded);
			BtnAccept.SetActive (!quest.is_rewarded);

			// The button is only updated while unclaimed; a claimed row hides it and keeps the
			// disabled state ClearDataObject gave it.
			if (!quest.is_rewarded) {
				// Same met or unmet rule as the progress colour above, including the HOA_SON
				// inversion.
				bool isDisable = quest.have < quest.require;

				if (quest.Type == Event7DayTypeQuest.HOA_SON) {
					isDisable = quest.have > quest.require || quest.have <= 0;
				}

				// REWARD_BONUS can be claimed only while the manager's SelectInDayEvent flag is
				// set; without the flag, or with an unmet target, the button is disabled and given
				// the other caption.
				if ((!Event7DayManager.StaticScript.SelectInDayEvent && quest.Type == Event7DayTypeQuest.REWARD_BONUS) || isDisable) {
					BtnAccept.GetComponent<UIButton> ().isEnabled = false;

					BtnAccept.transform.Find ("Label").GetComponent<UILabel> ().text = "Chưa";
				} else {
					BtnAccept.GetComponent<UIButton> ().isEnabled = true;

					BtnAccept.transform.Find ("Label").GetComponent<UILabel> ().text = "Nhận";
				}
			}
		}
	}

	public void OnBtnViewItemInfo1 (GameObject obj)
	{
		// The clicked slot's GameObject name is parsed as the reward index, so slot names must be
		// integers that match their position in ListItem.
		ItemScript item = Quest.reward.listItemShow [int.Parse (obj.name)];

		PopupMenuController.staticScript.PopupItemInfo.ShowPopup (item, PopupItemInfoController.ItemInfoType.DetailInfo);
	}

	public override void ClearDataObject ()
	{
		base.ClearDataObject ();

		// Resets the label, the button and every slot before LoadData refills them, so a recycled
		// row keeps nothing from the quest it showed before.
		LblDetail.GetComponent<UILabel> ().text = string.Empty;
		BtnAccept.GetComponent<UIButton> ().isEnabled = false;
		SpRewarded.SetActive (false);

		for (int i = 0; i < ListItem.Count; i++) {
			ListItem [i].SetActive (false);
		}
	}

	public void Reload ()
	{
		// Redraws from the stored quest, e.g. after its have or is_rewarded values change; Quest
		// must already be set.
		LoadData (Quest);
	}

}
