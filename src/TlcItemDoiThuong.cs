using System.Collections.Generic;

public class TlcItemDoiThuong
{
    /// <summary>
    /// Not read by the popup, which takes points from TangLongCocManager's result instead.
    /// </summary>
    public int current_point
    {
        get;
        set;
    }

    public List<TlcItemDoiThuongDetail> items
    {
        get;
        set;
    }
}

public class TlcItemDoiThuongDetail
{
    public ItemScript item
    {
        get;
        set;
    }

    /// <summary>
    /// Giá trị item
    /// </summary>
    public int price
    {
        get;
        set;
    }

    /// <summary>
    /// Số lần đã đổi
    /// </summary>
    public int turn
    {
        get;
        set;
    }

    /// <summary>
    /// A slot stays listed only while turn is below this value; e.g. turn 3 with total_turn 3 is
    /// removed.
    /// </summary>
    public int total_turn
    {
        get;
        set;
    }

    /// <summary>
    /// reward_slot id
    /// </summary>
    public string slot_reward_id
    {
        get;
        set;
    }
}
