/*
 * Draws one player row of the exchange event's ranking: an icon chosen from the rank, the player
 * name, total points and rank number. The row is filled when the scroll hands it a
 * TlcTopPlayerDetail.
 */
using UnityEngine;

public class TlcXepHangItem : InfiniteObject
{

    public GameObject Icon;
    public GameObject LblRank;
    public GameObject LblName;
    public GameObject LblTotalPoint;

    public TlcTopPlayerDetail _top = new TlcTopPlayerDetail();

    private void LoadData(TlcTopPlayerDetail top)
    {
        _top = top;

        AtlasManager.LoadSprite(Icon, GetIcon);
        // A null or empty player name shows as an empty label.
        LblName.GetComponent<UILabel>().text = !string.IsNullOrEmpty(_top.player_name) ? _top.player_name : string.Empty;
        LblTotalPoint.GetComponent<UILabel>().text = GameText.EVT_TLC_ALLPOINT2 + ": [ffff00]" + _top.total_point;
        LblRank.GetComponent<UILabel>().text = GameText.EVT_TLC_RANK + " " + _top.top;


    }

    /// <summary>
    /// Ranks 1 and 2 map to their own icon name, and any rank of 3 or above shares the third; a
    /// rank of 0 or below gives an empty name. Example: a top of 7 gives "tlc_ruong_3".
    /// </summary>
    private string GetIcon
    {
        get
        {
            string result = string.Empty;
            if (_top.top > 0)
            {
                result = "tlc_ruong_" + (_top.top >= 3 ? "3" : _top.top.ToString());
            }
            return result;
        }
    }

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);

        // This is an exact type comparison, so only objects whose runtime type is
        // TlcTopPlayerDetail are loaded.
        if (obj.GetType() == typeof(TlcTopPlayerDetail))
        {
            LoadData(obj as TlcTopPlayerDetail);
        }
    }
}
