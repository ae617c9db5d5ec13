/*
 * Holds the exchange tiers of the event as deserialised from the server config, and builds display
 * items for each tier's materials. The manager reads item_exchange by position, and
 * GetListItemExchange stamps each tier's position into its index for later requests.
 */
using System.Collections.Generic;

public class Trungthu2018Config
{
    public List<Trungthu2018ExchangeConfig> item_exchange { get; set; }

    public List<Trungthu2018ExchangeConfig> GetListItemExchange()
    {
        // Overwrites each entry's index with its list position and returns the same list.
        for (int i = 0; i < item_exchange.Count; i++)
        {
            item_exchange[i].index = i;
        }
        return item_exchange;
    }
}

/// <summary>
/// One exchange tier; materials[i] pairs by position with quantity[i], and timeToComplete and
/// goldToComplete set the countdown and its quick-finish price.
/// </summary>
public class Trungthu2018ExchangeConfig
{
    public int index { get; set; }
    public List<string> materials { get; set; }
    public List<int> quantity { get; set; }
    public string item { get; set; }
    public int ratioSuccess { get; set; }
    public int timeToComplete { get; set; }
    public int goldToComplete { get; set; }
    
    /// <summary>
    /// Builds a new list on every get; materials matching COIN, SILVER or NGANPHIEU in any letter
    /// case become special items made from the original string, and the rest become plain items
    /// keyed by parent_id.
    /// </summary>
    public List<ItemScript> ListItemMaterial
    {
        get
        {
            List<ItemScript> listMaterial = new List<ItemScript>();

            List<string> listSpecialItem = new List<string>()
            {
                "COIN",
                "SILVER",
                "NGANPHIEU"
            };

            for (int i = 0; i < materials.Count; i++)
            {
                ItemScript item;
                {
                    if (listSpecialItem.Contains(materials[i].ToUpper()))
                    {
                        item = ItemScript.createSpecialItem(materials[i]);
                    }
                    else
                    {
                        ItemScript inew = new ItemScript();
                        inew.parent_id = materials[i];
                        item = inew;
                    }
                    
                }
                listMaterial.Add(item);
            }

            return listMaterial;
        }
    }
}
