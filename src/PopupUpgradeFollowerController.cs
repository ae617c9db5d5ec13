/*
 * Runs a popup with two modes for the follower stored at characterIndex in
 * GameManager.playerUser.characters. The normal mode asks the server for a cultivate roll of stat
 * changes, shows it as a preview, and then saves or discards it. The super mode spends an item
 * stack to raise level_individual and exp_individual. ShowPopup and ShowPopupUpgradeSuper set
 * characterIndex before any drawing, because every read of currentChar depends on it. Normal flow:
 * RequestUpgradeNormal posts, UpgradeNormalSucceed stores the roll in upgradeNormalData and
 * redraws, and RequestAcceptUpgrade applies that roll to the character. Auto mode repeats the same
 * request through a coroutine and rerolls while any stat ticked in listToggleAuto came out
 * negative.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupUpgradeFollowerController : MzPopupController
{
	public GameObject UpgradeNormalGroup;
	public GameObject UpgradeSuperGroup;

	public GameObject IconFollower;
	public GameObject LblName;
	public GameObject LblDescription;
	public GameObject LblOldValue;
	public GameObject LblNewValue;
	public GameObject ArrowGroup;
	/// <summary>
	/// Cost options, read by index through upgradeNormalType; LoadUpgradeNormalView writes to
	/// indices 0 to 3, so at least four entries are needed, each with a LblCost child.
	/// </summary>
	public List<GameObject> listToggle;
	public GameObject BtnUpgrade;
	public GameObject BtnSave;
	public GameObject BtnCancel;
	public GameObject ExpBar;
	public GameObject LblRemain;
	public GameObject LblCost;
	public GameObject LblRank;
	public GameObject Artwork;

	public GameObject BtnDetail;
	public GameObject DetailGroup;

	/// <summary>
	/// Stays -1 until a ShowPopup method sets it; currentChar indexes the user's list with it, so
	/// reading currentChar first would fail.
	/// </summary>
	private int characterIndex = -1;
	private bool showDetail = false;
	/// <summary>
	/// Pending roll from the cultivate endpoint; null means nothing to save, which hides the new
	/// values and arrow and disables Save.
	/// </summary>
	private UpgradeNormalResult upgradeNormalData;
	/// <summary>
	/// Quantity sent by the last individual request, kept so RequestIndividualSucceed deducts the
	/// same count from inventory.
	/// </summary>
	private int useAmount = 0;

	//auto
	public GameObject BtnAutoStart;
	public GameObject BtnAutoStop;
	public GameObject BtnAutoSave;
	public GameObject BtnAutoSkip;
	public List<UIToggle> listToggleAuto;
	/// <summary>
	/// Checked after each wait in AutoUpgradeAfter, so clearing it ends the loop at the next step
	/// rather than cancelling a request already sent.
	/// </summary>
	private bool onAuto = false;
	/// <summary>
	/// Seconds to wait before rerolling in auto mode.
	/// </summary>
	private float timePerAuto = 0.5f;

	/// <summary>
	/// Reads and writes go straight to the shared user list, so any change made through it alters
	/// the player's stored character.
	/// </summary>
	private CharacterScript currentChar
	{
		get
		{
			return GameManager.playerUser.characters[characterIndex];
		}

		set
		{
			GameManager.playerUser.characters[characterIndex] = value;
		}
	}

	/// <summary>
	/// Index of the first toggled option, recomputed on every read; returns 0 when none is on,
	/// which selects the silver option.
	/// </summary>
	private int upgradeNormalType
	{
		get
		{
			for (int i = 0; i < listToggle.Count; i++)
			{
				if (listToggle[i].GetComponent<UIToggle>().value)
				{
					return i;
				}
			}
			return 0;
		}
	}

	/// <summary>
	/// Experience needed at the given level, taken from gameData.experience_individual with the
	/// index clamped between 0 and Count; the super view uses it as the bar's denominator and in
	/// the label.
	/// </summary>
	private float GetNextExpLevelInvidual(int _current)
	{
		return GameManager.gameData.experience_individual[Mathf.Clamp(_current, 0, GameManager.gameData.experience_individual.Count)];
	}

	/// <summary>
	/// Clears any earlier roll before drawing so a stale preview is not shown, then selects the
	/// first option.
	/// </summary>
	public void ShowPopup(int indexChar)
	{
		OnShowPopup();
		gameObject.SetActive(true);
		characterIndex = indexChar;
		upgradeNormalData = null;
		LoadUpgradeNormalView();
		listToggle[0].GetComponent<UIToggle>().Set(true);
	}

	public void ShowPopupUpgradeSuper(int indexChar)
	{
		OnShowPopup();
		gameObject.SetActive(true);
		characterIndex = indexChar;
		LoadUpgradeSuperView();
		SetShowDetail(false);
	}

	public override void ClosePopup()
	{
		base.ClosePopup();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Refills both detail labels on every call, not only when opening; below level 10 it shows the
	/// next level's bonuses, and at 10 or above it shows the highest-rank text.
	/// </summary>
	private void SetShowDetail(bool show)
	{
		showDetail = show;
		DetailGroup.SetActive(show);
		BtnDetail.transform.GetChild(0).GetComponent<UILabel>().text = show ? GameText.MENUPU_CLOSE : GameText.LBL_DETAIL;
		DetailGroup.transform.Find("LblCurrent").GetComponent<UILabel>().text = GetDescriptionOnLevel(currentChar.level_individual);
		if (currentChar.level_individual < 10)
		{
			DetailGroup.transform.Find("LblNextLevel").GetComponent<UILabel>().text = GetDescriptionOnLevel(currentChar.level_individual + 1);
		}
		else
		{
			DetailGroup.transform.Find("LblNextLevel").GetComponent<UILabel>().text = GameText.MENUPU_HAS_HIGHEST_RANK;
		}
	}

	/// <summary>
	/// Each bonus is the coefficient times 100 times 0.1 times level, rounded, so
	/// coefficient_strength 0.5 at level 3 gives 15. Strength, dexterity and energy add their power
	/// part only when it rounds above zero. Values are wrapped in NGUI colour tags, and every line
	/// ends with a newline.
	/// </summary>
	private string GetDescriptionOnLevel(int level)
	{
		StringBuilder stringBuilder = new StringBuilder();
		int valueStrength = 0;
		int valueAccuracy = Mathf.RoundToInt((float)currentChar.characterData.coefficient_accuracy * 100 * 0.1f * level);
		int valueChiDamage = Mathf.RoundToInt((float)currentChar.characterData.coefficient_chi_damage * 100 * 0.1f * level);
		int valueMana = Mathf.RoundToInt((float)currentChar.characterData.coefficient_mana * 100 * 0.1f * level);
		int valueVitality = Mathf.RoundToInt((float)currentChar.characterData.coefficient_vitality * 100 * 0.1f * level);

		valueStrength = Mathf.RoundToInt((float)currentChar.characterData.coefficient_strength * 100 * 0.1f * level);
		if (valueStrength > 0)
		{
			stringBuilder.AppendFormat("{0} [00ff00]{1}[-]\n", GameText.MENUPU_100STRENGTH, string.Format("{0} {1}, {2} {3}", valueStrength, GameText.MENUPU_METAPOWER, valueChiDamage, GameText.MENUPU_MAXDAMAGE));
		}
		else
		{
			stringBuilder.AppendFormat("{0} [00ff00]{1}[-]\n", GameText.MENUPU_100STRENGTH, string.Format("{0} {1}", valueChiDamage, GameText.MENUPU_MAXDAMAGE));
		}

		int valueDexterity = Mathf.RoundToInt((float)currentChar.characterData.coefficient_dexterity * 100 * 0.1f * level);
		if (valueDexterity > 0)
		{
			// Placeholder order {0} {2}, {1} {3} pairs dexterity with the power text and accuracy
			// with the accuracy text.
			stringBuilder.AppendFormat("{0} [00ff00]{1}[-]\n", GameText.MENUPU_100AGILITY, string.Format("{0} {2}, {1} {3}", valueDexterity, valueAccuracy, GameText.MENUPU_METAPOWER, GameText.MENUPU_ACCURATE));
		}
		else
		{
			stringBuilder.AppendFormat("{0} [00ff00]{1}[-]\n", GameText.MENUPU_100AGILITY, string.Format("{0} {1}", valueAccuracy, GameText.MENUPU_ACCURATE));
		}

		int valueEnergy = Mathf.RoundToInt((float)currentChar.characterData.coefficient_energy * 100 * 0.1f * level);
		if (valueEnergy > 0)
		{
			stringBuilder.AppendFormat("{0} [00ff00]{1}[-]\n", GameText.MENUPU_100INTELLIGENT, string.Format("{0} {2}, {1} {3}", valueEnergy, valueMana, GameText.MENUPU_METAPOWER, GameText.MENUPU_MANA));
		}
		else
		{
			stringBuilder.AppendFormat("{0} [00ff00]{1}[-]\n", GameText.MENUPU_100INTELLIGENT, string.Format("{0} {1}", valueMana, GameText.MENUPU_MANA));
		}
		stringBuilder.AppendFormat("{0} [00ff00]{1}[-]\n", GameText.MENUPU_100VITALITY, string.Format("{0} {1}", valueVitality, GameText.MENUPU_HEALTH));
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Resets useAmount and, for quality 4 or below, shows the count of the thannong_id item; above
	/// 4 it uses the GetTNDCaoCapID item and its data name. A missing item is shown as 0.
	/// </summary>
	private void LoadUpgradeSuperView()
	{
		UpgradeNormalGroup.SetActive(false);
		UpgradeSuperGroup.SetActive(true);
		useAmount = 0;
		// Stays 1 at max upgrade, where the bar is set to full instead of dividing.
		float nextExp = 1;
		if (!currentChar.IsFollowerMaxUpgrade())
			nextExp = GetNextExpLevelInvidual(currentChar.level_individual);
		LblRank.GetComponent<UILabel>().text = GameText.MENUPU_RANK + " " + currentChar.level_individual;
		if (currentChar.qualityNum <= 4)
		{
			ItemScript tnd = GameManager.playerUser.GetItemByParentId(GameManager.gameData.smithy_config.thannong_id);
			if (tnd != null)
				LblRemain.GetComponent<UILabel>().text = string.Format("[ff00ff]{0}[-] {1}: [00ff00] {2}[-]", GameText.MENUPU_TND, GameText.MENUPU_ATMOMENT, tnd.quantity);
			else
				LblRemain.GetComponent<UILabel>().text = string.Format("[ff00ff]{0}[-] {1}: [00ff00] 0[-]", GameText.MENUPU_TND, GameText.MENUPU_ATMOMENT);
		}
		else
		{
			ItemData item = GameManager.gameData.GetItemData(GameManager.gameData.smithy_config.follower_red_config.GetTNDCaoCapID);
			ItemScript tnd = GameManager.playerUser.GetItemByParentId(GameManager.gameData.smithy_config.follower_red_config.GetTNDCaoCapID);
			if (tnd != null)
				LblRemain.GetComponent<UILabel>().text = string.Format("[ff0000]{0}[-] {1}: [00ff00] {2}[-]", item.GetItemDataName, GameText.MENUPU_ATMOMENT, tnd.quantity);
			else
				LblRemain.GetComponent<UILabel>().text = string.Format("[ff0000]{0}[-] {1}: [00ff00] 0[-]", item.GetItemDataName, GameText.MENUPU_ATMOMENT);
		}

		if (currentChar.IsFollowerMaxUpgrade())
		{
			ExpBar.GetComponent<UISlider>().value = 1;
			ExpBar.transform.Find("Label").GetComponent<UILabel>().text = GameText.MENUPU_HAS_HIGHEST_RANK;
		}
		else
		{
			// Fill ratio, for example exp 30 of 120 gives 0.25.
			ExpBar.GetComponent<UISlider>().value = currentChar.exp_individual / nextExp;
			ExpBar.transform.Find("Label").GetComponent<UILabel>().text = currentChar.exp_individual + "/" + GetNextExpLevelInvidual(currentChar.level_individual);
		}
		AtlasManager.LoadResourcesTexture(Artwork, "Artwork/art_" + currentChar.characterData.code, true);
	}

	/// <summary>
	/// Option 0 costs 10000 plus main character level times cultivate[0]; for example, level 20
	/// with cultivate[0] of 500 gives 20000. Options 1 to 3 show cultivate[i] as it is.
	/// RequestUpgradeNormal checks silver with the same formula.
	/// </summary>
	private void LoadUpgradeNormalView()
	{
		UpgradeNormalGroup.SetActive(true);
		UpgradeSuperGroup.SetActive(false);
		UILabel lbl = listToggle[0].transform.Find("LblCost").GetComponent<UILabel>();
		int cost = 10000 + GameManager.playerUser.mainChar.level * GameManager.gameData.prices.cultivate[0];
		lbl.text = cost.ToString();
		for (int i = 1; i < 4; i++)
		{
			lbl = listToggle[i].transform.Find("LblCost").GetComponent<UILabel>();
			int costGold = GameManager.gameData.prices.cultivate[i];
			lbl.text = costGold.ToString();
		}

		AtlasManager.LoadSprite(IconFollower.transform.Find("Image").gameObject, Common.StrAvatarFollower(currentChar.characterData.code));
		AtlasManager.LoadSprite(IconFollower, Common.StrBorderByQuality(currentChar.qualityNum));
		LblName.GetComponent<UILabel>().text = Common.StrColorQuality(currentChar.GetCharacterName, currentChar.qualityNum);
		string description = string.Empty;
		description += GameText.MENUPU_CLASS + ": " + currentChar.characterData.name;
		description += "\n" + GameText.MENUPU_MAIN_ATTRIBUTE + ": " + currentChar.MainStat;
		LblDescription.GetComponent<UILabel>().text = description;
		string oldValue = currentChar.strength + "\n" + currentChar.dexterity + "\n" + currentChar.energy + "\n" + currentChar.vitality;
		LblOldValue.GetComponent<UILabel>().text = oldValue;

		if (upgradeNormalData != null)
		{
			LblNewValue.SetActive(true);
			ArrowGroup.SetActive(true);
			BtnSave.GetComponent<UIButton>().isEnabled = true;
			string newValue = string.Empty;

			// Each line is red when the delta is negative and green otherwise, followed by the
			// resulting value and then the delta, with a plus sign for zero or more; strength 100
			// with delta -5 shows a red "95(-5)".
			newValue += (upgradeNormalData.strength < 0 ? "[ff0000]" : "[00ff00]") + (currentChar.strength + upgradeNormalData.strength).ToString() + (upgradeNormalData.strength < 0 ? "(" : "(+") + upgradeNormalData.strength + ")[-]\n";
			newValue += (upgradeNormalData.dexterity < 0 ? "[ff0000]" : "[00ff00]") + (currentChar.dexterity + upgradeNormalData.dexterity).ToString() + (upgradeNormalData.dexterity < 0 ? "(" : "(+") + upgradeNormalData.dexterity + ")[-]\n";
			newValue += (upgradeNormalData.energy < 0 ? "[ff0000]" : "[00ff00]") + (currentChar.energy + upgradeNormalData.energy).ToString() + (upgradeNormalData.energy < 0 ? "(" : "(+") + upgradeNormalData.energy + ")[-]\n";
			newValue += (upgradeNormalData.vitality < 0 ? "[ff0000]" : "[00ff00]") + (currentChar.vitality + upgradeNormalData.vitality).ToString() + (upgradeNormalData.vitality < 0 ? "(" : "(+") + upgradeNormalData.vitality + ")[-]";

			LblNewValue.GetComponent<UILabel>().text = newValue;
		}
		else
		{
			LblNewValue.SetActive(false);
			ArrowGroup.SetActive(false);
			BtnSave.GetComponent<UIButton>().isEnabled = false;
		}
	}

	/// <summary>
	/// Checks the balance locally before posting: option 0 against silver using the level formula,
	/// and options 1 to 3 against coin using cultivate[index]. A failed check shows a message and
	/// sends nothing.
	/// </summary>
	private void RequestUpgradeNormal()
	{
		bool chooseCoin = false;
		// Read for every option, but only sent as coin_amount when a coin option is chosen.
		int coinCost = GameManager.gameData.prices.cultivate[upgradeNormalType];
		switch (upgradeNormalType)
		{
		case 0:
			//bạc
			chooseCoin = false;
			break;
		case 1:
			//kim cương
			chooseCoin = true;
			break;
		case 2:
			//kim cương
			chooseCoin = true;
			break;
		case 3:
			//kim cương
			chooseCoin = true;
			break;
		}

		if (upgradeNormalType == 0)
		{
			//bạc
			int cost = 10000 + GameManager.playerUser.mainChar.level * GameManager.gameData.prices.cultivate[0];
			if (GameManager.playerUser.player.silver < cost)
			{
				SystemManager.staticScript.DialogMessage.ShowMessage("Không đủ bạc");
				return;
			}
		}
		else
		{
			if (GameManager.playerUser.player.coin < coinCost)
			{
				SystemManager.staticScript.DialogMessage.ShowMessage(GameText.EVT_MCTB_NOTENOUGHGOLD);
				return;
			}
		}


		JSONObject paramJson = new JSONObject();
		paramJson.AddField("id_follower", currentChar.id);
		paramJson.AddField("choose_coin", chooseCoin);
		if (chooseCoin)
			paramJson.AddField("coin_amount", coinCost);

		string paramStr = paramJson.ToString();

		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlFollowerCultivate, paramStr, UpgradeNormalSucceed));
	}

	/// <summary>
	/// Stores the roll, applies the coin and silver changes reported by the server, refreshes the
	/// HUD, and redraws so the preview and Save appear; auto mode calls it too.
	/// </summary>
	private void UpgradeNormalSucceed(string result)
	{
		upgradeNormalData = MzConverter.JsonToObject<UpgradeNormalResult>(result);
		GameManager.playerUser.SetCoinChange(upgradeNormalData.coin_change, true);
		GameManager.playerUser.SetSilverChange(upgradeNormalData.silver_change, true);
		HudController.staticScript.RefreshHud();
		LoadUpgradeNormalView();
	}

	private void RequestAcceptUpgrade()
	{
		JSONObject paramJson = new JSONObject();
		paramJson.AddField("follower_id", currentChar.id);

		string paramStr = paramJson.ToString();

		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlFollowerAcceptCultivate, paramStr, AcceptUpgradeSucceed));
	}

	/// <summary>
	/// Ignores the response body and adds the stored deltas to the character, which needs
	/// upgradeNormalData to be set. It then clears the roll so Save disables.
	/// </summary>
	private void AcceptUpgradeSucceed(string result)
	{
		currentChar.strength += upgradeNormalData.strength;
		currentChar.dexterity += upgradeNormalData.dexterity;
		currentChar.energy += upgradeNormalData.energy;
		currentChar.vitality += upgradeNormalData.vitality;
		upgradeNormalData = null;
		LoadUpgradeNormalView();
	}

	/// <summary>
	/// Chooses the item by quality: above 4 uses GetTNDCaoCapID, otherwise thannong_id, matching
	/// the split in LoadUpgradeSuperView. A missing item or too few of it shows a message without
	/// posting.
	/// </summary>
	private void RequestIndividual(int amount)
	{
		if (currentChar.IsFollowerMaxUpgrade())
		{
			SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.MENUPU_PET_MAXLV);
		}
		else
		{
			string tndId = currentChar.qualityNum > 4 ? GameManager.gameData.smithy_config.follower_red_config.GetTNDCaoCapID : GameManager.gameData.smithy_config.thannong_id;
			ItemScript tnd = GameManager.playerUser.GetItemByParentId(tndId);

			if (tnd == null)
				SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_NOTENOUGH_TND);
			else if (tnd.quantity < amount)
				SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_NOTENOUGH_TND);
			else
			{
				useAmount = amount;
				JSONObject paramJson = new JSONObject();
				paramJson.AddField("character_id", currentChar.id);
				paramJson.AddField("quantity", amount);

				string paramStr = paramJson.ToString();

				StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlFollowerIndividual, paramStr, RequestIndividualSucceed));
			}
		}
	}

	/// <summary>
	/// Computes the gain before overwriting, so old exp 40 and new exp 90 reports +50. A level
	/// increase shows the level-up message instead of the gain.
	/// </summary>
	private void RequestIndividualSucceed(string result)
	{
		UpgradeNormalResult json = MzConverter.JsonToObject<UpgradeNormalResult>(result);
		bool up = false;
		int exp = json.currentExp - currentChar.exp_individual;
		if (currentChar.level_individual < json.level_individual)
			up = true;
		currentChar.level_individual = json.level_individual;
		currentChar.exp_individual = json.currentExp;

		string tndId = currentChar.qualityNum > 4 ? GameManager.gameData.smithy_config.follower_red_config.GetTNDCaoCapID : GameManager.gameData.smithy_config.thannong_id;
		// Deducts useAmount from the same item RequestIndividual checked.
		GameManager.playerUser.UsingItem(GameManager.playerUser.GetItemByParentId(tndId), useAmount);

		SystemManager.staticScript.DialogMessage.ShowMessage(up == false ? string.Format("{1} [00ff00]+{0}[-]", exp, GameText.MENUPU_GROWUP) : string.Format("[00ff00]{1} {0}[-]", json.level_individual, GameText.MENUPU_PET_LVUP));
		// An unlocked skill is added or replaced, and its id goes into the first empty bonus_frame
		// slot of the character named by skill.character_id; hasAdd stops it filling more than one
		// slot.
		if (json.skill != null)
		{
			bool hasAdd = false;
			GameManager.playerUser.AddOrReplaceSkill(json.skill);
			//add event to data User
			CharacterScript char_ = GameManager.playerUser.GetCharacterById(json.skill.character_id);
			if (char_ != null)
			{
				for (int i = 0; i < char_.bonus_frame.Count; i++)
				{
					if (string.IsNullOrEmpty(char_.bonus_frame[i]) && hasAdd == false)
					{
						char_.bonus_frame[i] = json.skill.id;
						hasAdd = true;
					}
				}
			}
		}
		LoadUpgradeSuperView(); //refresh
	}
	#region Event Button

	public void OnClickBtnUpgrade()
	{
		RequestUpgradeNormal();
	}

	public void OnClickBtnCancel()
	{
		// Discards the roll locally only; no request is sent.
		upgradeNormalData = null;
		LoadUpgradeNormalView();
	}

	public void OnClickBtnSave()
	{
		RequestAcceptUpgrade();
	}

	public void OnClickBtnUpgrade1()
	{
		RequestIndividual(10);
	}

	public void OnClickBtnUpgrade50()
	{
		RequestIndividual(50);
	}

	public void OnClickBtnUpgrade500()
	{
		RequestIndividual(500);
	}

	public void OnClickBtnDetail()
	{
		SetShowDetail(!showDetail);
	}

	/// <summary>
	/// Passes LoadUpgradeSuperView as the close callback so item counts redraw after the other
	/// popup closes.
	/// </summary>
	public void OnClickBtnUpgradeTND()
	{
		PopupMenuController.staticScript.PopupUpgradeTND.ShowPopup(LoadUpgradeSuperView);
	}
	#endregion

	#region Auto upgrade

	/// <summary>
	/// Repeats RequestUpgradeNormal's checks, but a failed check also clears onAuto to end the
	/// loop, and the reply goes to AutoUpgradeSuccess.
	/// </summary>
	private void RequestAutoUpgrade()
	{
		bool chooseCoin = false;
		int coinCost = GameManager.gameData.prices.cultivate[upgradeNormalType];
		switch (upgradeNormalType)
		{
		case 0:
			//bạc
			chooseCoin = false;
			break;
		case 1:
			//kim cương
			chooseCoin = true;
			break;
		case 2:
			//kim cương
			chooseCoin = true;
			break;
		case 3:
			//kim cương
			chooseCoin = true;
			break;
		}

		if (upgradeNormalType == 0)
		{
			//bạc
			int cost = 10000 + GameManager.playerUser.mainChar.level * GameManager.gameData.prices.cultivate[0];
			if (GameManager.playerUser.player.silver < cost)
			{
				onAuto = false;
				SystemManager.staticScript.DialogMessage.ShowMessage("Hết xiền zòi!");
				return;
			}
		}
		else
		{
			if (GameManager.playerUser.player.coin < coinCost)
			{
				onAuto = false;
				SystemManager.staticScript.DialogMessage.ShowMessage("Hết xiền zòi!");
				return;
			}
		}

		JSONObject paramJson = new JSONObject();
		paramJson.AddField("id_follower", currentChar.id);
		paramJson.AddField("choose_coin", chooseCoin);
		if (chooseCoin)
			paramJson.AddField("coin_amount", coinCost);

		string paramStr = paramJson.ToString();

		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlFollowerCultivate, paramStr, AutoUpgradeSuccess));
	}

	/// <summary>
	/// Hides Save and Skip while waiting, and requests only if onAuto is still set, so Stop during
	/// the wait cancels the next roll.
	/// </summary>
	private IEnumerator AutoUpgradeAfter(float time)
	{
		BtnAutoSave.SetActive(false);
		BtnAutoSkip.SetActive(false);
		yield return new WaitForSeconds(time);
		if (onAuto)
		{
			RequestAutoUpgrade();
		}
	}

	/// <summary>
	/// need stays true unless a ticked stat in listToggleAuto, in the order strength, dexterity,
	/// energy, vitality, came out negative. With strength ticked and a roll of -3, another roll
	/// starts after timePerAuto; otherwise the loop pauses and shows Save and Skip.
	/// </summary>
	private void AutoUpgradeSuccess(string result)
	{
		UpgradeNormalSucceed(result);
		bool need = true;
		if (listToggleAuto[0].value && upgradeNormalData.strength < 0)
		{
			need = false;
		}
		if (listToggleAuto[1].value && upgradeNormalData.dexterity < 0)
		{
			need = false;
		}
		if (listToggleAuto[2].value && upgradeNormalData.energy < 0)
		{
			need = false;
		}
		if (listToggleAuto[3].value && upgradeNormalData.vitality < 0)
		{
			need = false;
		}
		if (!need)
		{
			StartCoroutine(AutoUpgradeAfter(timePerAuto));
		}
		else
		{
			BtnAutoSave.SetActive(true);
			BtnAutoSkip.SetActive(true);
		}
	}

	/// <summary>
	/// Applies the saved deltas and starts the next roll without a wait.
	/// </summary>
	private void AutoUpgradeAcceptSuccess(string result)
	{
		AcceptUpgradeSucceed(result);

		StartCoroutine(AutoUpgradeAfter(0));
	}

	/// <summary>
	/// Hides the manual Save and Upgrade buttons while auto runs; OnClickBtnAutoStop brings them
	/// back.
	/// </summary>
	public void OnClickBtnAutoStart()
	{
		onAuto = true;
		BtnAutoStart.SetActive(false);
		BtnAutoStop.SetActive(true);
		BtnSave.SetActive(false);
		BtnUpgrade.SetActive(false);
		StartCoroutine(AutoUpgradeAfter(0));
	}

	public void OnClickBtnAutoStop()
	{
		onAuto = false;
		BtnAutoStart.SetActive(true);
		BtnAutoStop.SetActive(false);
		BtnAutoSave.SetActive(false);
		BtnAutoSkip.SetActive(false);
		BtnSave.SetActive(true);
		BtnUpgrade.SetActive(true);
	}

	/// <summary>
	/// Uses the same endpoint as RequestAcceptUpgrade, but its callback continues the loop.
	/// </summary>
	public void OnClickBtnAutoSave()
	{
		JSONObject paramJson = new JSONObject();
		paramJson.AddField("follower_id", currentChar.id);

		string paramStr = paramJson.ToString();

		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlFollowerAcceptCultivate, paramStr, AutoUpgradeAcceptSuccess));
	}

	/// <summary>
	/// Skips by rolling again; the next reply replaces the pending roll.
	/// </summary>
	public void OnClickBtnAutoSkip()
	{
		StartCoroutine(AutoUpgradeAfter(0));
	}
	#endregion

	/// <summary>
	/// One reply shape for both endpoints: the cultivate flow reads the stat deltas and currency
	/// changes, and the individual flow reads level_individual, currentExp and skill.
	/// </summary>
	private class UpgradeNormalResult
	{
		public int strength;
		public int dexterity;
		public int vitality;
		public int energy;
		public CoinChange coin_change;
		public SilverChange silver_change;
		public int level_individual;
		public int currentExp;
		public SkillScript skill;
	}
}
