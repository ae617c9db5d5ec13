/*
 * Drives a popup that shows one follower's equipped skills and lets the player reroll them: the
 * normal left and right frames for coins, or the three bonus frames for a material item. It also
 * trains one bonus skill on a server timer. ShowPopup picks the follower by index into the
 * player's character list, and RefreshView and LoadViewSkill repaint every slot from that
 * character's frame id lists. Each button sends a JSON request through RequestManager; its success
 * callback copies the reply into GameManager.playerUser, resets and reapplies bonus levels, and
 * repaints. focusObj and focusSkill, set by a slot click, tell the training request which skill to
 * use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class PopupSkillFollowerController : MzPopupController {
	/// <summary>
	/// Shape of the reroll reply. list_skill holds the new skill objects, and frame holds five
	/// skill ids: the first four go to the left frame and the fifth to right slot 0. coin_change is
	/// passed to SetCoinChange.
	/// </summary>
	private class RefreshSkillData
	{
		public List<SkillScript> list_skill;
		public List<string> frame;
		public CoinChange coin_change;
	}

	/// <summary>
	/// Timer id under which the bonus-skill training countdown is registered with
	/// TimeServerController.
	/// </summary>
	private const string timerKey = "redskillFollower";

	public GameObject Background;
	public GameObject BtnRefresh;
	public GameObject Highlight;
	public GameObject LblCost;
	public GameObject DetailGroup;
	public GameObject SkillIcon;
	public GameObject LblName;
	public GameObject LblDescription;
	public GameObject LblProperty;

	/// <summary>
	/// Six normal slots: indices 0 to 3 show left_frame, while 4 and 5 show right_frame entries 0
	/// and 1. listSkillLock reads the lock toggles of all six.
	/// </summary>
	public List<GameObject> listSkillSlot;

	[SerializeField] private UIToggle tabSkillNormal;
	[SerializeField] private UIToggle tabSkillRed;

	/// <summary>
	/// Three bonus slots, one per bonus_frame entry.
	/// </summary>
	[SerializeField] private List<GameObject> listSkillRedSlot;
	[SerializeField] private UILabel lblDescriptionRed;
	[SerializeField] private UIButton btnRefreshRed;
	[SerializeField] private UILabel lblUpgradeSkillRed;
	[SerializeField] private UIButton btnUpgradeSkillRed;

	private SkillScript focusSkill;
	private GameObject focusObj;
	/// <summary>
	/// Coins added to a normal reroll for each locked slot.
	/// </summary>
	private int costPerLock = 50;
	/// <summary>
	/// Number of rerolls that carry no base price; see costThisTime.
	/// </summary>
	private int freePerDay = 3;
	/// <summary>
	/// Index into GameManager.playerUser.characters; -1 makes currentChar return null.
	/// </summary>
	private int currentFollowerIndex = 1;

	private CharacterScript currentChar
	{
		get
		{
			if (currentFollowerIndex == -1)
				return null;
			return GameManager.playerUser.characters[currentFollowerIndex];
		}

		set
		{
			GameManager.playerUser.characters[currentFollowerIndex] = value;
		}
	}

	/// <summary>
	/// Rebuilt on every read from the slots' lock toggles, so it matches the toggles as they stand.
	/// The result holds skill ids and is sent to the server as skills_lock.
	/// </summary>
	private List<string> listSkillLock
	{
		get
		{
			List<string> listResult = new List<string>();
			for (int i = 0; i < listSkillSlot.Count; i++)
			{
				if (listSkillSlot[i].GetComponent<FollowerSkillSlotObject>().ToggleLock.GetComponent<UIToggle>().value)
					listResult.Add(listSkillSlot[i].GetComponent<FollowerSkillSlotObject>().skillScript.id);
			}

			return listResult;
		}
	}

	/// <summary>
	/// Lock cost plus a base price scaled by rerolls already used. With freePerDay 3,
	/// turnRefreshSkill 0 to 2 gives a clamped factor of 0, so the third reroll pays only for
	/// locks. At 3 the factor is 1, and it stops rising at 10. Two locks on the fourth reroll cost
	/// 100 plus one refresh_skills price.
	/// </summary>
	private int costThisTime
	{
		get
		{
			return costPerLock * listSkillLock.Count + GameManager.gameData.prices.refresh_skills * Mathf.Clamp(GameManager.playerUser.turnRefreshSkill - freePerDay + 1, 0, 10);
		}
	}

	/// <summary>
	/// currentFollowerIndex is set before RefreshView because every slot lookup reads currentChar
	/// through it.
	/// </summary>
	public void ShowPopup(int index, EventDelegate.Callback onClosePopup)
	{
		OnShowPopup();
		gameObject.SetActive(true);
		EventDelegate.Set(EventOnClosePopup, onClosePopup);

		currentFollowerIndex = index;
		RefreshView();
	}

	/// <summary>
	/// Only a character with qualityNum 5 can open the bonus tab; for any other, the view first
	/// switches back to the normal tab.
	/// </summary>
	private void RefreshView()
	{
		if (currentChar.qualityNum == 5)
			tabSkillRed.GetComponent<UIButton>().isEnabled = true;
		else
		{
			tabSkillNormal.value = true;
			tabSkillRed.GetComponent<UIButton>().isEnabled = false;
		}

		// Locks are cleared before the slots reload so a new follower never inherits the previous
		// follower's lock choices.
		for (int i = 0; i < listSkillSlot.Count; i++)
			listSkillSlot[i].GetComponent<FollowerSkillSlotObject>().ToggleLock.GetComponent<UIToggle>().Set(false);
		LoadViewSkill();

		Background.GetComponent<UISprite>().spriteName = Common.StrFormSlot(currentChar.characterData.code);
	}


	public override void ClosePopup()
	{
		base.ClosePopup();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Repaints all slots from currentChar. Unlock gates compare the main character's level, not
	/// the follower's, with GameSetting thresholds. A gated slot shows its required level instead
	/// of an icon, and an empty id shows an empty slot.
	/// </summary>
	private void LoadViewSkill()
	{
		for (int count = 0; count < 4; count++)
		{
			if (GameManager.playerUser.mainChar.level < GameSetting.unlockSkill[count])
				listSkillSlot[count].GetComponent<FollowerSkillSlotObject>().SetLockSlot(GameSetting.unlockSkill[count]);
			else if (!string.IsNullOrEmpty(currentChar.left_frame[count]))
			{
				SkillScript l_Skill = GameManager.playerUser.GetSkillById(currentChar.left_frame[count]);
				listSkillSlot[count].GetComponent<FollowerSkillSlotObject>().LoadIcon(l_Skill);
			}
			else
				listSkillSlot[count].GetComponent<FollowerSkillSlotObject>().LoadIcon(null);
		}

		// Right slot 0 reuses the first unlock threshold.
		if (GameManager.playerUser.mainChar.level < GameSetting.unlockSkill[0])
			listSkillSlot[4].GetComponent<FollowerSkillSlotObject>().SetLockSlot(GameSetting.unlockSkill[0]);
		else if (!string.IsNullOrEmpty(currentChar.right_frame[0]))
		{
			SkillScript l_Skill = GameManager.playerUser.GetSkillById(currentChar.right_frame[0]);
			listSkillSlot[4].GetComponent<FollowerSkillSlotObject>().LoadIcon(l_Skill);
		}
		else
			listSkillSlot[4].GetComponent<FollowerSkillSlotObject>().LoadIcon(null);

		// Right slot 1 has its own threshold, and the Count check covers a right_frame that holds
		// only one id.
		if (GameManager.playerUser.mainChar.level < GameSetting.unlockSkill_120)
			listSkillSlot[5].GetComponent<FollowerSkillSlotObject>().SetLockSlot(GameSetting.unlockSkill_120);
		else if (currentChar.right_frame.Count > 1 && !string.IsNullOrEmpty(currentChar.right_frame[1]))
		{
			SkillScript l_Skill = GameManager.playerUser.GetSkillById(currentChar.right_frame[1]);
			listSkillSlot[5].GetComponent<FollowerSkillSlotObject>().LoadIcon(l_Skill);
		}
		else
			listSkillSlot[5].GetComponent<FollowerSkillSlotObject>().LoadIcon(null);

		for (int i = 0; i < 3; i++)
		{
			if (!string.IsNullOrEmpty(currentChar.left_frame[i]))
			{
				var l_Skill = GameManager.playerUser.GetSkillById(currentChar.bonus_frame[i]);
				listSkillRedSlot[i].GetComponent<FollowerSkillSlotObject>().LoadIcon(l_Skill);
			}
			else
				listSkillRedSlot[i].GetComponent<FollowerSkillSlotObject>().LoadIcon(null);
		}

		// Counts filled bonus frames. The bonus reroll is offered only when all three are filled
		// and no training is running.
		int numberSkillUnlock = 0;

		for (int i = 0; i < currentChar.bonus_frame.Count; i++)
		{
			if (!string.IsNullOrEmpty(currentChar.bonus_frame[i]))
			{
				numberSkillUnlock++;
			}
		}

		btnRefreshRed.isEnabled = !GameManager.playerUser.skill_train.IsOnTraining && numberSkillUnlock == 3;

		// The label states why the bonus reroll is unavailable, or else shows the material owned
		// against the material needed.
		if (numberSkillUnlock < 3)
		{
			lblDescriptionRed.text = "Chưa mở hết kỹ năng để làm mới";
		}
		else if (GameManager.playerUser.skill_train.IsOnTraining)
		{
			lblDescriptionRed.text = "Đang trong quá trình truyền công";
		}
		else
		{
			var l_data = GameManager.gameData.GetItemData(GameManager.gameData.smithy_config.follower_red_config.rf_skill_material);
			var l_item = GameManager.playerUser.GetItemByParentId(l_data.id);
			var l_need = GameManager.gameData.smithy_config.follower_red_config.rf_skill_material_qtt;
			var l_have = l_item == null ? 0 : l_item.quantity;

			// NGUI colour tags paint the owned count red when short and green when enough, and [-]
			// closes the tag before the slash. For example, 2 owned of 5 needed shows a red 2,
			// then /5 and the item name.
			lblDescriptionRed.text = string.Format("Làm mới kỹ năng cần: {0}[-]/{1} {2}",
				(l_have < l_need ? "[ff0000]" : "[00ff00]") + l_have,
				l_need, l_data.GetItemDataName);
		}
		// The cost label is recomputed from the toggles, which RefreshView has just cleared. The
		// highlight and detail panel are hidden, since no slot stays focused after a repaint.
		OnChangeValueToggleLock();
		Highlight.SetActive(false);
		DetailGroup.SetActive(false);
	}

	/// <summary>
	/// The request is sent only if the player can afford costThisTime and at least one equipped
	/// skill is unlocked. A skill counts as equipped when its left frame id or right slot 0 id is
	/// non-empty.
	/// </summary>
	private void RefreshSkillFollower()
	{
		if (HomeMenuController.staticScript.CheckingEnoughCoin(costThisTime))
		{
			int currentSkillNumber = 0;
			for (int i = 0; i < currentChar.left_frame.Count; i++)
			{
				if (!string.IsNullOrEmpty(currentChar.left_frame[i]))
					currentSkillNumber++;
			}

			if (!string.IsNullOrEmpty(currentChar.right_frame[0]))
				currentSkillNumber++;

			// Example: three left skills and one right skill give 4, so up to 3 locks still allow
			// a reroll. Locking all 4 shows the lock-all message instead.
			if (listSkillLock.Count < currentSkillNumber)
			{
				JSONObject l_json = new JSONObject();
				l_json.AddField("character_id", currentChar.id);
				l_json.AddField("skills_lock", new JSONObject(MzConverter.ToJson(listSkillLock), -2, false, false));

				string l_paramsJson = l_json.ToString();

				StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlFollowerSkill, l_paramsJson, RefreshSkillFollowerSucceed));
			}
			else
				SystemManager.staticScript.DialogMessage.ShowMessage(GameText.FollowerLockAllSkill);
		}
	}



	/// <summary>
	/// Applies a normal reroll reply to the player's skills and the current follower's frames.
	/// </summary>
	void RefreshSkillFollowerSucceed(string result)
	{
		var data = MzConverter.JsonToObject<RefreshSkillData>(result);

		List<string> l_currentFrame = new List<string>();
		for(int i = 0; i < 4; i++)
			l_currentFrame.Add(data.frame[i]);

		List<string> l_currentFrame2 = new List<string>();
		l_currentFrame2.Add(data.frame[4]);

		// New skills are added before the loops below so GetSkillById can find the ids in
		// data.frame.
		GameManager.playerUser.AddListSkillOnRefresh(data.list_skill);

		// Any left slot whose id changed has its old skill dropped from the player's list. This
		// must run while left_frame still holds the old ids, before it is replaced below.
		for (int i = 0; i < 4; i++)
		{
			if (!currentChar.left_frame[i].Equals(l_currentFrame[i]))
				GameManager.playerUser.listSkill.Remove(GameManager.playerUser.GetSkillById(currentChar.left_frame[i]));

		}

		// Applies the coin change and advances the reroll counter, which raises costThisTime for
		// the next reroll.
		GameManager.playerUser.SetCoinChange(data.coin_change, true);
		GameManager.playerUser.turnRefreshSkill += 1;

		// The fifth frame id is equipped into right slot 0, then the four left ids replace
		// left_frame.
		currentChar.EquipPassive(GameManager.playerUser.GetSkillById(data.frame[4]), 0);
		currentChar.left_frame = l_currentFrame;
		// Bonus levels for this character are zeroed, then rebuilt from ListSkillBonusInfo. An
		// entry whose skillId is all applies to every skill of the character; any other entry
		// applies to that one skill.
		ResetBonusLevelSkill();
		
		for (int i = 0; i < GameManager.playerUser.ListSkillBonusInfo.Count; i++)
		{
			var skillBonusInfo = GameManager.playerUser.ListSkillBonusInfo[i];
			if (skillBonusInfo.characterId.Equals(currentChar.id))
			{
				if (skillBonusInfo.skillId.Equals("all"))
				{
					currentChar.userInfo.AddAllSkillBonusLevel(currentChar.id, skillBonusInfo.level, true);
				}
				else
				{
					currentChar.userInfo.AddSkillBonusLevel(currentChar.id, skillBonusInfo.skillId, skillBonusInfo.level, true);
				}
			}
		}

		LoadViewSkill();
	}

	public void OnClickBtnRefresh()
	{
		RefreshSkillFollower();
	}

	/// <summary>
	/// Taps on slots whose canClick is false are ignored. The highlight is moved to the slot and
	/// reparented under it, and the slot becomes focusObj.
	/// </summary>
	public void OnClickBtnSkillSlot(GameObject sender)
	{
		if (sender.GetComponent<FollowerSkillSlotObject>().canClick)
		{
			focusObj = sender;
			Highlight.SetActive(true);
			Highlight.transform.position = sender.transform.position;
			Highlight.transform.parent = focusObj.transform;
			LoadDetailSkillInfo(sender.GetComponent<FollowerSkillSlotObject>().skillScript, false);
		}
	}

	/// <summary>
	/// Fills the detail panel for skill; a null skill hides the panel, and isLock greys the icon.
	/// skill_train is created on first use so the IsOnTraining checks below have an object to read.
	/// For a bonus skill, the train button shows one of three states: ready to start with the turns
	/// left, busy, or ready to claim once this skill's countdown ends.
	/// </summary>
	private void LoadDetailSkillInfo(SkillScript skill, bool isRedSkill, bool isLock = false)
	{
		if (GameManager.playerUser.skill_train == null)
			GameManager.playerUser.skill_train = new SkillRedTrain();
		
		if (skill != null)
		{
			DetailGroup.SetActive(true);
			focusSkill = skill;

			SkillIcon.GetComponent<SkillObjectScript>().LoadIcon(skill);
			if (isLock)
				SkillIcon.GetComponent<SkillObjectScript>().SetNotEnoughLevel();
			LblName.GetComponent<UILabel>().text = skill.GetNameWithLevel;

			StringBuilder builder = new StringBuilder();
			builder.AppendFormat("[988575]{0}[-]\n\n", skill.description);
			// The second line is the effect text at the skill's TotalLevel.
			builder.AppendFormat("[988575]{0}[-]", skill.skillData.SkillDescription(skill.TotalLevel));
			LblDescription.GetComponent<UILabel>().text = builder.ToString();
			LblProperty.GetComponent<UILabel>().text = string.Empty;

			lblUpgradeSkillRed.gameObject.SetActive(isRedSkill);
			btnUpgradeSkillRed.gameObject.SetActive(isRedSkill);
			if (isRedSkill)
			{
				btnUpgradeSkillRed.isEnabled = !GameManager.playerUser.skill_train.IsOnTraining;
				if (!GameManager.playerUser.skill_train.IsOnTraining)
				{
					int turnMax = GameManager.gameData.smithy_config.follower_red_config.train_skill_turn_free;
					btnUpgradeSkillRed.isEnabled = true;
					btnUpgradeSkillRed.transform.GetChild(0).GetComponent<UILabel>().text = "Truyền công";
					// Turns left are train_skill_turn_free minus turns used; for example, 5
					// allowed and 2 used shows 3/5.
					lblUpgradeSkillRed.text = string.Format("Lượt truyền công còn lại: {0}/{1}", turnMax - GameManager.playerUser.skill_train.turn, turnMax);
				}
				else
				{
					btnUpgradeSkillRed.isEnabled = false;
					btnUpgradeSkillRed.transform.GetChild(0).GetComponent<UILabel>().text = "Đang truyền công ...";
					
					// Only the skill being trained gets a countdown; other bonus skills hide the
					// label while training runs.
					if (skill.id.Equals(GameManager.playerUser.skill_train.skill_id))
					{
						lblUpgradeSkillRed.gameObject.SetActive(true);

						var l_timer = new TimeServerController.TimerInfo();
						l_timer.timerId = timerKey;
						l_timer.timeEnd = GameManager.playerUser.skill_train.end_time;
						// Each tick shows end_time minus the server timestamp as the remaining
						// time.
						l_timer.CallbackEverySecond = delegate(long timeStampNow)
						{
							string time_remain = MzConverter.UnixTimeStampToStringRemain(GameManager.playerUser.skill_train.end_time - timeStampNow);
							lblUpgradeSkillRed.text = string.Format("Thời gian truyền công [00ff00]{0}[-]", time_remain);
						};
						// When the timer ends, the button is re-enabled as a claim button, and
						// OnClickUpgradeSkillRed picks the reward request while IsOnTraining is
						// true.
						l_timer.CallbackWhenTimerEnds = delegate
						{
							lblUpgradeSkillRed.text = "Truyền công đã xong, hãy nhận phần thưởng";
							btnUpgradeSkillRed.isEnabled = true;
							btnUpgradeSkillRed.transform.GetChild(0).GetComponent<UILabel>().text = "Nhận thưởng";
						};
						TimeServerController.StaticScript.AddTimer(l_timer);
					}
					else
						lblUpgradeSkillRed.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			DetailGroup.SetActive(false);
		}
	}

	/// <summary>
	/// Runs after each repaint and rewrites the cost label from costThisTime.
	/// </summary>
	public void OnChangeValueToggleLock()
	{
		LblCost.GetComponent<UILabel>().text = GameText.MENUPU_REFRESH_SKILL_COST + " [ffff00]" + costThisTime + " " + GameText.EVT_NTL_KNB + "[-]";
	}

	/// <summary>
	/// Works like OnClickBtnSkillSlot but opens the detail panel with the bonus-skill training
	/// controls.
	/// </summary>
	public void OnClickBtnSkillRedSlot(GameObject sender)
	{
		if (sender.GetComponent<FollowerSkillSlotObject>().canClick)
		{
			focusObj = sender;
			Highlight.SetActive(true);
			Highlight.transform.position = sender.transform.position;
			Highlight.transform.parent = focusObj.transform;
			LoadDetailSkillInfo(sender.GetComponent<FollowerSkillSlotObject>().skillScript, true);
		}
	}

	public void OnClickBtnRefreshRed()
	{
		RefreshSkillRed();
	}

	/// <summary>
	/// Sends only the character id; the three new bonus skills come back in the reply.
	/// </summary>
	void RefreshSkillRed()
	{
		JSONObject l_json = new JSONObject();
		l_json.AddField("character_id", currentChar.id);

		string l_paramsJson = l_json.ToString();

		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlRedFollowerSkillRefresh, l_paramsJson, RefreshSkillRedSuccess));
	}

	public class ResponseRefreshRedSkill
	{
		public List<SkillScript> skills { get; set; }
	}

	/// <summary>
	/// The reply must hold at least three skills, and their ids become the new bonus_frame in
	/// order.
	/// </summary>
	void RefreshSkillRedSuccess(string result)
	{
		var data = MzConverter.JsonToObject<ResponseRefreshRedSkill>(result);
		
		List<string> l_currentFrame = new List<string>() {data.skills[0].id, data.skills[1].id, data.skills[2].id };

		GameManager.playerUser.AddListSkillOnRefresh(data.skills);

		for (int i = 0; i < 3; i++)
		{
			// For each changed slot, the new skill is equipped and the old one removed. The old id
			// is read first because the removal needs it after the equip.
			if (!currentChar.bonus_frame[i].Equals(l_currentFrame[i]))
			{
				string l_id = currentChar.bonus_frame[i];
				currentChar.EquipPassiveBonus(GameManager.playerUser.GetSkillById(l_currentFrame[i]), i);
				GameManager.playerUser.listSkill.Remove(GameManager.playerUser.GetSkillById(l_id));
			}

		}

		currentChar.bonus_frame = l_currentFrame;

		// The material is used up locally by rf_skill_material_qtt, the same amount the
		// description label shows as needed.
		var l_itemData = GameManager.gameData.GetItemData(GameManager.gameData.smithy_config.follower_red_config.rf_skill_material);
		var l_item = GameManager.playerUser.GetItemByParentId(l_itemData.id);
		var l_need = GameManager.gameData.smithy_config.follower_red_config.rf_skill_material_qtt;

		GameManager.playerUser.UsingItem(l_item, l_need);
		ResetBonusLevelSkill();
		
		for (int i = 0; i < GameManager.playerUser.ListSkillBonusInfo.Count; i++)
		{
			var skillBonusInfo = GameManager.playerUser.ListSkillBonusInfo[i];
			if (skillBonusInfo.characterId.Equals(currentChar.id))
			{
				if (skillBonusInfo.skillId.Equals("all"))
				{
					currentChar.userInfo.AddAllSkillBonusLevel(currentChar.id, skillBonusInfo.level, true);
				}
				else
				{
					currentChar.userInfo.AddSkillBonusLevel(currentChar.id, skillBonusInfo.skillId, skillBonusInfo.level, true);
				}
			}
		}

		LoadViewSkill();
	}

	/// <summary>
	/// Zeroes bonusLevel on each of the player's skills whose character_id is the current
	/// character, before the callers reapply bonus entries.
	/// </summary>
	void ResetBonusLevelSkill()
	{
		for (int i = 0; i < GameManager.playerUser.listSkill.Count; i++)
		{
			if (GameManager.playerUser.listSkill[i].character_id.Equals(currentChar.id))
				GameManager.playerUser.listSkill[i].bonusLevel = 0;
		}
	}

	/// <summary>
	/// One button does both jobs: it starts training when none runs, and otherwise claims the
	/// reward.
	/// </summary>
	public void OnClickUpgradeSkillRed()
	{
		if (!GameManager.playerUser.skill_train.IsOnTraining)
		{
			RequestUpgradeSkillRed();
		}
		else
		{
			RequestRewardUpgradeSkillRed();
		}
	}

	public class ResponseUpgradeSkill
	{
		public long end_time;
	}

	/// <summary>
	/// Trains the skill in the last clicked slot; an empty slot sends nothing.
	/// </summary>
	void RequestUpgradeSkillRed()
	{
		SkillScript l_skillScript = focusObj.GetComponent<FollowerSkillSlotObject>().skillScript;
		if (l_skillScript == null)
			return;
		
		JSONObject l_json = new JSONObject();
		l_json.AddField("skill_id", l_skillScript.id);

		string l_paramsJson = l_json.ToString();

		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlRedFollowerSkillTrain, l_paramsJson, RequestUpgradeSkillRedSuccess));
	}

	/// <summary>
	/// Stores the server end time and the trained skill id, counts one turn, then repaints.
	/// focusSkill is read here, so it must still be the skill that was sent in the request.
	/// </summary>
	void RequestUpgradeSkillRedSuccess(string result)
	{
		var data = MzConverter.JsonToObject<ResponseUpgradeSkill>(result);

		GameManager.playerUser.skill_train.end_time = data.end_time;
		GameManager.playerUser.skill_train.skill_id = focusSkill.id;
		GameManager.playerUser.skill_train.turn++;
		
		SystemManager.staticScript.DialogMessage.ShowMessage(string.Format("Bắt đầu truyền công cho kỹ năng \"{0}\"", focusSkill.name));
		RefreshView();
	}

	void RequestRewardUpgradeSkillRed()
	{
		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlRedFollowerSkillTrainReward, RequestRewardUpgradeSkillRedSuccess));
	}

	public class ResponseUpgradeSkillReward
	{
		public int exp;
		public SkillScript skill;
	}

	/// <summary>
	/// Clears skill_id and end_time locally, and the reply's copy of the skill replaces the
	/// player's old one. exp is only shown in a message.
	/// </summary>
	void RequestRewardUpgradeSkillRedSuccess(string result)
	{
		var data = MzConverter.JsonToObject<ResponseUpgradeSkillReward>(result);

		GameManager.playerUser.skill_train.skill_id = string.Empty;
		GameManager.playerUser.skill_train.end_time = 0;
		GameManager.playerUser.AddOrReplaceSkill(data.skill);
		
		SystemManager.staticScript.DialogMessage.ShowMessage(string.Format("Đã nhận được {0} điểm thuần thục", data.exp));
		RefreshView();
	}
}
