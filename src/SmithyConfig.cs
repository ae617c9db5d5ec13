using System.Collections.Generic;

/// <summary>
/// Ids of the blacksmith materials and keys, and the amounts the crafts need
/// (GameData.smithy_config).
/// </summary>
public class SmithyConfig
{
    public RedFollowerConfig follower_red_config { get; set; }

    /// <summary>
    /// Materials combined into equipment, green, blue and purple, with the quantity each needs.
    /// </summary>
    public List<string> id_material_combine { get; set; }

    public List<int> quantity_material_combine { get; set; }

    /// <summary>
    /// Silver per material combined.
    /// </summary>
    public int base_silver_material_combine { get; set; }

    public List<string> hkmp_box_materials { get; set; }

    public string bacdauluyenkimthuat_id { get; set; }

    public int bdlkt_require_combine { get; set; }

    public string manhhoangkim_id { get; set; }

    public string bipho_id { get; set; }

    public string thanbikhoangthach_id { get; set; }

    /// <summary>
    /// Quantities of the three mystic materials that forging each kind of equipment needs.
    /// </summary>
    public ThanBiMaterialRequire thanbi_material_require { get; set; }

    public string lenhbai_phonglangdo_id { get; set; }

    public string taytuydon_id { get; set; }

    public string thannong_id { get; set; }

    public string thoaicotdon_id { get; set; }

    public string copper_key_id { get; set; }

    public string silver_key_id { get; set; }

    public string gold_key_id { get; set; }

    /// <summary>
    /// One list per equipment kind: the quantities of manhhoangkim, bipho and thanbikhoangthach,
    /// in that order.
    /// </summary>
    public class ThanBiMaterialRequire
    {
        public List<int> weapon { get; set; }

        public List<int> helm { get; set; }

        public List<int> armor { get; set; }

        public List<int> glove { get; set; }

        public List<int> belt { get; set; }

        public List<int> boots { get; set; }

        public List<int> mount { get; set; }

        public List<int> necklace { get; set; }

        public List<int> jewelry { get; set; }

        public List<int> ring { get; set; }

        /// <summary>
        /// Three zeros for a kind the config leaves out.
        /// </summary>
        public List<int> GetMaterialRequire(ItemScript.ItemType type)
        {
            List<int> list = null;
            switch (type)
            {
                case ItemScript.ItemType.WEAPON:
                    list = weapon;
                    break;
                case ItemScript.ItemType.HELM:
                    list = helm;
                    break;
                case ItemScript.ItemType.ARMOR:
                    list = armor;
                    break;
                case ItemScript.ItemType.GLOVE:
                    list = glove;
                    break;
                case ItemScript.ItemType.BELT:
                    list = belt;
                    break;
                case ItemScript.ItemType.BOOTS:
                    list = boots;
                    break;
                case ItemScript.ItemType.MOUNT:
                    list = mount;
                    break;
                case ItemScript.ItemType.NECKLACE:
                    list = necklace;
                    break;
                case ItemScript.ItemType.JEWELRY:
                    list = jewelry;
                    break;
                case ItemScript.ItemType.RING:
                    list = ring;
                    break;
            }
            List<int> result = new List<int>() { 0, 0, 0 };
            if (list != null)
            {
                for (int i = 0; i < result.Count && i < list.Count; i++)
                {
                    result[i] = list[i];
                }
            }
            return result;
        }
    }
}
