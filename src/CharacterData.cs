using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the books spent on each of the four base stats; the Total methods add their points.
/// </summary>
public class CharacterTangKinhCac
{
	public List<CharacterTangKinhCacBook> strength_book { get; set; }
	public List<CharacterTangKinhCacBook> dexterity_book { get; set; }
	public List<CharacterTangKinhCacBook> vitality_book { get; set; }
	public List<CharacterTangKinhCacBook> energy_book { get; set; }

	/// <summary>
	/// Index 0 to 3 maps to strength, dexterity, vitality and energy in that order; any other index
	/// returns null.
	/// </summary>
	public List<CharacterTangKinhCacBook> GetBook(int index)
	{
		switch (index)
		{
			case 0:
				return this.strength_book;
			case 1:
				return this.dexterity_book;
			case 2:
				return this.vitality_book;
			case 3:
				return this.energy_book;
		}
		return null;
	}

	/// <summary>
	/// Sums the point of every book on the list; an empty list gives 0, and a null list throws.
	/// </summary>
	public int TotalStrength()
	{
		int num = 0;
		for (int i = 0; i < this.strength_book.Count; i++)
		{
			num += this.strength_book[i].point;
		}
		return num;
	}

	public int TotalDexterity()
	{
		int num = 0;
		for (int i = 0; i < this.dexterity_book.Count; i++)
		{
			num += this.dexterity_book[i].point;
		}
		return num;
	}

	public int TotalVitality()
	{
		int num = 0;
		for (int i = 0; i < this.vitality_book.Count; i++)
		{
			num += this.vitality_book[i].point;
		}
		return num;
	}

	public int TotalEnergy()
	{
		int num = 0;
		for (int i = 0; i < this.energy_book.Count; i++)
		{
			num += this.energy_book[i].point;
		}
		return num;
	}
}

public class CharacterTangKinhCacBook
{
	public string id { get; set; }
	public int quantity_used { get; set; }
	public int point { get; set; }
}

public class CharacterCoefficientBonus
{
	/// <summary>
	/// Every multiplier starts at 1.0 so an unscaled instance leaves stats unchanged;
	/// base_attack_speed starts at 0.0 because it is a percent reduction, not a factor.
	/// </summary>
	public CharacterCoefficientBonus()
	{
		this.health = 1.0;
		this.hand_force = 1.0;
		this.physical_defense = 1.0;
		this.poison_resist = 1.0;
		this.water_resist = 1.0;
		this.fire_resist = 1.0;
		this.lighting_resist = 1.0;
		this.dodge_chance = 1.0;
		this.critical = 1.0;
		this.chimang = 1.0;
		this.accuracy = 1.0;
		this.chimang_resist = 1.0;
		this.ignore_chimang_resist = 1.0;
		this.ignore_poison_resist = 1.0;
		this.ignore_water_resist = 1.0;
		this.ignore_fire_resist = 1.0;
		this.ignore_lighting_resist = 1.0;
		this.base_attack_speed = 0.0;
		this.baseAttackSpeed = 1.0;
	}

	/// <summary>
	/// Scales a per-level growth factor to a level by raising it to the power (level - 1), so level
	/// 1 yields 1.0 for every stat. Example: health factor 1.05 at level 3 gives 1.05^2 = 1.1025.
	/// Level 0 or below gives a negative exponent and so a reciprocal.
	/// </summary>
	public CharacterCoefficientBonus(CharacterCoefficientBonus bossInfo, int level)
	{
		// Pre-decrement so the exponent is level - 1; the parameter is a local copy, so the
		// caller's value is unchanged.
		level = --level;
		this.health = Math.Pow(bossInfo.health, level);
		this.hand_force = Math.Pow(bossInfo.hand_force, level);
		this.physical_defense = Math.Pow(bossInfo.physical_defense, level);
		this.poison_resist = Math.Pow(bossInfo.poison_resist, level);
		this.water_resist = Math.Pow(bossInfo.water_resist, level);
		this.fire_resist = Math.Pow(bossInfo.fire_resist, level);
		this.lighting_resist = Math.Pow(bossInfo.lighting_resist, level);
		this.dodge_chance = Math.Pow(bossInfo.dodge_chance, level);
		this.critical = Math.Pow(bossInfo.critical, level);
		this.chimang = Math.Pow(bossInfo.chimang, level);
		this.accuracy = Math.Pow(bossInfo.accuracy, level);
		this.chimang_resist = Math.Pow(bossInfo.chimang_resist, level);
		this.ignore_chimang_resist = Math.Pow(bossInfo.ignore_chimang_resist, level);
		this.ignore_poison_resist = Math.Pow(bossInfo.ignore_poison_resist, level);
		this.ignore_water_resist = Math.Pow(bossInfo.ignore_water_resist, level);
		this.ignore_fire_resist = Math.Pow(bossInfo.ignore_fire_resist, level);
		this.ignore_lighting_resist = Math.Pow(bossInfo.ignore_lighting_resist, level);

		// base_attack_speed is read as a percentage reduction per level and only baseAttackSpeed
		// is set here, so base_attack_speed stays 0.0. Example: 10 at level 3 gives (90 / 100)^2 =
		// 0.81.
		this.baseAttackSpeed = Math.Pow((100.0 - bossInfo.base_attack_speed) / 100.0, level);
	}

	public double health { get; set; }
	public double hand_force { get; set; }
	public double physical_defense { get; set; }
	public double poison_resist { get; set; }
	public double water_resist { get; set; }
	public double fire_resist { get; set; }
	public double lighting_resist { get; set; }
	public double dodge_chance { get; set; }
	public double critical { get; set; }
	public double chimang { get; set; }
	public double accuracy { get; set; }
	public double chimang_resist { get; set; }
	public double ignore_chimang_resist { get; set; }
	public double ignore_poison_resist { get; set; }
	public double ignore_water_resist { get; set; }
	public double ignore_fire_resist { get; set; }
	public double ignore_lighting_resist { get; set; }
	public double base_attack_speed { get; set; }
	public double baseAttackSpeed { get; set; }
}

/// <summary>
/// Template of a hero class or mob (GameData.characters): base stats, growth per level and the
/// coefficients that turn the four base stats into battle stats.
/// </summary>
public class CharacterData
{
	public string id;
	public string code;
	public string name;
	/// <summary>
	/// Name shown for the character itself (heroes, followers), beside the class or mob name.
	/// </summary>
	public string characterName;
	public string description;
	/// <summary>
	/// THIEU_LAM, CAI_BANG, NGA_MY, DUONG_MON, VO_DANG, THIEN_VUONG, THIEN_NHAN, THUY_YEN, NGU_DOC,
	/// CON_LON, or another value for mobs and bosses.
	/// </summary>
	public string character_class;
	public bool female;

	public int range;
	/// <summary>
	/// Milliseconds per hit.
	/// </summary>
	public double attack_speed;
	public double movement_speed;

	public int strength;
	public int dexterity;
	public int vitality;
	public int energy;

	public double health_per_level;
	public double mana_per_level;
	public double physical_defense_perlevel;
	public double fire_resist_perlevel;
	public double water_resist_perlevel;
	public double poison_resist_perlevel;
	public double lighting_resist_perlevel;

	public double coefficient_strength;
	public double coefficient_dexterity;
	public double coefficient_energy;
	public double coefficient_vitality;
	public double coefficient_mana;
	public double coefficient_accuracy;
	public double coefficient_chi_damage;
	public double coefficient_res_chi_damage;

	/// <summary>
	/// Display name of the sect; a class with no sect name shows its character name.
	/// </summary>
	public string GetClassDescription
	{
		get { return ClassName(character_class) ?? (!string.IsNullOrEmpty(characterName) ? characterName : name); }
	}

	/// <summary>
	/// The class named by a class code of the data (character_class of characters, items, skills).
	/// </summary>
	public static CharacterClass ClassOfCode(string code)
	{
		switch (code)
		{
			case "THIEU_LAM":
				return CharacterClass.ThieuLam;
			case "CAI_BANG":
				return CharacterClass.CaiBang;
			case "NGA_MY":
				return CharacterClass.NgaMy;
			case "DUONG_MON":
				return CharacterClass.DuongMon;
			case "VO_DANG":
				return CharacterClass.VoDang;
			case "THIEN_VUONG":
				return CharacterClass.ThienVuong;
			case "THIEN_NHAN":
				return CharacterClass.ThienNhan;
			case "THUY_YEN":
				return CharacterClass.ThuyYen;
			case "NGU_DOC":
				return CharacterClass.NguDoc;
			case "CON_LON":
				return CharacterClass.ConLon;
			case "FOLLOWER":
				return CharacterClass.FOLLOWER;
		}
		return CharacterClass.None;
	}

	/// <summary>
	/// The sect's display name for a class code; null for a code that names no sect.
	/// </summary>
	public static string ClassName(string code)
	{
		switch (code)
		{
			case "THIEU_LAM":
				return GameText.CLASS_THIEULAM;
			case "CAI_BANG":
				return GameText.CLASS_CAIBANG;
			case "NGA_MY":
				return GameText.CLASS_NGAMY;
			case "DUONG_MON":
				return GameText.CLASS_DUONGMON;
			case "VO_DANG":
				return GameText.CLASS_VODANG;
			case "THIEN_VUONG":
				return GameText.CLASS_THIENVUONG;
			case "THIEN_NHAN":
				return GameText.CLASS_THIENNHAN;
			case "THUY_YEN":
				return GameText.CLASS_THUYYEN;
			case "NGU_DOC":
				return GameText.CLASS_NGUDOC;
			case "CON_LON":
				return "Côn Lôn";
		}
		return null;
	}

	/// <summary>
	/// Sprite of the sect's main stat, the same split as CharacterScript.MainStat: energy for Cai
	/// Bang and Vo Dang, strength for Thieu Lam, Nga My, Ngu Doc and Thien Nhan, dexterity for the
	/// rest.
	/// </summary>
	public string GetIconStat
	{
		get
		{
			switch (character_class)
			{
				case "CAI_BANG":
				case "VO_DANG":
					return "icon_stat_energy";
				case "THIEU_LAM":
				case "NGA_MY":
				case "NGU_DOC":
				case "THIEN_NHAN":
					return "icon_stat_strength";
			}
			return "icon_stat_dexterity";
		}
	}
}
