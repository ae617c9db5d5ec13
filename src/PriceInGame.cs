using System.Collections.Generic;

/// <summary>
/// Prices set by the server (GameData.prices), in coin unless named otherwise.
/// </summary>
public class PriceInGame
{
    public ClanPrice clan { get; set; }

    public RerollPrice reroll_item { get; set; }

    /// <summary>
    /// Follower cultivation: [0] the silver per character level, then the coin of each kind.
    /// </summary>
    public List<int> cultivate { get; set; }

    public List<int> upgrade_charm { get; set; }

    public List<int> upgrade_crystal { get; set; }

    /// <summary>
    /// Price of a trade lock, by item quality.
    /// </summary>
    public List<int> trade_pwd { get; set; }

    /// <summary>
    /// Coin of each clan worship level above the silver one.
    /// </summary>
    public List<int> coin_dedicate { get; set; }

    /// <summary>
    /// Silver of the plain clan worship.
    /// </summary>
    public int silver_dedicate { get; set; }

    public List<int> config_vantieu { get; set; }

    public int vantieu_fast { get; set; }

    public int buy_turn_party { get; set; }

    public int turn_party_advanced { get; set; }

    public int boss_hk_revival { get; set; }

    public int boss_hk_xdamage { get; set; }

    public int turn_fighting { get; set; }

    public int turn_songdau { get; set; }

    public int lucky_rotation { get; set; }

    public int lucky_dice { get; set; }

    /// <summary>
    /// The n-th recruit of the day costs n times this, up to the max.
    /// </summary>
    public int recruiting_follower_use_silver { get; set; }

    public int max_recruiment_use_silver { get; set; }

    public int recruiting_follower_use_coin { get; set; }

    public int max_recruitment_use_coin { get; set; }

    public int refresh_skills { get; set; }

    public int tanglongcoc_refresh { get; set; }

    public int word_help_appear { get; set; }

    public int word_help_remove { get; set; }

    /// <summary>
    /// Price of each boss turn bought in a day, in buying order; the last one repeats.
    /// </summary>
    public List<int> buy_turn_boss { get; set; }

    /// <summary>
    /// Price of each fast fight bought in a day, in buying order; the last one repeats.
    /// </summary>
    public List<int> fast_fighting { get; set; }

    /// <summary>
    /// Price of the next boss turn when turnBought have been bought today.
    /// </summary>
    public int buyTurnBossCost(int turnBought)
    {
        return PriceAt(buy_turn_boss, turnBought);
    }

    /// <summary>
    /// Price of the next fast fight when turnBought have been bought today.
    /// </summary>
    public int fastFightingCost(int turnBought)
    {
        return PriceAt(fast_fighting, turnBought);
    }

    static int PriceAt(List<int> prices, int index)
    {
        if (prices == null || prices.Count == 0)
        {
            return 0;
        }
        if (index < 0)
        {
            index = 0;
        }
        return prices[index < prices.Count ? index : prices.Count - 1];
    }

    public class ClanPrice
    {
        /// <summary>
        /// Clan funds to refresh the clan shop.
        /// </summary>
        public int refresh_shop { get; set; }

        public int refresh_boss { get; set; }

        public int each_boss_fighting { get; set; }
    }

    public class RerollPrice
    {
        /// <summary>
        /// Silver per item level.
        /// </summary>
        public int silver { get; set; }

        public int coin { get; set; }
    }
}
