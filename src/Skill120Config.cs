/*
 * Plain data record with no logic: integer exps, material id lists, a quantity, and a public
 * ItemData list field.
 */
using System.Collections.Generic;

public class Skill120Config
{
public List<ItemData> ListMatTich;

public Skill120Config()
{
}

	public List<int> exps
	{
		get;
		set;
	}

	public List<string> materials
	{
		get;
		set;
	}

	public List<string> upgrade_material_index
	{
		get;
		set;
	}

	public int upgrade_material_qtt
	{
		get;
		set;
	}
}
