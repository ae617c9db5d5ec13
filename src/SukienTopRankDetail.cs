/*
 * Holds references to the parts of one ranking row and to its EventRankData; it has no loading
 * logic of its own.
 */
using UnityEngine;

public class SukienTopRankDetail : InfiniteObject
{
    public GameObject backGround;
    public GameObject playerAvatar;
    public GameObject playerName;
    public GameObject topRank;
    public GameObject lblRank;
    public GameObject topBackGround;

    public EventRankData rankData;
}
