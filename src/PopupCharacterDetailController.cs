/*
 * Shows a character's stats and, for the main character, lets the player spend stat points.
 * Pending additions live in addedValue and remainStat, and LoadAddStat redraws the labels and
 * buttons from them. Submitting posts the additions; on success the server values are copied into
 * the main character, and LoadInfo clears anything still pending. A reset costs an inventory item
 * and runs after a confirmation and a server call.
 */
using UnityEngine;
using System.Collections;

public class PopupCharacterDetailController : MzPopupController
{
	public GameObject LeftGroup;
	public GameObject StatsScroll;
	public GameObject LblHint;
	public GameObject GroupAddStatPoint;
	public GameObject LblStats;
	public GameObject LblProperty;
	public GameObject LblValue;
	public GameObject LblAddValue;
	public GameObject LblPoint;
	public GameObject GroupButtonAdd;
	public GameObject BtnSubmit;
	public GameObject BtnCancel;
	public GameObject BtnReset;
	
	int remainStat;
	CharacterScript characterScript;
	/// <summary>
	/// Slots 0 to 3 are strength, dexterity, vitality and energy, matching the submitted fields.
	/// </summary>
	int[] addedValue = new int[4];
	
	/// <summary>
	/// True when any stat has a pending addition; it shows the Submit and Cancel buttons.
	/// </summary>
	bool showSubmit
	{
		get
		{
			for(int i = 0; i < addedValue.Length; i++)
			{
				if(addedValue[i] > 0)
				{
					return true;
				}
			}
			return false;
		}
	}
	
	public void ShowDetailCharacter(CharacterScript character, bool isMain = true)
	{
		OnShowPopup();
		characterScript = character;
		gameObject.SetActive (true);
		
		// The main character gets a 920-wide layout with the add-stat group and hint; others get a
		// 560-wide layout without them.
		if (isMain)
		{
			GroupAddStatPoint.SetActive (true);
			LblHint.SetActive(true);
			LblHint.GetComponent<UILabel>().text = character.characterData.description;
			GetComponent<UIWidget>().width = 920;
			LeftGroup.GetComponent<UISprite>().topAnchor.Set(1, -150);
		}
		else 
		{
			GroupAddStatPoint.SetActive (false);
			LblHint.SetActive(false);
			GetComponent<UIWidget>().width = 560;
			LeftGroup.GetComponent<UISprite>().topAnchor.Set(1, -80);
		}
		
		LoadInfo ();
	}
	
	public override void ClosePopup ()
	{
		base.ClosePopup ();
		gameObject.SetActive(false);
	}
	
	void LoadInfo()
	{
		// Reloading from the character discards any pending additions.
		remainStat = characterScript.stat_point;
		LblStats.GetComponent<UILabel>().text = characterScript.GetDetailCharacterDescription;
		
		StartCoroutine(ResetPosition());
		
		string showProperty = characterScript.strength + "\n" + characterScript.dexterity + "\n" + characterScript.vitality + "\n" + characterScript.energy;
		LblValue.GetComponent<UILabel>().text = showProperty;
		
		addedValue = new int[4];
		LoadAddStat();
		LblAddValue.SetActive(characterScript.stat_point > 0);
	}
	
	IEnumerator ResetPosition()
	{
		// Waits 0.1 seconds before resetting the stats scroll position.
		yield return new WaitForSeconds(0.1f);
		StatsScroll.GetComponent<UIScrollView>().ResetPosition();
	}
	
	void LoadAddStat()
	{
		string showAdd = string.Empty;
		for (int i = 0; i < addedValue.Length; i++)
		{
			showAdd += "+" + addedValue[i] + "\n";
		}
		if(!string.IsNullOrEmpty(showAdd))
		{
			showAdd.Remove(showAdd.Length - 2, 2);
		}
		LblAddValue.GetComponent<UILabel>().text = showAdd;
		LblPoint.GetComponent<UILabel>().text = string.Format("{0}: [00ff00]{1}", GameText.Lbl_StatPoint, remainStat);
		GroupButtonAdd.SetActive(remainStat > 0);
		
		BtnSubmit.SetActive(showSubmit);
		BtnCancel.SetActive(showSubmit);
	}
	
	void SubmitAddPoint()
	{
		JSONObject jsonData = new JSONObject();
		jsonData.AddField("character_id", characterScript.id);
		jsonData.AddField("strength", addedValue[0]);
		jsonData.AddField("dexterity", addedValue[1]);
		jsonData.AddField("vitality", addedValue[2]);
		jsonData.AddField("energy", addedValue[3]);
		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlAddPoint, jsonData.ToString(), AddPointSucceed));
	}
	
	void AddPointSucceed(string result)
	{
		DataRespone data = MzConverter.JsonToObject<DataRespone>(result);
		GameManager.playerUser.mainChar.strength = data.character.strength;
		GameManager.playerUser.mainChar.dexterity = data.character.dexterity;
		GameManager.playerUser.mainChar.vitality = data.character.vitality;
		GameManager.playerUser.mainChar.energy = data.character.energy;
		GameManager.playerUser.mainChar.stat_point = data.character.stat_point;
		// The popup then tracks characters[0] after the copied values.
		characterScript = GameManager.playerUser.characters[0];
		LoadInfo();
	}
	
	public void OnClickBtnAdd(GameObject sender)
	{
		// Each click moves one point from remainStat into the slot matching the button's name.
		if(remainStat > 0)
		{
			switch(sender.name)
			{
				case "BtnStr":
					addedValue[0]++;
					break;
				case "BtnDex":
					addedValue[1]++;
					break;
				case "BtnVit":
					addedValue[2]++;
					break;
				case "BtnEne":
					addedValue[3]++;
					break;
			}
			remainStat--;
			LoadAddStat();
		}
	}
	
	public void OnClickBtnReset()
	{
		int quantity = 0;
		// The cost grows with level. For example, level 11 needs 10 × TayTuyDonPerLevel; a level-1
		// character needs 0, which passes even without the item.
		int needQuantity = (GameManager.playerUser.mainChar.level - 1) * GameSetting.TayTuyDonPerLevel;
		string itemName = GameManager.gameData.GetItemData(GameManager.gameData.smithy_config.taytuydon_id).name;
		ItemScript item = GameManager.playerUser.GetItemByParentId(GameManager.gameData.smithy_config.taytuydon_id);
		if(item != null)
		{
			quantity = item.quantity;
		}
		
		if(quantity >= needQuantity)
		{
			SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.MES_ResetStatPointConfirm, needQuantity), ResetStats);
		}
		else
		{
			SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.NotEnoughQuantityItem, itemName));
		}
	}
	
	void ResetStats()
	{
		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlTayTuy, TayTuySucceed));
	}
	
	void TayTuySucceed(string result)
	{
		ItemScript item = GameManager.playerUser.GetItemByParentId(GameManager.gameData.smithy_config.taytuydon_id);
		// The local item use is (level - 1) × 5, followed by a stat reset and a redraw.
		GameManager.playerUser.UsingItem(item, (GameManager.playerUser.mainChar.level - 1) * 5);
		GameManager.playerUser.mainChar.ResetStats();
		
		LoadInfo();
	}
	
	public void OnClickBtnCancel()
	{
		// Restores the character's point count and clears all pending additions.
		remainStat = characterScript.stat_point;
		addedValue = new int[4];
		LoadAddStat();
	}
	
	public void OnClickBtnSubmit()
	{
		// Submits only while the character still has stat points.
		if(characterScript.stat_point > 0)
		{
			SubmitAddPoint();
		}
	}
	
	public override void OnClickBtnHelper ()
	{
		PopupMenuController.staticScript.Popup5Onions.ShowPopup();
	}
	
	public void OnClickBtnKinhMach()
	{
		// The popup closes before the home menu switches to the other screen.
		ClosePopup();
		HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.KinhMach);
	}
}
