/*
 * Data holders only: PlantConfig pairs two seed fields with a list of TreeConfig entries, each
 * carrying a level, three lists and a text string.
 */
using System.Collections.Generic;
public class PlantConfig
{
    public string seed_id;
    public int seed_require;

    public List<TreeConfig> plants { get; set; }
}

public class TreeConfig
{
    public int level { get; set; }

    public List<string> process { get; set; }

    public List<int> material_qtt { get; set; }

    public List<string> material { get; set; }

    public string des { get; set; }
}
