/*
 * Shows the Boss HK screen. On enable it either reopens a boss fight already in progress, or
 * requests the boss view and shows the waiting group with a countdown or the fight group. Update
 * lowers a local millisecond timer and redraws the waiting label until the timer reaches zero.
 * Joining asks for confirmation, then opens the fight popup with the loaded data, closes the home
 * menu and switches the HUD to battle view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BossMenuController : MzMenuController
{
	public GameObject WaitingGroup;
	public GameObject FightGroup;
	public GameObject LblStatus;
	BossInfoData bossInfoData;
	/// <summary>
	/// Local copy of the server countdown in milliseconds. It is lowered each frame while
	/// bossInfoData.countdown keeps the received value.
	/// </summary>
	private float countdownTimer;

	void Update(){
		// The groups are not swapped when the timer runs out; that only happens on a new response.
		if (bossInfoData == null || countdownTimer <= 0)
			return;
		
		countdownTimer -= 1000 * Time.deltaTime;
		WaitingGroup.transform.Find ("LblTime").GetComponent<UILabel>().text = MzConverter.TimeSpanToStringRemain2(TimeSpan.FromMilliseconds(countdownTimer));

	}

	public override void InitMenu ()
	{
		MenuName = GameText.Title_Activities;
		base.InitMenu ();
	}

	public override void EnableMenu (int subMenu = 0)
	{
		base.EnableMenu (0);
		// An active fight skips the view request entirely.
		if (PopupMenuController.staticScript.PopupBossFighting.onFightingBoss) {
			PopupMenuController.staticScript.PopupBossFighting.ShowPopup (null);
			return;
		}
		RequestBossView ();

	}

	public override void DisableMenu ()
	{
		base.DisableMenu ();

	}

	#region Request

	void RequestBossView ()
	{
		StartCoroutine (RequestManager.staticScript.RequestGet (GameAPI.UrlBossView, RequestBossViewSucceed, null));
	}

	void RequestBossViewSucceed (string result)
	{
		bossInfoData = MzConverter.JsonToObject<BossInfoData> (result);

		countdownTimer = bossInfoData.countdown;
		// A positive countdown means waiting. Zero or below shows the fight group and the
		// boss-appeared text.
		if (bossInfoData.countdown > 0) {
			WaitingGroup.SetActive (true);
			FightGroup.SetActive (false);
			LblStatus.GetComponent<UILabel> ().text = bossInfoData.description;
			WaitingGroup.transform.Find ("LblTime").GetComponent<UILabel>().text = MzConverter.
				TimeSpanToStringRemain2(TimeSpan.FromMilliseconds((double)bossInfoData.countdown));
		} else {
			WaitingGroup.SetActive (false);
			FightGroup.SetActive (true);
			LblStatus.GetComponent<UILabel> ().text = GameText.BHK_BOSSAPPEAR;
		}
	}

	#endregion

	#region UI Click

	public void OnClickBtnLastFight ()
	{
		// Uses the last loaded data, so it depends on a boss view response having arrived.
		PopupMenuController.staticScript.PopupTopDamage.ShowPopup (bossInfoData.last_fighting, string.Empty, string.Empty);
	}

	public void OnClickJoinBossFight ()
	{
		string message = string.Format (GameText.ConfirmNextBattleSpecial,
			                 BattleManager.StaticScript.GetStringDetailEvent (TypeBattle.BossHk, true));
		SystemManager.staticScript.ConfirmMessage.ShowMessage (message, OnClickOkConfirm);
	}

	/// <summary>
	/// Opens the fight popup before closing the menu and switching the HUD to battle view.
	/// </summary>
	void OnClickOkConfirm ()
	{
		PopupMenuController.staticScript.PopupBossFighting.ShowPopup (bossInfoData);
		HomeMenuController.staticScript.OnClickCloseMenu ();
		HudController.staticScript.SwitchToBattleView (true);
	}

	public void OnClickBossReward ()
	{

	}

	public void OnClickBtnHelper ()
	{
		PopupMenuController.staticScript.PopupHelper.ShowPopup (GameHelper.GetDesHelperByType (HelpsDetail.TypeHelp.BOSS_HOANGKIM));
	}

	#endregion
}

public class LastFighting
{
	public LastFighting ()
	{
	}

	public string pid { get; set; }

	public string name { get; set; }

	public int level { get; set; }

	public double damage { get; set; }
}

/// <summary>
/// Boss view response; countdown is in milliseconds.
/// </summary>
public class BossInfoData
{
	public BossInfoData ()
	{
	}

	public int countdown { get; set; }

	public string description { get; set; }

	public string boss_id { get; set; }

	public int time_combat { get; set; }

	public int time_steal { get; set; }

	public System.Collections.Generic.List<LastFighting> last_fighting { get; set; }

	public CharacterCoefficientBonus coefficient_boss { get; set; }
}
