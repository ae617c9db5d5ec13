/*
 * Shows one world-map group slot's name and description and keeps the group for the click handler;
 * null data clears it and shows placeholder text.
 */
using UnityEngine;

public class WorldMapObject : MonoBehaviour
{
	public GameObject LblName;
	public GameObject LblLevel;
	public GameObject Image;
	
	public GroupMapData groupMapData;

	public void LoadData(GroupMapData data)
	{
		if (data != null)
		{
			groupMapData = data;
			LblName.GetComponent<UILabel>().text = data.group_name;
			LblLevel.GetComponent<UILabel>().text = data.description;
		}
		else
		{
			groupMapData = null;
			LblName.GetComponent<UILabel>().text = "???";
			LblLevel.GetComponent<UILabel>().text = string.Empty;
		}
	}
}
