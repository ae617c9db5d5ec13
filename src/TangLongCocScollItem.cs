/*
 * Defines the data shapes for the exchange event and two scroll-row components that render them.
 * TlcResult is the server payload read by the manager. Each TlcItemTrade is one row that pairs
 * what the player gives (my_item) with what the shop gives (shop_item). TlcItemTradeDetail turns
 * that pair into two displayable ItemScript entries. Each side shows silver if its silver change
 * is nonzero, else coin if nonzero, else its first listed item. The same LoadInfo sets isSuccess,
 * which the manager checks before allowing a trade.
 */
using UnityEngine;
using System.Collections.Generic;

#region Class Item
/// <summary>
/// The fetch, refresh and trade responses all share this shape, and each handler reads only the
/// fields it needs.
/// </summary>
public class TlcResult
{
    public int total_point { get; set; }
    public int current_point { get; set; }
    /// <summary>
    /// Milliseconds until a free refresh; the manager treats any value above zero as a cooldown.
    /// </summary>
    public double time_delay { get; set; }
    public List<TlcItemTrade> items_exchange { get; set; }
    public CoinChange coin_remain { get; set; }
    public SilverChange silver_remain { get; set; }
    public RewardScript item { get; set; }

    public int point_refresh { get; set; }
    public TlcTopPlayer top_tanglongcoc { get; set; }
    public TlcItemDoiThuong point_exchange_item { get; set; }
}

/// <summary>
/// slot_id identifies the row in the trade request. Once is_exchange is true, the row's trade
/// button is disabled.
/// </summary>
public class TlcItemTrade
{
    public int point_plus { get; set; }
    public TlcItemTradeDetailScript my_item { get; set; }
    public TlcItemTradeDetailScript shop_item { get; set; }
    public bool is_exchange { get; set; }
    public string slot_id { get; set; }

}

/// <summary>
/// Describes one side of a trade. LoadInfo reads silver_change and then coin_change without a null
/// check, so both must be present on each side of every row.
/// </summary>
public class TlcItemTradeDetailScript
{
    public int exp { get; set; }
    public List<ItemScript> items { get; set; }
    public SilverChange silver_change { get; set; }
    public CoinChange coin_change { get; set; }
}
#endregion

public class TlcItemDoiThuongManager : InfiniteObject
{
    public GameObject itemMaterial;
    public GameObject LblName;
    public GameObject LblPoint;
    public GameObject LblOnlyOne;
    public GameObject BtnTrade;

    public TlcItemDoiThuongDetail _item = new TlcItemDoiThuongDetail();
    private void LoadItem(TlcItemDoiThuongDetail item)
    {
        _item = item;

        itemMaterial.GetComponent<ItemObjectScript>().LoadItem(_item.item);
        LblName.GetComponent<UILabel>().text = _item.item.name;
        LblPoint.GetComponent<UILabel>().text = GameText.EVT_TLC_POINTNEED + ": [ffff00]" + _item.price + "[-]";
        // The only-one label shows for an item that can be taken once and has not been taken yet.
        // The button stays enabled while turn is below total_turn, so a turn of 1 with a
        // total_turn of 1 disables it.
        bool isOnlyOne = _item.turn == 0 && _item.total_turn == 1;
        LblOnlyOne.SetActive(isOnlyOne);

        BtnTrade.GetComponent<UIButton>().isEnabled = (_item.turn < _item.total_turn);
    }

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        // This is an exact type comparison, so only objects whose runtime type is
        // TlcItemDoiThuongDetail are loaded.
        if (obj.GetType() == typeof(TlcItemDoiThuongDetail))
        {
            LoadItem(obj as TlcItemDoiThuongDetail);
        }
    }
}


public class TlcItemTradeDetail : InfiniteObject
{

    public GameObject ObjItem1;
    public GameObject LblItem1;

    public GameObject ObjItem2;
    public GameObject LblItem2;

    public GameObject LblPoint;
    public GameObject BtnTrade;

    /// <summary>
    /// LoadInfo sets this when the player holds enough of the cost on the first side; the manager's
    /// trade handler reads it.
    /// </summary>
    public bool isSuccess = false;

    /// <summary>
    /// The two displayed entries are kept here so the manager's ViewItemDetail can open the
    /// matching one.
    /// </summary>
    public ItemScript itemScript1, itemScript2;

    public TlcItemTrade _tradeItem = new TlcItemTrade();

    /// <summary>
    /// Redraws the row from the stored trade; the manager calls this after changing is_exchange.
    /// </summary>
    public void Reload()
    {
        LoadInfo(_tradeItem);
    }

    public void LoadInfo(TlcItemTrade item)
    {
        // Resetting this first means a reused row never keeps the previous row's true value.
        isSuccess = false;
        _tradeItem = item;
        int point = item.point_plus;

        // These start as fresh entries and are replaced by the row's own ItemScript when neither
        // currency applies.
        ItemScript app1 = new ItemScript();
        ItemScript app2 = new ItemScript();

        if (item.my_item.silver_change.Change != 0)
        {
            app1.code = "item_bac";
            app1.qualityNum = 4;
            // If the change has a fractional part, ToString("0") rounds it before parsing, so
            // 1500.6 becomes 1501.
            app1.quantity = int.Parse(item.my_item.silver_change.Change.ToString("0"));
            app1.name = GameText.LBL_REWARDSILVER;
            app1.isFakeItem = true;

            // This side counts as affordable only when the player's balance is at least the
            // required amount.
            if (GameManager.playerUser.player.silver >= item.my_item.silver_change.Change)
            {
                isSuccess = true;
            }
        }
        else
        {
            if (item.my_item.coin_change.change != 0)
            {
                app1.code = "item_vang";
                app1.qualityNum = 4;
                app1.quantity = int.Parse(item.my_item.coin_change.change.ToString("0"));
                app1.name = GameText.LBL_REWARDCOIN;
                app1.isFakeItem = true;

                if (GameManager.playerUser.player.coin >= item.my_item.coin_change.change)
                {
                    isSuccess = true;
                }
            }
            else
            {
                // Only the first listed item is shown and checked; the player's inventory is
                // searched for it by its itemData code.
                app1 = item.my_item.items[0];
                //check tai nguyen tuong ung co du ko
                ItemScript app = GameManager.playerUser.GetItemByCode(app1.itemData.code);
                if (app != null && app.quantity >= app1.quantity)
                {
                    isSuccess = true;
                }
            }
        }


        // The shop side uses the same silver, then coin, then item precedence, but it sets no
        // affordability flag.
        if (item.shop_item.silver_change.Change != 0)
        {
            app2.code = "item_bac";
            app2.qualityNum = 4;
            app2.quantity = int.Parse(item.shop_item.silver_change.Change.ToString("0"));
            app2.name = GameText.LBL_REWARDSILVER;
            app2.isFakeItem = true;
        }
        else
        {
            if (item.shop_item.coin_change.change != 0)
            {
                app2.code = "item_vang";
                app2.qualityNum = 4;
                app2.quantity = int.Parse(item.shop_item.coin_change.change.ToString("0"));
                app2.name = GameText.LBL_REWARDCOIN;
                app2.isFakeItem = true;
            }
            else
            {
                app2 = item.shop_item.items[0];
            }
        }

        ObjItem1.GetComponent<ItemObjectScript>().LoadItem(app1);
        ObjItem2.GetComponent<ItemObjectScript>().LoadItem(app2);

        LblPoint.GetComponent<UILabel>().text = "+" + point + " " + GameText.EVT_MULTI_EVENT_POINT;

        // The button depends only on is_exchange, not on isSuccess; affordability is checked
        // later, when the button is clicked.
        BtnTrade.GetComponent<UIButton>().isEnabled = !item.is_exchange;
        // The "#,0" format inserts the current culture's group separator, so a quantity of 12500
        // shows with a thousands separator.
        LblItem1.GetComponent<UILabel>().text = "x" + app1.quantity.ToString("#,0");
        LblItem2.GetComponent<UILabel>().text = "x" + app2.quantity.ToString("#,0");

        itemScript1 = app1;
        itemScript2 = app2;
    }

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);

        // This is an exact type comparison, so only objects whose runtime type is TlcItemTrade are
        // loaded.
        if (obj.GetType() == typeof(TlcItemTrade))
        {
            TlcItemTrade item = (TlcItemTrade)obj;
            LoadInfo(item);
        }

    }
}
