/*
 * Panel for founding or editing a clan. If the player already has a clan, ShowMe opens the
 * modifier tab and the avatar preview. Otherwise it asks the player to pick one of two sides, and
 * picking one opens the generator tab with the preview. The avatar button jumps to the
 * change-avatar panel.
 */
using UnityEngine;

[System.Serializable]
public class PopupClan_Panel_CreateClan : PopupClan_BaseTab
{
	public Transform avatarPreview;
	public UIButton buttonAvatar;

	public	PopupClan_Tab_Generate 	tabGenerator;
	public	PopupClan_Tab_Modifier 	tabModifier;

	public Transform selectionContainer;
	public UIButton buttonSelectA;
	public UIButton buttonSelectB;

	public ClanType selectedClanType;

	public void ShowMe ( PopupClanController controller )
	{
		this.controller = controller;

		// Everything is hidden first, so only the branch chosen below ends up visible.
		tabGenerator.Hide();
		tabModifier.Hide();
		avatarPreview.gameObject.SetActive (false);
		selectionContainer.gameObject.SetActive(false);

		if ( string.IsNullOrEmpty(controller.playerClanId) == false )
		{
			tabModifier.ShowMe( controller );
			avatarPreview.gameObject.SetActive(true);
		}
		else
		{
controller.labelTitle.text = GameText.MENUPU_GUILD_CHOOSE_SIDE;
			selectionContainer.gameObject.SetActive(true);
		}





		base.Show ();
	}

	public override void OnRunFirstTime ()
	{
		// controller is read when this is bound, so it must already be set by this point.
		EventDelegate.Set ( buttonAvatar.onClick , controller.TabToChangeAvatar );
		EventDelegate.Set ( buttonSelectA.onClick , selectCP );
		EventDelegate.Set ( buttonSelectB.onClick , selectTP );

SetChildText(buttonAvatar.transform , GameText.MENUPU_GUILD_CHANGE_AVATAR);

SetChildText(buttonSelectA.transform , GameText.Lbl_Select);
SetChildText(buttonSelectB.transform , GameText.Lbl_Select);
	}

	public override void Hide ()
	{
		base.Hide ();
	}

	void closeSelection () 
	{
		selectionContainer.gameObject.SetActive(false);
		tabGenerator.ShowMe( controller );
		avatarPreview.gameObject.SetActive(true);
	}

	void selectCP () 
	{
		// selectedClanType is assigned after closeSelection, so tabGenerator.ShowMe runs while the
		// field still holds its previous value.
		closeSelection();
		selectedClanType = ClanType.CHINHPHAI;
	}

	void selectTP () {
		closeSelection();
		selectedClanType = ClanType.TAPHAI;
	}
}
