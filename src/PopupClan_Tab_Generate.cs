/*
 * Runs the create-clan tab. OnRunFirstTime wires the Done button and sets static texts, and each
 * Show sets the popup title. On Done, the inputs are validated in order. Only when all checks pass
 * are the avatar preview sprites turned back into indices and passed, with the name, slogan, clan
 * type and join style, to controller.DoneCreateClan.
 */
using UnityEngine;
using System;

[Serializable]
public class PopupClan_Tab_Generate: PopupClan_BaseTab 
{
	public UIInput inputName;
	public UIInput inputSlogan;
	public PopupClanLinearList joinStyle;
	public UIButton buttonDone;
	public UILabel labelCost;
	public UILabel textClanName;
	public UILabel textClanSlogan;
	
	//******************************************
	//					Methods
	//******************************************
	
	public void ShowMe(PopupClanController controller)
	{
		this.controller=controller;
		Show();
	}
	
	public override void Show ()
	{
		// The title is set on every Show because the shared popup title is also changed by other
		// tabs.
		controller.labelTitle.text=GameText.MENUPU_GUILD_CREATE;
		base.Show ();
	}

	//******************************************
	//						Run First
	//******************************************
	
	public override void OnRunFirstTime ()
	{
		EventDelegate.Set(buttonDone.onClick,onButtonDoneClick);
		SetChildText(buttonDone.transform,GameText.MENUPU_GUILD_CREATE2);
		textClanName.text=GameText.MENUPU_GUILD_CREATENAME;
		textClanSlogan.text=GameText.MENUPU_GUILD_WATCHWORD;
		joinStyle.labelTitle.text=GameText.MENUPU_GUILD_JOINTYPE;
		joinStyle.contentParent.GetChild(0).GetComponent<UILabel>().text=
			GameText.MENUPU_GUILD_JOIN_WAIT;
		joinStyle.contentParent.GetChild(1).GetComponent<UILabel>().text=
			GameText.MENUPU_GUILD_JOIN_FREE;
	}
	
	private void onButtonDoneClick()
	{
		// The first check that fails shows its message and stops the rest.
		if(string.IsNullOrEmpty(inputName.value))
		{
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_GUILD_NAME_NOTEMPTY);
		}else if(inputName.value.Length<8 || inputName.value.Length>24)
		{
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_GUILD_NAME_LENGTH_REQUIRE);
		}else if(string.IsNullOrEmpty(inputSlogan.value.Trim()))
		{
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_GUILD_WATCHWORD_NOTEMPTY);
		}else if(GameManager.playerUser.player.coin<200)
		{
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_GUILD_CREATE_REQUIRE_MONEY);
		}else
		{
			//ready to post data
			//clan type
			ClanType clanType=controller.panelCreateClan.selectedClanType;
			//avatar index
			Transform avatarChild=controller.panelCreateClan.avatarPreview;
			// The preview's children are read by position: 0 is the icon, 1 the background and 2
			// the border. Their sprite names are mapped back to indices in that order.
			int avatarLv0=PopupClanAvatarData.avatarIndexByName(
				                PopupClanAvatarData.ClanAvatarClasses.Icon,
				                avatarChild.GetChild(0).GetComponent<UISprite> ().spriteName);
			int avatarLv1=PopupClanAvatarData.avatarIndexByName(
				                PopupClanAvatarData.ClanAvatarClasses.Background,
				                avatarChild.GetChild(1).GetComponent<UISprite> ().spriteName);
			int avatarLv2=PopupClanAvatarData.avatarIndexByName(
				                PopupClanAvatarData.ClanAvatarClasses.Border,
				                avatarChild.GetChild(2).GetComponent<UISprite> ().spriteName);
			int[] avatarIds={avatarLv0,avatarLv1,avatarLv2};
			//post para
			controller.DoneCreateClan(inputName.value,inputSlogan.value,clanType,
			                          avatarIds,(joinStyle.itemIndex==0));
		}
	}
	
}
