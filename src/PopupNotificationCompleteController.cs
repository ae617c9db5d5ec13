/*
 * Displays a completion notice for a quest, daily quest or achievement, and when OK is pressed it
 * closes itself and opens the matching home menu. ShowPopup returns early during a running
 * tutorial (unless ignoreTutorial is set) or when away from the main screen, and any other
 * notification type also leaves the popup hidden. The OK handler captures the type in a closure so
 * OnClickGoButton can route by it.
 */
using System;
using UnityEngine;

public class PopupNotificationCompleteController : MzPopupController
{
	public GameObject Image;
	public GameObject BtnOk;
	public GameObject LblName;
	public GameObject LblDescription;

	public void ShowPopup(VLNotificationType type, string description = "", bool ignoreTutorial = false){
		// base.OnShowPopup runs before the early returns, so it runs even when the popup ends up
		// not shown.
		base.OnShowPopup();
		if(TutorialManager.staticScript != null && TutorialManager.staticScript.onRunning && !ignoreTutorial){
			// dang trong tutorial thi ko show
			return;
		}
		if(!HudController.staticScript.InMain){// dang ko o man chinh
			return;
		}

		// Set replaces the previous listener, so a reused popup routes only the latest type.
		EventDelegate.Set(BtnOk.GetComponent<UIButton>().onClick, () => OnClickGoButton(type));

		switch(type){
		case VLNotificationType.QUEST:
			AtlasManager.LoadSprite(Image, "thumb_alert_datau");
			LblName.GetComponent<UILabel>().text = string.Format("[ffff00]{0}[-]", GameText.MENUPU_NVDATAU_COMPLETE);
			// A null or empty description falls back to the default reward text; any other value
			// is shown as given.
			if(String.IsNullOrEmpty(description)){
				LblDescription.GetComponent<UILabel>().text = GameText.MENUPU_NVDATAU_COMPLETE_AND_GET_REWARD;
			}else{
				LblDescription.GetComponent<UILabel>().text = description;
			}
			break;
		case VLNotificationType.DAILY_QUEST:
			AtlasManager.LoadSprite(Image, "thumb_alert_nvhangngay");
			LblName.GetComponent<UILabel>().text = string.Format("[ffff00]{0}[-]", GameText.MENUPU_NVHN_COMPLETE);
			if(String.IsNullOrEmpty(description)){
				LblDescription.GetComponent<UILabel>().text = GameText.MENUPU_NVHN_COMPLETE_AND_GET_REWARD;
			}else{
				LblDescription.GetComponent<UILabel>().text = description;
			}
			break;
		case VLNotificationType.ACHIEVEMENT:
			AtlasManager.LoadSprite(Image, "thumb_alert_thanhtuu");
			LblName.GetComponent<UILabel>().text =	string.Format("[ffff00]{0}[-]", GameText.MENUPU_ACHIEVEMENT_NEW_UNLOCK);
			if(String.IsNullOrEmpty(description)){
				LblDescription.GetComponent<UILabel>().text = GameText.MENUPU_ACHIEVEMENT_NEW_UNLOCK_GET_REWARD;
			}else{
				LblDescription.GetComponent<UILabel>().text = description;
			}
			break;
		default:
			return;
		}
		// Only the three handled types reach this line; the default case returns before
		// activation.
		this.gameObject.SetActive(true);
	}

	void OnClickGoButton(VLNotificationType type){
		// The popup closes first and then the home menu is asked to open; an unhandled type only
		// closes.
		ClosePopup();
		switch(type){
		case VLNotificationType.QUEST:
			// mở popup datau
			HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.QuestMenu);
			break;
		case VLNotificationType.DAILY_QUEST:
			// mở popup quest hàng ngày
			HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.DailyQuest);
			break;
		case VLNotificationType.ACHIEVEMENT:
			// mở popup archimvement
			HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.Achievement);
			break;
		default:
			return;
		}
	}
	public override void ClosePopup(){
		base.ClosePopup();
		this.gameObject.SetActive(false);
	}
}
