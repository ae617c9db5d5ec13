/*
 * Holds the loaded game data as lists and config objects, with lookups over them and a post-load
 * step. Each single-item lookup scans its list in order and returns the first match, or null when
 * none matches; most of them also log through DebugManager. InitGameDataAfterLoad must run once
 * the fields are filled. It derives listMainCharacter, listIdHkmp and the material lists, then
 * calls OrderGameData, which sorts several lists in place. Code that reads those lists or relies
 * on their order must therefore run after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameData
{
	public const double baseWeaponDamage = 0.8;

	public const double criticalMultiple = 2.0;

	public List<int> exps_skill;

	public string version { get; set; }

	public List<CharacterData> characters { get; set; }

	public List<SkillData> skills { get; set; }

	public List<ItemData> items { get; set; }

	public List<RangeDamageWeapon> damage_weapon { get; set; }

	public List<long> exps { get; set; }

	public List<int> experience_individual { get; set; }

	public List<MapData> maps { get; set; }

	public List<GroupMapData> group_map { get; set; }

	public List<ItemOptionData> options { get; set; }

	public PriceInGame prices { get; set; }

	public List<CharacterScript> mobs { get; set; }

	public GameConfigData game_config { get; set; }

	public SmithyConfig smithy_config { get; set; }

	public HuyenTinhConfig huyentinh_config { get; set; }

	public List<int> exps_clan { get; set; }

	public List<int> point_coin_dedicate { get; set; }

	public int point_silver_dedicate { get; set; }

	public List<AchievementData> achievements { get; set; }

	public AllInfoOfBattle dataBattleForClient { get; set; }

	public List<SetOptionData> options_set { get; set; }

	public List<int> base_order_chieutai { get; set; }

	public int base_percent_chieutai { get; set; }

	public string strBattleEffectData { get; set; }

	public List<DailyQuestData> daily_quest { get; set; }

	public List<HelpsDetail> helps { get; set; }

	public int turn_free_chieutai { get; set; }

	public List<DailyQuestRewardBonusData> daily_quest_bonus_reward { get; set; }

	public List<DailyQuestRewardBonusData> milestone_buy_silver { get; set; }

	public int point_each_buy_silver { get; set; }

	public List<PaymentAmount> payment_amount { get; set; }

	public List<PartyTowerData> party_config { get; set; }

	public List<PartyTowerData> party_advanced_config { get; set; }

	public RewardScript payment_first_reward { get; set; }

	public List<Event7DayData> list_event_newbie { get; set; }

	public BachBaoData pbox { get; set; }

	public List<int> payment_monthly_coin { get; set; }

	public List<PushNotiData> activity_time { get; set; }

	public MultiEventData event_exchange { get; set; }

	public DoiquaNhuYData event_doiquanhuy { get; set; }

	public EventTieuphiLienServerInfo event_tieuphi_lienserver { get; set; }

	public Trungthu2018Config event_trungthu_2018 { get; set; }
    public List<InAppData> inapp_products { get; set; }
    public List<InAppData> inapp_products_android { get; set; }
    public List<KinhMachType> kinh_mach_config { get; set; }

	public List<MonthPaymentData> monthly_payment_config { get; set; }

	public ContactInfo contact { get; set; }

	public FriendshipData code_invite_config { get; set; }

	public TangKinhCacData tangkinhcac { get; set; }

	public ClanConfig clan_config { get; set; }

	public ClanTowerData clan_tower { get; set; }

	public ThienTamThapConfig tower_config { get; set; }

	public SanHeoConfig golden_pig_config { get; set; }

	public PlantConfig plant_config { get; set; }

	public Skill120Config skill_120_config { get; set; }

	public List<LoanDauConfig> loandau_config { get; set; }

	public LotteryConfig lottery_config { get; set; }

	public List<RewardQuestData> reward_quest { get; set; }

	public List<HoaDangConfig> lightingflower_config { get; set; }

	public TuongPhungConfig tuongphung_config { get; set; }

	/// <summary>
	/// Character ids; InitGameDataAfterLoad resolves them into listMainCharacter.
	/// </summary>
	public List<string> main_character { get; set; }

	/// <summary>
	/// Filled in main_character order, with ids that match no character left out.
	/// </summary>
	public List<CharacterData> listMainCharacter { get; set; }

	public List<PlatinumItemConfig> equipment_silver { get; set; }

	/// <summary>
	/// One entry per equipment_silver item, taken from its equipment_require, so duplicates are
	/// kept.
	/// </summary>
	public List<string> listIdHkmp { get; set; }

	public string message_live_time { get; set; }

	public List<VipInfo> vips { get; set; }

	/// <summary>
	/// Compares by id with Equals on each entry, so every character must have a non-null id. Unlike
	/// most lookups here, a miss logs nothing.
	/// </summary>
	public CharacterData GetCharacterData(string parent_id)
	{
		for (int i = 0; i < this.characters.Count; i++)
		{
			if (this.characters[i].id.Equals(parent_id))
			{
				return this.characters[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Like GetCharacterData but matches code; also returns null silently on a miss.
	/// </summary>
	public CharacterData GetCharacterByCode(string code)
	{
		for (int i = 0; i < this.characters.Count; i++)
		{
			if (this.characters[i].code.Equals(code))
			{
				return this.characters[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Logs an error and returns null on a miss, so callers must null-check.
	/// </summary>
	public ItemData GetItemData(string parent_id)
	{
		for (int i = 0; i < this.items.Count; i++)
		{
			if (this.items[i].id.Equals(parent_id))
			{
				return this.items[i];
			}
		}
		DebugManager.staticScript.DebugLogError("Can't find item data id: " + parent_id);
		return null;
	}

	public ItemOptionData GetItemOptionData(string parent_id)
	{
		for (int i = 0; i < this.options.Count; i++)
		{
			if (this.options[i].id.Equals(parent_id))
			{
				return this.options[i];
			}
		}
		DebugManager.staticScript.DebugLogError("Can't find option data id: " + parent_id);
		return null;
	}

	/// <summary>
	/// A match needs both the stat and the is_percent flag to agree, so the same stat can have a
	/// flat and a percent option. stat itself must be non-null, since Equals is called on it.
	/// </summary>
	public ItemOptionData GetItemOptionDataByStat(string stat, bool isPercent)
	{
		for (int i = 0; i < this.options.Count; i++)
		{
			if (stat.Equals(this.options[i].stat) && isPercent == this.options[i].is_percent)
			{
				return this.options[i];
			}
		}
		DebugManager.staticScript.DebugLogError(string.Format("Can't find option data stat: {0} & isPercent: {1}", stat, isPercent));
		return null;
	}

	public SkillData GetSkillData(string parent_id)
	{
		for (int i = 0; i < this.skills.Count; i++)
		{
			if (this.skills[i].id.Equals(parent_id))
			{
				return this.skills[i];
			}
		}
		DebugManager.staticScript.DebugLogError("Can't find skill data id: " + parent_id);
		return null;
	}

	/// <summary>
	/// Uses substring matching, not equality: "ABC" also picks up skills with codes like "ABC2" or
	/// "XABC". An empty code matches every skill. The result keeps the order of skills, which
	/// OrderGameData sorts.
	/// </summary>
	public List<SkillData> GetSkillsByCode(string code)
	{
		List<SkillData> list = new List<SkillData>();
		for (int i = 0; i < this.skills.Count; i++)
		{
			if (this.skills[i].code.Contains(code))
			{
				list.Add(this.skills[i]);
			}
		}
		return list;
	}

	public MapData GetMapData(string id)
	{
		for (int i = 0; i < this.maps.Count; i++)
		{
			if (this.maps[i].id.Equals(id))
			{
				return this.maps[i];
			}
		}
		DebugManager.staticScript.DebugLogError("Can't find map data id: " + id);
		return null;
	}

	/// <summary>
	/// Items with no set are skipped before comparing, so a null or empty idSet returns an empty
	/// list.
	/// </summary>
	public List<ItemData> ListItemBySet(string idSet)
	{
		List<ItemData> list = new List<ItemData>();
		for (int i = 0; i < this.items.Count; i++)
		{
			if (!string.IsNullOrEmpty(this.items[i].id_set) && this.items[i].id_set.Equals(idSet))
			{
				list.Add(this.items[i]);
			}
		}
		return list;
	}

	/// <summary>
	/// Scans GameManager.gameData.mobs, not this instance's mobs; the two agree only when this is
	/// the shared instance.
	/// </summary>
	public CharacterScript GetMobById(string id)
	{
		for (int i = 0; i < GameManager.gameData.mobs.Count; i++)
		{
			if (GameManager.gameData.mobs[i].id.Equals(id))
			{
				return GameManager.gameData.mobs[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The result follows the order of listId. It holds one mob per id, so repeated ids give
	/// repeated mobs, while empty or unknown ids are dropped. It can therefore be shorter than
	/// listId; for example, ids ["a", "", "zz"], with only "a" known, give one mob.
	/// </summary>
	public List<CharacterScript> GetMobsByIds(List<string> listId)
	{
		List<CharacterScript> list = new List<CharacterScript>();
		for (int i = 0; i < listId.Count; i++)
		{
			if (!string.IsNullOrEmpty(listId[i]))
			{
				for (int j = 0; j < this.mobs.Count; j++)
				{
					if (this.mobs[j].id.Equals(listId[i]))
					{
						list.Add(this.mobs[j]);
						break;
					}
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Collects every group whose page equals the argument, keeping list order.
	/// </summary>
	public List<GroupMapData> GetGroupMapDataByPage(int page)
	{
		List<GroupMapData> list = new List<GroupMapData>();
		for (int i = 0; i < this.group_map.Count; i++)
		{
			if (this.group_map[i].page == page)
			{
				list.Add(this.group_map[i]);
			}
		}
		return list;
	}

	/// <summary>
	/// Calls Equals on each map's parent_id, so maps must have a non-null parent_id.
	/// </summary>
	public List<MapData> GetMapsByParentId(string parentId)
	{
		List<MapData> list = new List<MapData>();
		for (int i = 0; i < this.maps.Count; i++)
		{
			if (this.maps[i].parent_id.Equals(parentId))
			{
				list.Add(this.maps[i]);
			}
		}
		return list;
	}

	/// <summary>
	/// Rebuilds its derived lists from scratch, so calling it again replaces them rather than
	/// appending. It uses GetItemData, so items must already be loaded.
	/// </summary>
	public void InitGameDataAfterLoad()
	{
		this.listMainCharacter = new List<CharacterData>();
		if (!MzUtilities.IsNullOrEmpty<string>(this.main_character))
		{
			for (int i = 0; i < this.main_character.Count; i++)
			{
                // Find returns the first character with this id, or null when the id is unknown.
                CharacterData item = this.characters.Find((CharacterData x) => x.id.Equals(this.main_character[i]));
				if (item != null)
				{
					this.listMainCharacter.Add(item);
				}
			}
		}
		this.listIdHkmp = new List<string>();
		if (!MzUtilities.IsNullOrEmpty<PlatinumItemConfig>(this.equipment_silver))
		{
			for (int j = 0; j < this.equipment_silver.Count; j++)
			{
				this.listIdHkmp.Add(this.equipment_silver[j].equipment_require);
				// Each material id is resolved with GetItemData; a missing id logs an error and
				// adds null, so listMaterialData stays index-aligned with material.
				this.equipment_silver[j].listMaterialData = new List<ItemData>();
				for (int k = 0; k < this.equipment_silver[j].material.Count; k++)
				{
					this.equipment_silver[j].listMaterialData.Add(this.GetItemData(this.equipment_silver[j].material[k]));
				}
			}
		}
		// Sorting comes last, after the derived lists are built.
		this.OrderGameData();
	}

	/// <summary>
	/// Sorts in place with comparers from Common; reward_quest, vips, skills, kinh_mach_config and
	/// skill_120_config must be non-null.
	/// </summary>
	private void OrderGameData()
	{
		this.reward_quest.Sort(new Comparison<RewardQuestData>(Common.CompareRewardQuestData));
		this.vips.Sort(new Comparison<VipInfo>(Common.CompareVip));
		Comparison<SkillData> comparison = new Comparison<SkillData>(Common.CompareSkillDataLevel);
		this.skills.Sort(comparison);
		Comparison<KinhMachType> comparison3 = new Comparison<KinhMachType>(Common.CompareKinhMachType);
		this.kinh_mach_config.Sort(comparison3);
		// Sorts the spots of every page first, then sorts the pages themselves.
		for (int i = 0; i < this.kinh_mach_config.Count; i++)
		{
			for (int j = 0; j < this.kinh_mach_config[i].kinh_mach.Count; j++)
			{
				Comparison<KinhMachSpotData> comparison2 = new Comparison<KinhMachSpotData>(Common.CompareKinhMachSpot);
                this.kinh_mach_config[i].kinh_mach[j].collect_mach.Sort(comparison2);
            }
            Comparison<KinhMachPage> comparison4 = new Comparison<KinhMachPage>(Common.CompareKinhMachPage);
            this.kinh_mach_config[i].kinh_mach.Sort(comparison4);
        }
        // A list that is already present is kept as is; only a null or empty one is rebuilt from
        // upgrade_material_index.
        if (MzUtilities.IsNullOrEmpty<ItemData>(this.skill_120_config.ListMatTich))
        {
            this.skill_120_config.ListMatTich = new List<ItemData>();
            for (int k = 0; k < this.skill_120_config.upgrade_material_index.Count; k++)
            {
                ItemData itemData = this.GetItemData(this.skill_120_config.upgrade_material_index[k]);
                if (itemData == null)
                {
                    DebugManager.staticScript.DebugLogError("Missing MatTich120: " + this.skill_120_config.upgrade_material_index[k]);
                }
                // Null is added even for a missing item, keeping ListMatTich positions aligned
                // with upgrade_material_index.
                this.skill_120_config.ListMatTich.Add(itemData);
            }
        }
    }
}

public class PaymentAmount
{
    public int amount { get; set; }
    public int coin { get; set; }
    public string quality { get; set; }
    /// <summary>
    /// Ranks the quality name from 0 for WHITE up to 5 for RED; a null or unlisted name also gives
    /// 0, the same as WHITE.
    /// </summary>
    public int qualityNum
    {
        get
        {
            switch (this.quality)
            {
                case "WHITE": return 0;
                case "GREEN": return 1;
                case "BLUE": return 2;
                case "PURPLE": return 3;
                case "YELLOW": return 4;
                case "RED": return 5;
            }
            return 0;
        }
    }
}
