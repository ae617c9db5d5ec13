using UnityEngine;

public class TopRankController : MonoBehaviour
{
    /// <summary>
    /// Sub-menu index passed to the event ranking popup; values match SukienTopRank.SukienMenu.
    /// </summary>
    public enum SubMenuLateRanking
    {
        TIEU_PHI_LIEN_SERVER = 16
    }
}
