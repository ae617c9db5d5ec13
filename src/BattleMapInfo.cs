/*
 * Plain data holder for a map's name, width and height.
 */
using UnityEngine;

public class BattleMapInfo {
    public string name { get; set; }
    
    public int width { get; set; }
    
    public int height { get; set; }
}
