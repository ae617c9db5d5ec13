/*
 * Pairs an item with its required source item, giving the source's quality colour and the item's
 * name wrapped in its own colour.
 */
using UnityEngine;
public class UpgradeChpDetailData 
{
	public ItemScript item { get; set; }
    public ItemScript itemRequire { get; set; }
	public string Color
	{
		get{
			return Common.ColorCodeByQuality (itemRequire.itemData.qualityNum);
		}
	}
	
	public string ItemName {
		get {
			return Common.ColorCodeByQuality (item.itemData.qualityNum) + item.itemData.name + "[-]";
		}
	}
}
