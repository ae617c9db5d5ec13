/*
 * Runs the clan edit tab. ShowMe shows the Dismiss button to the clan master and the Leave button
 * to everyone else, then fills the name, slogan, join style and avatar preview from selectedClan.
 * Save posts the edited values and applies them locally only when the server accepts. Dismiss
 * needs the master to be the only member and a confirmation. On success it clears the player's
 * clan, the selected clan and the worship cache, then closes the popup.
 */
using UnityEngine;
using System;

[Serializable]
public class PopupClan_Tab_Modifier : PopupClan_BaseTab
{
	public UILabel labelClanName;
	public UILabel textSlogan;
	public UIInput inputSlogan;
	public PopupClanLinearList joinStyle;
	public UIButton buttonSave;
	public UIButton buttonCancel;
	public UIButton buttonBreak;
	public UIButton buttonLeave;

	public UILabel textNotice;

	public void ShowMe(PopupClanController controller)
	{
		this.controller=controller;
		//call btns
		bool isMaster=controller.selectedClan.master_id.Equals(GameManager.playerUser.player.id);
		buttonBreak.gameObject.SetActive(isMaster);
		buttonLeave.gameObject.SetActive(!isMaster);
		textNotice.text=isMaster?
			GameText.MENUPU_GUILD_DO_WHENEMPTY_MEMBER:GameText.MENUPU_GUILD_THINK_BEFORE_DECIDE;
		//get alian ref.
		ClanDetails data=controller.selectedClan;
		//fill values
		labelClanName.text=data.name.RemoveLineBreaksWithSpace();
		inputSlogan.value=data.slogan.RemoveLineBreaksWithSpace();
		// Approval maps to item 0 and free join to item 1, the reverse of the mapping used when
		// saving.
		joinStyle.SetIndex(data.approval?0:1,false);;
		//set icon 
		Transform target=controller.panelCreateClan.avatarPreview;
		// data.avatar holds indices into the icon, background and border sprite tables, in the
		// same order that saving reads them back.
		target.GetChild(0).GetComponent<UISprite>().spriteName=
			PopupClanAvatarData.avatarIcon[data.avatar[0]];
		target.GetChild(1).GetComponent<UISprite>().spriteName=
			PopupClanAvatarData.avatarBackground[data.avatar[1]];
		target.GetChild(2).GetComponent<UISprite>().spriteName=
			PopupClanAvatarData.avatarBorder[data.avatar[2]];

		Show();
	}
	public override void Show ()
	{
		controller.labelTitle.text=GameText.MENUPU_GUILD_EDIT;
		base.Show ();
	}
	
	//******************************************
	//						Run First
	//******************************************
	
	public override void OnRunFirstTime ()
	{
		EventDelegate.Set(buttonSave.onClick,onButtonSaveClick);
		// Cancel returns to the details tab without sending anything. Leave reuses the clan info
		// tab's own handler.
		EventDelegate.Set(buttonCancel.onClick,controller.TabToClanDetails);
		EventDelegate.Set(buttonBreak.onClick,onBreakBtnClick);
		EventDelegate.Set(buttonLeave.onClick,controller.panelClanDetails.tabClanInfo.onBtnLeaveClick);
		textSlogan.text=GameText.MENUPU_GUILD_WATCHWORD;
		joinStyle.labelTitle.text=GameText.MENUPU_GUILD_JOINTYPE;
		joinStyle.contentParent.GetChild(0).GetComponent<UILabel>().text=
			GameText.MENUPU_GUILD_JOIN_WAIT;
		joinStyle.contentParent.GetChild(1).GetComponent<UILabel>().text=
			GameText.MENUPU_GUILD_JOIN_FREE;
		SetChildText(buttonSave.transform,GameText.Lbl_Save);
		SetChildText(buttonCancel.transform,GameText.Lbl_Cancel);
		SetChildText(buttonBreak.transform,GameText.MENUPU_GUILD_DISMISS);
		SetChildText(buttonLeave.transform,GameText.MENUPU_GUILD_OUTGUILD);
	}
	private void onBreakBtnClick()
	{
		// More than one member blocks dismissal, so a clan can only be dismissed when the master
		// is alone.
		if(controller.selectedClan.members>1)
		{
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_GUILD_DISMISS_CANT);
		}else
		{
			SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.MENUPU_GUILD_MASTEROF+" "+controller.selectedClan.name+" "+GameText.MENUPU_GUILD_CONFIRM_BEFORE_DISMISS,onBreakConfirmYes);
		}
	}
	
	//@@@@@@@@@@@@@ Break the Clan variables and method @@@@@@@@@@@@
	private void onBreakConfirmYes()
	{
		JSONObject body=new JSONObject();
		// The clan id is taken from the player's clan field, not from selectedClan.
		body.AddField("clan_id",GameManager.playerUser.player.clan);
		controller.StartCoroutine(
			RequestManager.staticScript.RequestPost(GameAPI.UrlClanDeleteClan,body.Print(false),onDeleteClanSuccess)
			);
	}
	private void onDeleteClanSuccess(string result)
	{
		SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_GUILD_DISMISS_SUCCESS);
		GameManager.playerUser.player.clan=null;
		//controller close
		controller.selectedClan=null;
		// Resetting the worship cache makes the next clan fetch its own dedication view.
		controller.panelClanDetails.tabClanWorship.tempDedicationView=null;
		controller.ClosePopup();
	}
	
	//@@@@@@@@@@@@@ Save the modifed variables to server and apply on local data @@@@@@@@@@@@
	private class ClanModifierData
	{
		public string clan_slogan;
		public int[] clan_avatar;
		public bool type_join;
		public string clan_id;
	}
	/// <summary>
	/// Holds exactly what was sent, so modSuccess can apply it after the server accepts. The
	/// response body itself is not read.
	/// </summary>
	ClanModifierData tempData;
	private void onButtonSaveClick()
	{
		tempData=new ClanModifierData();
		//length already limit in text component at prefab.
		tempData.clan_id=controller.selectedClan.clan_id;
		tempData.clan_slogan=inputSlogan.value;
		//clan avatar
		Transform tranAvatar=controller.panelCreateClan.avatarPreview;
		int avatarLv0=PopupClanAvatarData.avatarIndexByName(
			PopupClanAvatarData.ClanAvatarClasses.Icon,
			tranAvatar.GetChild(0).GetComponent<UISprite> ().spriteName);
		int avatarLv1=PopupClanAvatarData.avatarIndexByName(
			PopupClanAvatarData.ClanAvatarClasses.Background,
			tranAvatar.GetChild(1).GetComponent<UISprite> ().spriteName);
		int avatarLv2=PopupClanAvatarData.avatarIndexByName(
			PopupClanAvatarData.ClanAvatarClasses.Border,
			tranAvatar.GetChild(2).GetComponent<UISprite> ().spriteName);
		int[] avatarIds={Mathf.Abs(avatarLv0),Mathf.Abs(avatarLv1),Mathf.Abs(avatarLv2)};
		tempData.clan_avatar=avatarIds;
		//clan join
		tempData.type_join=(joinStyle.itemIndex==0);

		// The serialized data is parsed into a JSONObject and printed in compact form before it is
		// posted.
		JSONObject toSent=new JSONObject(MzConverter.ToJson(tempData),-2,false,false);
		string responeTest=toSent.Print(false);
		controller.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlClanModifier,responeTest,modSuccess));
	}
	private void modSuccess(string result)
	{
		//update data
		controller.selectedClan.slogan=tempData.clan_slogan.RemoveLineBreaksWithSpace();
		controller.selectedClan.avatar=tempData.clan_avatar;
		controller.selectedClan.approval=tempData.type_join;
		controller.TabToClanDetails();
	}
}
