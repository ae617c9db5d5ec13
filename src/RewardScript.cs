using System.Collections.Generic;

/// <summary>
/// What a server answer gives or takes: items and changes of exp and currencies. UserScript.AddReward
/// applies it to the player.
/// </summary>
public class RewardScript
{
    public ItemScript item { get; set; }

    public List<ItemScript> items { get; set; }

    public long exp { get; set; }

    public int exp_skill { get; set; }

    public CoinChange coin_change { get; set; }

    public SilverChange silver_change { get; set; }

    public NganPhieu_Change nganphieu_change { get; set; }

    public MatDoPointChange point_change { get; set; }

    /// <summary>
    /// PvP points gained.
    /// </summary>
    public int credit { get; set; }

    /// <summary>
    /// Tong Kim points gained.
    /// </summary>
    public int tk_point { get; set; }

    /// <summary>
    /// Clan dedication points gained.
    /// </summary>
    public int dedicate { get; set; }

    /// <summary>
    /// Everything the reward gives, as items to show in a grid: each gained currency and the exp
    /// as a display-only item first, then the item and the items. Losses are left out. Built anew
    /// on each read.
    /// </summary>
    public List<ItemScript> listItemShow
    {
        get
        {
            List<ItemScript> list = new List<ItemScript>();
            if (coin_change != null && coin_change.change > 0)
            {
                list.Add(ItemScript.CreateCurrencyItem(ItemScript.ItemType.COIN, Common.StrVang, GameText.LBL_REWARDCOIN, coin_change.change));
            }
            if (silver_change != null && silver_change.Change > 0)
            {
                list.Add(ItemScript.CreateCurrencyItem(ItemScript.ItemType.SILVER, Common.StrBac, GameText.LBL_REWARDSILVER, silver_change.Change));
            }
            if (exp > 0)
            {
                list.Add(ItemScript.CreateCurrencyItem(ItemScript.ItemType.EXP, Common.StrExp, GameText.LBL_REWARDEXP, exp));
            }
            if (nganphieu_change != null && nganphieu_change.change > 0)
            {
                ItemScript nganphieu = ItemScript.createSpecialItem("NGANPHIEU");
                nganphieu.quantity = nganphieu_change.change;
                nganphieu.quantity_long = nganphieu_change.change;
                list.Add(nganphieu);
            }
            if (credit > 0)
            {
                list.Add(ItemScript.CreateCurrencyItem(ItemScript.ItemType.Miscellaneous, Common.StrDiemPvp, GameText.LBL_REWARDPVP, credit));
            }
            if (tk_point > 0)
            {
                list.Add(ItemScript.CreateCurrencyItem(ItemScript.ItemType.Miscellaneous, Common.StrDiemTongKim, GameText.Tk_Point, tk_point));
            }
            if (dedicate > 0)
            {
                list.Add(ItemScript.CreateCurrencyItem(ItemScript.ItemType.Miscellaneous, Common.StrDiemCongHien, GameText.LBL_REWARDCLANPOINT, dedicate));
            }
            if (item != null)
            {
                list.Add(item);
            }
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i] != null && items[i] != item)
                    {
                        list.Add(items[i]);
                    }
                }
            }
            return list;
        }
    }
}
