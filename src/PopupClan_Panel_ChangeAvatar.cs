/*
 * Panel for picking a clan avatar from three linear lists: icon, background and border. On open it
 * seeds each list from the sprites shown in the create-clan panel's avatar preview. On Done it
 * copies the chosen sprites back into that preview and returns to the create or modify tab.
 * OnRunFirstTime hands each list the arrays from PopupClanAvatarData, so the atlas must be scanned
 * before then.
 */
using UnityEngine;

[System.Serializable]
public class PopupClan_Panel_ChangeAvatar : PopupClan_BaseTab
{
	public UIButton buttonDone;
	public UILabel textPreview;

	/// <summary>
	/// Slot 0 is the icon, slot 1 the background and slot 2 the border, matching the preview's
	/// child order.
	/// </summary>
	public PopupClanLinearList[] linearList = new PopupClanLinearList[3];

	public void ShowMe ( PopupClanController controller )
	{
		this.controller = controller;

controller.labelTitle.text = GameText.MENUPU_GUILD_EDIT_CHOOSE_AVATAR;
		base.Show ();

		// Preview children 0, 1 and 2 are read as icon, background and border. A sprite name
		// missing from its array reaches SetIndex as -1.
		Transform avatarTransform = controller.panelCreateClan.avatarPreview;

		// Fetch initial value from avatar data
		linearList[0].SetIndex( PopupClanAvatarData.avatarIndexByName( PopupClanAvatarData.ClanAvatarClasses.Icon , avatarTransform.GetChild(0).GetComponent<UISprite>().spriteName ), false );
		linearList[1].SetIndex( PopupClanAvatarData.avatarIndexByName( PopupClanAvatarData.ClanAvatarClasses.Background , avatarTransform.GetChild(1).GetComponent<UISprite>().spriteName ), false );
		linearList[2].SetIndex( PopupClanAvatarData.avatarIndexByName( PopupClanAvatarData.ClanAvatarClasses.Border , avatarTransform.GetChild(2).GetComponent<UISprite>().spriteName ), false );
	}

	public override void OnRunFirstTime ()
	{
linearList[0].labelTitle.text = GameText.MENUPU_GUILD_AVATAR_PATTERN;
linearList[1].labelTitle.text = GameText.MENUPU_GUILD_AVATAR_WALLPAPER;
linearList[2].labelTitle.text = GameText.MENUPU_GUILD_AVATAR_BORDER;
textPreview.text = GameText.MENUPU_GUILD_AVATAR_PREVIEW;
SetChildText(buttonDone.transform , GameText.MENUPU_GUILD_AVATAR_DONE);
		EventDelegate.Set(buttonDone.onClick, onButtonDoneClick);

		// These store the arrays that exist at first run. detectDataByAvailableAtlas replaces the
		// static arrays instead of filling them, so a later scan is not seen by these lists.
		linearList[0].spriteItemName = PopupClanAvatarData.avatarIcon;
		linearList[1].spriteItemName = PopupClanAvatarData.avatarBackground;
		linearList[2].spriteItemName = PopupClanAvatarData.avatarBorder;
	}

	void onButtonDoneClick () 
	{
		base.Hide ();

		// Players who already have a clan go back to the modifier tab, and players without one go
		// back to the generator tab.
		controller.panelCreateClan.Show();
		if (string.IsNullOrEmpty(controller.playerClanId) == false)
		{
			controller.panelCreateClan.tabModifier.Show ();
		}
		else
		{
			controller.panelCreateClan.tabGenerator.Show();
		}
		



		Transform avatarTransform = controller.panelCreateClan.avatarPreview;
		// The preview is re-enabled, then each child takes the sprite its list is currently
		// showing.
		avatarTransform.gameObject.SetActive( true );

		avatarTransform.GetChild(0).GetComponent<UISprite>().spriteName = linearList[0].followerSprite.spriteName;
		avatarTransform.GetChild(1).GetComponent<UISprite>().spriteName = linearList[1].followerSprite.spriteName;
		avatarTransform.GetChild(2).GetComponent<UISprite>().spriteName = linearList[2].followerSprite.spriteName;
	}
}
