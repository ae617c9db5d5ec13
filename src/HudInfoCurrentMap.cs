/*
 * Fills the labels of a HUD panel for the current map and, when a reward arrives, writes the
 * silver and experience gains and plays the panel's earned animation.
 */
using UnityEngine;

public class HudInfoCurrentMap : MonoBehaviour {
	
	//static Controller
	public static HudInfoCurrentMap _Stt;

    /// <summary>
    /// Lazily fetches the component from the battle map manager's HUD object on first access and
    /// caches it in _Stt for later calls.
    /// </summary>
    public static HudInfoCurrentMap StaticScript
	{
		get {
			if (_Stt == null) {
                _Stt = BattleMapManager.staticScript.HudCurrentMap.GetComponent<HudInfoCurrentMap>();
			}
			return _Stt;
		}
	}

	public GameObject LblMapName;
	public GameObject LblWin;
	public GameObject LblExp;
	public GameObject LblSilver;
	public GameObject Parent;

	public void LoadInfo (string name, string win = "")
	{
		LblMapName.GetComponent<UILabel> ().text = name;
	}

	public void LoadPercentWin (string win)
	{
		LblWin.GetComponent<UILabel> ().text = win;
	}

        /// <summary>
        /// A null reward does nothing. Each label updates only when its part is present, but the
        /// animation plays for any non-null reward.
        /// </summary>
        public void ShowRewardAdd(RewardScript reward)
        {
            if (reward == null)
                return;
            if (reward.silver_change != null)
                LblSilver.GetComponent<UILabel>().text = GameText.LBL_REWARDSILVER + " +" + reward.silver_change.Change;
            if (reward.exp > 0)
                LblExp.GetComponent<UILabel>().text = GameText.LBL_REWARDEXP + " +" + reward.exp;
            Parent.GetComponent<Animation>().Play("HUD-Earned Animation");

        }
}
