/*
 * Plain data record with no logic: a required-equipment string, material id and quantity lists, an
 * ItemScript and an ItemData list.
 */
using System.Collections.Generic;

public class PlatinumItemConfig
{
public PlatinumItemConfig()
{
}

	public string equipment_require
	{
		get;
		set;
	}

	public List<string> material
	{
		get;
		set;
	}

	public List<int> material_quantity
	{
		get;
		set;
	}

	public ItemScript equipment_silver
	{
		get;
		set;
	}

	public List<ItemData> listMaterialData
	{
		get;
		set;
	}

}
