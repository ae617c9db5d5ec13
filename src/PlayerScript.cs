/// <summary>
/// The account block of a player (UserScript.player): name, currencies, VIP and clan.
/// </summary>
public class PlayerScript
{
    public string id { get; set; }

    public string name { get; set; }

    public int level { get; set; }

    public int meta_power { get; set; }

    /// <summary>
    /// Highest floor of the tower the player has cleared; opens Huyen Tinh with the level.
    /// </summary>
    public int tower { get; set; }

    public string achievement_name { get; set; }

    #region Currencies

    /// <summary>
    /// KNB.
    /// </summary>
    public int coin { get; set; }

    public long silver { get; set; }

    public int nganphieu { get; set; }

    /// <summary>
    /// PvP points.
    /// </summary>
    public int credit { get; set; }

    /// <summary>
    /// Tong Kim points.
    /// </summary>
    public int tk_point { get; set; }

    /// <summary>
    /// Song Dau points.
    /// </summary>
    public int sd_point { get; set; }

    /// <summary>
    /// Viem De points.
    /// </summary>
    public int vd_point { get; set; }

    /// <summary>
    /// Clan dedication points.
    /// </summary>
    public int dedicate { get; set; }

    public int point_event { get; set; }

    public int matDoPoint { get; set; }

    /// <summary>
    /// Balance of the publisher's wallet, read from the SDK.
    /// </summary>
    public int GosuCoin { get; set; }

    /// <summary>
    /// Silver with thousands separators, e.g. "1,234,567".
    /// </summary>
    public string StrSilver
    {
        get { return silver.ToString("#,0"); }
    }

    #endregion

    #region VIP and turns

    public int vip { get; set; }

    /// <summary>
    /// Total coin charged, which sets the VIP level.
    /// </summary>
    public int coin_charge { get; set; }

    public int turn_boss { get; set; }

    public int turn_chieutai { get; set; }

    #endregion

    #region Clan

    /// <summary>
    /// Clan id; null or empty when the player has no clan.
    /// </summary>
    public string clan { get; set; }

    public string clan_name { get; set; }

    /// <summary>
    /// Rank in the clan: BANGCHU (master), TRUONGLAO (elder) or THANHVIEN (member).
    /// </summary>
    public string clan_regency { get; set; }

    /// <summary>
    /// Stats the clan gives its members; counted for the main character only.
    /// </summary>
    public ClanBuff clan_buff { get; set; }

    public ClanDetails.ClanPosition clanPosition
    {
        get
        {
            if (string.IsNullOrEmpty(clan))
            {
                return ClanDetails.ClanPosition.Unknown;
            }
            switch (clan_regency)
            {
                case "BANGCHU":
                    return ClanDetails.ClanPosition.Master;
                case "TRUONGLAO":
                    return ClanDetails.ClanPosition.Elder;
                case "THANHVIEN":
                    return ClanDetails.ClanPosition.Member;
            }
            return ClanDetails.ClanPosition.Unknown;
        }
    }

    public string DesClanPosition
    {
        get
        {
            switch (clanPosition)
            {
                case ClanDetails.ClanPosition.Master:
                    return GameText.CLAN_BANGCHU;
                case ClanDetails.ClanPosition.Elder:
                    return GameText.CLAN_TRUONGLAO;
                case ClanDetails.ClanPosition.Member:
                    return GameText.CLAN_THANHVIEN;
            }
            return string.Empty;
        }
    }

    #endregion

    /// <summary>
    /// Huyen Tinh opens at the configured level and tower floor; throws when the config is
    /// missing, which the home menu reports as such.
    /// </summary>
    public bool IsUnlockHuyenTinh()
    {
        HuyenTinhConfig config = GameManager.gameData.huyentinh_config;
        return level >= config.level_require && tower >= config.tower_require;
    }

    public class ClanBuff
    {
        public int strength { get; set; }

        public int dexterity { get; set; }

        public int vitality { get; set; }

        public int energy { get; set; }

        public int hp { get; set; }

        /// <summary>
        /// One line per stat the buff raises, under the clan heading; empty when it raises none.
        /// </summary>
        public string Description
        {
            get
            {
                System.Text.StringBuilder text = new System.Text.StringBuilder();
                AppendStat(text, GameText.STRENGTH, strength);
                AppendStat(text, GameText.DEXTERITY, dexterity);
                AppendStat(text, "Sinh Khí", vitality);
                AppendStat(text, GameText.ENERGY, energy);
                AppendStat(text, GameText.MENUPU_HEALTH, hp);
                if (text.Length == 0)
                {
                    return string.Empty;
                }
                return "[ff00ff]" + GameText.MENUPU_GUILD + "[-]\n" + text.ToString().TrimEnd('\n');
            }
        }

        static void AppendStat(System.Text.StringBuilder text, string name, int value)
        {
            if (value != 0)
            {
                text.AppendFormat("[ffff00]{0}[-]: [00ff00]+{1}[-]\n", name, value);
            }
        }
    }
}
