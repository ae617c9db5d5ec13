/*
 * Clan detail panel with ten tabs, each driven by a toggle at the same index. ShowMe shows every
 * toggle when the selected clan is the player's own, otherwise only the first two. It then opens
 * the info tab and turns on toggle 0. Every toggle change goes to SwitchingTab, which shows the
 * tab whose toggle is on, hides the others and sets the popup title. Hide closes all ten tabs and
 * drops the cached member and message data.
 */
using UnityEngine;

[System.Serializable]
public class PopupClan_Panel_ClanDetails : PopupClan_BaseTab
{
	public GameObject GroupTabNavigate;
	/// <summary>
	/// Index order is info, members, messages, worship, donate, boss, shop, mining, war, tower.
	/// OnRunFirstTime and SwitchingTab index up to 9, so at least ten toggles are needed.
	/// </summary>
	public UIToggle[] tabButtons;

	public PopupClan_Tab_ClanInfo 		tabClanInfo;
	public PopupClan_Tab_ClanMembers 	tabClanMembers;
	public PopupClan_Tab_ClanMessages 	tabClanMessages;
	public PopupClan_Tab_ClanWorship	tabClanWorship;
	public PopupClan_Tab_ClanDonate		tabClanDonate;
	public PopupClan_Tab_ClanBoss		tabClanBoss;
	public PopupClan_Tab_ClanShop		tabClanWorker;
	public PopupClan_Tab_ClanMining		tabClanMining;
	public PopupClan_Tab_ClanWar		tabClanWar;
	public PopupClan_Tab_ClanTower		tabClanTower;

	public void ShowMe ( PopupClanController controller )
	{
		// The controller is stored only on the first call and kept after that.
		if (this.controller == null)
		{
			this.controller = controller;
		}

		// With no player clan the comparison uses the text "???" instead, so the selected clan
		// counts as the player's own only if its id is that exact text.
		string temp = string.IsNullOrEmpty(controller.playerClanId) ? "???" : controller.playerClanId.ToString();
		// For example, with ten toggles, viewing your own clan gives 10 visible tabs, and viewing
		// another clan gives 2 (info and members).
		int tabActive 	= controller.selectedClan.clan_id.Equals(temp) ? tabButtons.Length : 2;
		float defaultPos	= 127f * (tabActive - 1) / 2f;

		for ( int i = 0; i < tabButtons.Length; i++) {
			if (i < tabActive)
				tabButtons[i].gameObject.SetActive(true);
			else
				tabButtons[i].gameObject.SetActive(false);
		}

		// The info tab is opened directly, not through a toggle event.
		tabClanInfo.ShowMe( controller );

		// This runs before base.Show. While isVisible is false, SwitchingTab returns at once, so
		// these toggle changes do not reopen tabs.
		for ( int i = 0; i < tabButtons.Length; i++)
		{
			if ( i > 0 ){
				tabButtons[i].Set (false);
			}
			else{
				tabButtons[i].Set (true);
			}
		}
		GroupTabNavigate.SetActive(true);
		base.Show ();
	}

	public override void Hide ()
	{
		tabClanInfo.Hide();
		tabClanMembers.Hide();
		tabClanMessages.Hide();
		tabClanWorship.Hide();
		tabClanDonate.Hide();
		tabClanBoss.Hide();
		tabClanWorker.Hide();
		tabClanMining.Hide(); 
		tabClanWar.Hide();
		tabClanTower.Hide();

		// Clearing these means a later opening does not reuse the previous clan's members or
		// messages.
		tabClanMembers.membersData = null;
		tabClanMessages.listClanMessage = null;

		base.Hide ();
	}

	public override void OnRunFirstTime ()
	{
SetChildText(tabButtons[0].transform , GameText.LBL_INFO);
SetChildText(tabButtons[1].transform , GameText.CLAN_THANHVIEN);
SetChildText(tabButtons[2].transform , GameText.MENUPU_GUILD_MESSAGE);
SetChildText(tabButtons[3].transform , GameText.MENUPU_GUILD_BOW);
SetChildText(tabButtons[4].transform , GameText.MENUPU_GUILD_DONATE);
SetChildText(tabButtons[5].transform , GameText.MENUPU_GUILD_BOSS);
SetChildText(tabButtons[6].transform , GameText.MENUPU_GUILD_SHOP);
SetChildText(tabButtons[7].transform , GameText.MENUPU_GUILD_MINING);
SetChildText(tabButtons[8].transform , GameText.MENUPU_GUILD_WAR);
SetChildText(tabButtons[9].transform , GameText.MENUPU_GUILD_TOWER);

		for ( int i = 0; i < tabButtons.Length; i++)
		{
			EventDelegate.Set ( tabButtons[i].onChange , SwitchingTab );
		}
	}

	/// <summary>
	/// Indices 0 to 9 give the same texts as the toggle labels, and any other index gives the
	/// generic clan title.
	/// </summary>
	private string GetTitle(int index){
		switch (index) {
		case 0: return  GameText.LBL_INFO;
		case 1: return  GameText.CLAN_THANHVIEN;
		case 2: return 	GameText.MENUPU_GUILD_MESSAGE;
		case 3: return 	GameText.MENUPU_GUILD_BOW;
		case 4: return 	GameText.MENUPU_GUILD_DONATE;
		case 5: return 	GameText.MENUPU_GUILD_BOSS;
		case 6: return	GameText.MENUPU_GUILD_SHOP;
		case 7: return 	GameText.MENUPU_GUILD_MINING;
		case 8: return 	GameText.MENUPU_GUILD_WAR;
		case 9: return 	GameText.MENUPU_GUILD_TOWER;
		default: return	GameText.Lbl_Clan;
		}

	}

	void SwitchingTab () 
	{
		// Ignores toggle events while the panel is hidden, including those fired during ShowMe.
		if (!isVisible)
			return;

		if ( tabButtons[0].value ) tabClanInfo.ShowMe (controller); else tabClanInfo.Hide();
		if ( tabButtons[1].value ) tabClanMembers.ShowMe (controller); else tabClanMembers.Hide();
		if ( tabButtons[2].value ) tabClanMessages.ShowMe (controller); else tabClanMessages.Hide();
		if ( tabButtons[3].value ) tabClanWorship.ShowMe (controller); else tabClanWorship.Hide();
		if ( tabButtons[4].value ) tabClanDonate.ShowMe (controller); else tabClanDonate.Hide();
		if ( tabButtons[5].value ) tabClanBoss.ShowMe (controller); else tabClanBoss.Hide();
		if ( tabButtons[6].value ) tabClanWorker.ShowMe (controller); else tabClanWorker.Hide();
		if ( tabButtons[7].value ) tabClanMining.ShowMe (controller); else tabClanMining.Hide();
		if ( tabButtons[8].value ) tabClanWar.ShowMe (controller); else tabClanWar.Hide();
		if ( tabButtons[9].value ) tabClanTower.ShowMe (controller); else tabClanTower.Hide();

		// If more than one toggle were on, the title would come from the highest index.
		for (int i = 0; i < tabButtons.Length; i++) {
			if(tabButtons[i].value){
				controller.labelTitle.text = GetTitle(i);
			}
		}

	}
}
