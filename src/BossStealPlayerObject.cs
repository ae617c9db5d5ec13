/*
 * Fills a reused scroll row with a boss-steal opponent: once the base load runs, a
 * WsBossStealPlayer payload is kept in stealPlayer, its name, level, clan and score go to the
 * labels, and the steal button is re-enabled.
 */
using UnityEngine;

public class BossStealPlayerObject : InfiniteObject {

    public GameObject LblName, LblScore, BtnSteal;
    public WsBossStealPlayer stealPlayer;

    public override void LoadItemInScroll(object obj) {
        base.LoadItemInScroll(obj);
        // An exact type match, so an object of a subclass leaves the row as the base load set it.
        if (obj.GetType() == typeof(WsBossStealPlayer)) {
            LoadStealPlayer((WsBossStealPlayer)obj);
        }
    }

    void LoadStealPlayer(WsBossStealPlayer player) {
        stealPlayer = player;
        LblName.GetComponent<UILabel>().text = string.Format("{0} - Lv.{1}\n{2}", player.name, player.level, player.clan_name);
        LblScore.GetComponent<UILabel>().text = player.total_score.ToString();
        BtnSteal.GetComponent<UIButton>().isEnabled = true;
    }
}
