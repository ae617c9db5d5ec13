using System.Collections.Generic;

/// <summary>
/// Counts a list of equipment by quality (indexes 0 to 6) and by slot kind (indexes of
/// ItemScript.ItemType, 0 to 10), for the filter and sell-by-quality popups and drop summaries.
/// Items that are not equipment are left out.
/// </summary>
public class ListEquipmentAnalysis
{
    public List<int> filterQuality { get; private set; }

    public List<int> filterType { get; private set; }

    public ListEquipmentAnalysis(List<ItemScript> listItem, bool includeEquipped)
    {
        filterQuality = new List<int>();
        for (int i = 0; i <= ItemScript.MaxQuality; i++)
        {
            filterQuality.Add(0);
        }
        filterType = new List<int>();
        for (int i = 0; i <= (int)ItemScript.ItemType.RING; i++)
        {
            filterType.Add(0);
        }
        if (listItem == null)
        {
            return;
        }
        for (int i = 0; i < listItem.Count; i++)
        {
            ItemScript item = listItem[i];
            if (item == null || !item.IsEquipment || (item.equipped && !includeEquipped))
            {
                continue;
            }
            if (item.qualityNum >= 0 && item.qualityNum < filterQuality.Count)
            {
                filterQuality[item.qualityNum]++;
            }
            filterType[(int)item.itemType]++;
        }
    }
}
