/*
 * Fills one row of the top damage list with rank, name, level and damage, and stores the player id
 * for the info button; the button is hidden on the current player's own row.
 */
using UnityEngine;

public class TopDamageObject : MonoBehaviour
{
    public GameObject LblRank;
    public GameObject LblName;
    public GameObject BtnInfo;

    public string topId;

    public void LoadTopDamage(LastFighting top, int rank, string damage = "")
    {
        if (string.IsNullOrEmpty(damage))
            damage = GameText.MENUPU_TOPDAMAGE_DAMAGE;

        LblRank.GetComponent<UILabel>().text = rank.ToString();
        LblName.GetComponent<UILabel>().text = string.Format("{0} - Lv.{1}\n{2}: {3}", top.name, top.level, damage, top.damage);
        topId = top.pid;

        // Compares the row's id with the logged-in player's id, so players cannot open their own
        // info from this list.
        if (topId.Equals(GameManager.playerUser.player.id))
            BtnInfo.SetActive(false);
        else
            BtnInfo.SetActive(true);
    }


}
