/*
 * Shows one map marker: stores the MapData, writes its name, picks a flag sprite from the map's
 * state, and enables and positions the button.
 */
using UnityEngine;

/// <summary>
/// Data of a local map
/// </summary>
public class LocalMapObject : MonoBehaviour
{
    public GameObject LblName;
    public GameObject Flag;

    public MapData mapData;

    /// <summary>
    /// Shows the data
    /// </summary>
    public void LoadData(MapData data, Vector2 pos, bool isActice, bool isNew)
    {
        mapData = data;
        LblName.GetComponent<UILabel>().text = data.name;

        string prefix = "map_point_flag";
        if (mapData.pk)
        {
            prefix += "_pk";
        }

        // Disabled wins over new, so an inactive new PK map gets map_point_flag_pk_disable.
        if (!isActice)
        {
            prefix += "_disable";
        }
        else if (isNew)
        {
            prefix += "_new";
        }

        AtlasManager.LoadSprite(Flag, prefix);
        this.GetComponent<UIButton>().isEnabled = isActice;
        this.transform.localPosition = pos;
    }
}
