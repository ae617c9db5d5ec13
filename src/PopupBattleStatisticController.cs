using System.Text;
using UnityEngine;
using System;

public class PopupBattleStatisticController : MonoBehaviour
{
	public GameObject LblNextLevel;
	public GameObject LblValue;
	public GameObject LblDescription;
	class CombatStatistic
	{
		public int battle_turns { get; set; }
		public int time_average { get; set; }
		public int percent_win { get; set; }
		public int percent_fall { get; set; }
		public int experience_hour { get; set; }
		public int silver_hour { get; set; }
	}
	class PlayerStatistic
	{
		public CombatStatistic combat_statistic { get; set; }
	}
	public void ShowPopup()
	{
		// Both labels are cleared before the popup is shown, so values from an earlier opening do
		// not stay visible while the request is pending.
		LblNextLevel.GetComponent<UILabel> ().text = string.Empty;
		LblValue.GetComponent<UILabel>().text = string.Empty;
		gameObject.SetActive(true);
		GetStatistic ();
	}

	public void ClosePopup()
	{
		gameObject.SetActive(false);
	}
	#region statistic
	void GetStatistic()
	{
		StartCoroutine(RequestManager.staticScript.RequestGetWithoutLoadingScreen(GameAPI.UrlPlayerStatistic, GetStatisticSuccess));
	}
	void GetStatisticSuccess(string result)
	{
		PlayerStatistic p = MzConverter.JsonToObject<PlayerStatistic> (result);
		// battle_turns is shown as battles per hour, so 3600 divided by it gives seconds per
		// battle; for example, 40 battles per hour gives 90 seconds. No battles shows 0.
		int numberBattle = p.combat_statistic.battle_turns == 0 ? 0 : Mathf.RoundToInt (3600f / p.combat_statistic.battle_turns);
        StringBuilder statistic = new StringBuilder();
        statistic.AppendLine("[00ff00]" + p.combat_statistic.battle_turns + "[-]/" + GameText.TIME_HOUR);
        statistic.AppendLine("[00ff00]" + numberBattle + "[-] " + GameText.TIME_SECOND + "/" + GameText.MENUPOPUP_BATTLE);
        // The win rate comes from BattleMapManager rather than from percent_win in the response.
        statistic.AppendLine("[00ff00]" + BattleMapManager.staticScript.GetWinRate() + "[-]%");
        statistic.AppendLine("[00ff00]" + p.combat_statistic.percent_fall + "[-]%");
        statistic.AppendLine("[00ff00]" + p.combat_statistic.experience_hour + "[-]/" + GameText.TIME_HOUR);
		statistic.AppendLine("[00ff00]" + p.combat_statistic.silver_hour + "[-]/" + GameText.TIME_HOUR);
		LblValue.GetComponent<UILabel>().text = statistic.ToString();
		//calculator time for level up
		float calculatorTime = p.combat_statistic.experience_hour == 0 ? 0 : (float)(GameManager.playerUser.ExpNextLevel / (float)p.combat_statistic.experience_hour * 3600);
        // Needed experience divided by experience per hour gives hours, and times 3600 gives
        // seconds; for example, 5000 needed at 2000 per hour gives 9000 seconds. No experience
        // per hour shows 0.
        LblNextLevel.GetComponent<UILabel>().text = string.Format("[ff00ff]{0} {1} {2} {3} {4}, {5} {6}[-]", GameText.MENUPOPUP_ENHANCE, GameManager.playerUser.mainChar.level + 1,
			GameText.MENUPOPUP_NEED, GameManager.playerUser.ExpNextLevel, GameText.MENUPOPUP_EXP, GameText.MENUPOPUP_ABOUT, MzConverter.TimeSpanToStringRemain3(TimeSpan.FromSeconds(calculatorTime)));
    }
	#endregion
}
