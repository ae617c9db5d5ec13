/*
 * Holds the inputs and result of one item upgrade: the item and what it becomes, next-step and
 * maximum costs, the charm, crystal and material ids with counts, and the success chance and
 * outcome. The Data getters look their id up in GameManager.gameData on every read. itemCrystal,
 * itemCharm and itemMaterial build a new ItemScript that carries only that id as parent_id.
 */
using UnityEngine;

public class ItemUpgradeData 
{
    public	ItemScript item {get;set;}
    public	ItemScript next_item{get;set;}

    public	int next_charm {get;set;}
    public	double next_silver {get;set;}

    public	int max_charm {get;set;}
    public	double max_silver {get;set;}

    public	SilverChange silver_change {get;set;}
    public	CoinChange coin_change {get;set;}

    public	string crystal_id {get;set;}
    public	int next_crystal {get;set;}
    public int max_crystal {get;set;}
    public ItemData CrystalData
    {
        get { return GameManager.gameData.GetItemData(this.crystal_id); }
    }

    public	string charm_id {get;set;}
    public ItemData CharmData
    {
        get { return GameManager.gameData.GetItemData(this.charm_id); }
    }

    public	string material_id {get;set;}
    public	int next_material {get;set;}
    public ItemData MaterialData
    {
        get { return GameManager.gameData.GetItemData(this.material_id); }
    }

    public	double success_chance {get;set;}
    public	bool success {get;set;}

    public	string protect_id {get;set;}

    /// <summary>
    /// Each read returns a new object, so edits to it are not kept here.
    /// </summary>
    public ItemScript itemCrystal{
        get{
            ItemScript item = new ItemScript();
            item.parent_id = this.crystal_id;
            return item;
        }
    }

    public ItemScript itemCharm{
        get{
            ItemScript item = new ItemScript();
            item.parent_id = this.charm_id;
            return item;
        }
    }

    public ItemScript itemMaterial{
        get{
            ItemScript item = new ItemScript();
            item.parent_id = material_id;
            return item;
        }
    }
}
