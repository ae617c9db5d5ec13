/*
 * Loads a battle map's background texture and its graph of move points, chooses which characters
 * to show for the current battle type, then loads the character and skill-effect asset bundles
 * those characters need and unloads those no longer needed. The LoadMap overloads form a chain.
 * The MapData version resolves the map script and the HUD title. The TypeBattle version skips the
 * reload when neither map nor type changed. The BattleMapScript version lays out the points, fills
 * listCharacterDataDisplay and starts ReloadRam. ReloadRam waits for the reload guarded by the
 * reloading flag, then DisplayMob spawns mobs on free points. Mob deaths are counted for
 * ReCreateMob, and some battle types add clone characters with random skills near a boss or in
 * pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleMapManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so it refers to the most recently awakened instance.
	/// </summary>
	public static BattleMapManager staticScript;

	public GameObject mapObj;

	public GameObject HudCurrentMap;

	public List<Transform> listPointMove = new List<Transform>();

	/// <summary>
	/// Set in StartLoadMap to the scale argument, or to 1 when that argument is not positive.
	/// </summary>
	private double mapScale;

	/// <summary>
	/// Mobs killed since the last respawn. MobDie increments it, and ReCreateMob spawns that many
	/// mobs and then resets it.
	/// </summary>
	private int numMobCreate;

	/// <summary>
	/// Cleared when a map starts loading. BeforeDisplayMob sets it one second after the mobs are
	/// spawned.
	/// </summary>
	public static bool loadDataMobSuccess;

	/// <summary>
	/// When true, CreateCharCloneWithCode gives each clone one random passive skill and one random
	/// damage skill.
	/// </summary>
	public bool LoadSkillClone = true;

	/// <summary>
	/// The map script most recently passed to LoadMap(BattleMapScript).
	/// </summary>
	public BattleMapScript mapDisplay = new BattleMapScript();

	/// <summary>
	/// Backing field for mapdata, whose setter also recomputes isChangeMap.
	/// </summary>
	private MapData _mapdata = new MapData();

	/// <summary>
	/// Battle type of the map currently loaded. LoadMap(BattleMapScript, TypeBattle) compares it
	/// with the next type to decide whether to reload.
	/// </summary>
	public static TypeBattle _typeBattle = TypeBattle.PvpResult;

	/// <summary>
	/// True when the last mapdata assignment changed the map id, or when there was no previous id.
	/// </summary>
	private bool isChangeMap = true;

	/// <summary>
	/// Point next to the boss, chosen in ShowBossHkNearPointS. OnCharFakeDie compares its position
	/// with the boss to pick the side where a dead clone reappears.
	/// </summary>
	[HideInInspector]
	public Transform pointShowBoss;

	/// <summary>
	/// Characters chosen for display, filled per battle type in LoadMap. DisplayMob prunes any
	/// entry without character data before spawning.
	/// </summary>
	public List<CharacterScript> listCharacterDataDisplay = new List<CharacterScript>();

	/// <summary>
	/// Character bundle codes from the last completed reload. The next reload compares its new list
	/// with these to decide what to load and what to unload.
	/// </summary>
	private List<string> _listCharCodeLoaded = new List<string>();

	/// <summary>
	/// Skill effect bundle codes from the last completed reload, used the same way as the character
	/// codes.
	/// </summary>
	private List<string> _listCharSkillCodeLoaded = new List<string>();

	private List<string> _listMyTeamCharLoaded = new List<string>();

	private List<string> _listMyTeamSkillLoaded = new List<string>();

	/// <summary>
	/// Clone templates built once per map load by GetInfoCharFakeBossHk and reused until
	/// isLoadedFakeChar is reset.
	/// </summary>
	private List<CharacterScript> listCharFake = new List<CharacterScript>();

	/// <summary>
	/// Skill bundle codes. GetCodeSkillByCode returns the first of these contained in a code, and
	/// Tong Kim reloads request all of them except "boss_hk".
	/// </summary>
	private List<string> listSkillCode = new List<string>
	{
		"thieulam", "vodang", "caibang", "ngamy", "duongmon", "ngudoc", "thiennhan", "thuyyen", "thienvuong", "boss_hk"
	};

	/// <summary>
	/// Character bundle codes that Tong Kim reloads request, unless GameSetting.ignoreLoadChar is
	/// set.
	/// </summary>
	private List<string> listCharCode = new List<string>
	{
		"thieulam_male", "vodang_male", "vodang_female", "ngudoc_male", "ngudoc_female", "caibang_male", "caibang_female", "duongmon_male", "duongmon_female", "ngamy_female",
		"thiennhan_male", "thiennhan_female", "thuyyen_female", "thienvuong_male"
	};

	/// <summary>
	/// Backing flag for IsChangeMap, which clears it when it is read.
	/// </summary>
	private bool _changeMap;

	/// <summary>
	/// True while ReloadLoadAllCharInBattle runs. A second reload started in that time waits or
	/// returns at once.
	/// </summary>
	private bool reloading;

	/// <summary>
	/// Reset on every LoadMap(BattleMapScript), so each map load builds a new random set of clone
	/// templates.
	/// </summary>
	private bool isLoadedFakeChar;

	/// <summary>
	/// Each entry joins the names of two clones from ShowPlayerPvpFakeInTongKim with a hyphen.
	/// CheckPointCanShowMob splits on the hyphen and compares either half with a point name.
	/// </summary>
	public List<string> listNamePvPClone = new List<string>();

	/// <summary>
	/// Bundle name of the texture currently shown. StartLoadMap does nothing when asked for this
	/// same name, and unloads this bundle once a different one is loaded.
	/// </summary>
	private string currentMapName = string.Empty;

	/// <summary>
	/// Characters for the next ReloadLoadAllCharInBattle to include. That method empties the list
	/// after use.
	/// </summary>
	private List<CharacterScript> charAdded;

	public bool isUsingMapDataResource;

	public MapData mapdata
	{
		get
		{
			return _mapdata;
		}
		set
		{
			// The old id is compared with the new one before it is replaced. For example, old "a"
			// and new "a" give false, while an empty or null old id always counts as a change.
			isChangeMap = (_mapdata == null || string.IsNullOrEmpty(_mapdata.id) || !_mapdata.id.Equals(value.id));
			_mapdata = value;
		}
	}

	public List<BattleMapInfo> listMapData
	{
		get
		{
			// Map size entries. StartLoadMap finds one by texture name to scale and crop the
			// texture.
			return GameManager.gameData.dataBattleForClient.listMapSizeData;
		}
	}

	public List<BattleCodeWithAtlas> listCodeAtlas
	{
		get
		{
			// With no data this returns a new empty list that is not stored, so callers can
			// iterate without a null check.
			if (GameManager.gameData.dataBattleForClient.listCodeAtlas == null)
			{
				return new List<BattleCodeWithAtlas>();
			}
			return GameManager.gameData.dataBattleForClient.listCodeAtlas;
		}
	}

	/// <summary>
	/// Linear search for an entry matching both code and type. With no match the code itself comes
	/// back, so "x" with no MOB entry returns "x" and an unmapped code names its own bundle.
	/// </summary>
	public string GetAtlasByCode(string code, BattleCodeWithAtlas.TypeAtlas type = BattleCodeWithAtlas.TypeAtlas.MOB)
	{
		for (int i = 0; i < listCodeAtlas.Count; i++)
		{
			if (listCodeAtlas[i].code.Equals(code) && listCodeAtlas[i].Type.Equals(type))
			{
				return listCodeAtlas[i].atlas;
			}
		}
		return code;
	}

	public bool IsChangeMap
	{
		get
		{
			// Reading returns true once after it was set and clears it, so only the first reader
			// after a map load sees the change.
			if (_changeMap)
			{
				_changeMap = false;
				return true;
			}
			return _changeMap;
		}
		set
		{
			_changeMap = value;
		}
	}

	private void Awake()
	{
		// Set in Awake so the static is ready before any Start method in the scene reads it.
		staticScript = this;
	}

	private void Start()
	{
		// Gives this panel a negative sorting order so it draws behind panels with a higher order.
		GetComponent<UIPanel>().sortingOrder = -2;
	}

	public bool LoadMap(MapData mapData, int type)
	{
		TypeBattle typeBattle = (TypeBattle)type;
		// A map code "map_005" looks up the client id "bg_map_005". A missing script, or one with
		// an empty clientId, falls back to "bg_map_001".
		BattleMapScript battleMapScript = BattleManager.StaticScript.GetMapScriptByClientId(string.Concat("bg_", mapData.code));
		if (battleMapScript == null || string.IsNullOrEmpty(battleMapScript.clientId))
		{
			battleMapScript = BattleManager.StaticScript.GetMapScriptByClientId("bg_map_001");
		}
		// This must come before the delegation, because the setter updates isChangeMap, which the
		// next overload checks.
		mapdata = mapData;
		string mapName = mapData.name;
		// Each battle type below replaces the map's own name with a fixed title. Types not listed
		// keep mapData.name.
		if (typeBattle == TypeBattle.PhongLangDo || typeBattle == TypeBattle.PhongLangDoBoss)
		{
			mapName = GameText.Title_PhongLangDo;
		}
		if (typeBattle == TypeBattle.TongKim)
		{
			mapName = GameText.Title_TongKim;
		}
		if (typeBattle == TypeBattle.BossHk)
		{
			// The boss title depends on the boss controller: ClanWar first, then BossSatThu, then
			// the isBossHk flag, and otherwise the generic boss title.
			if (BattleBossHkController.StaticScript.WsBossType == BattleBossHkController.WebsocketBossType.ClanWar)
			{
				mapName = GameText.Title_ClanWar;
			}
			else if (BattleBossHkController.StaticScript.WsBossType == BattleBossHkController.WebsocketBossType.BossSatThu)
			{
				mapName = GameText.Title_BossSatThu;
			}
			else if (BattleBossHkController.StaticScript.isBossHk)
			{
				mapName = GameText.Title_BossHK;
			}
			else
			{
				mapName = GameText.Title_Boss;
			}
		}
		if (typeBattle == TypeBattle.ToDoi)
		{
			mapName = GameText.Title_GodTower;
		}
		if (typeBattle == TypeBattle.ThienTamThap)
		{
			mapName = GameText.Title_ThienTamThap;
		}
		if (typeBattle == TypeBattle.SanHeo)
		{
			mapName = GameText.Title_GoldenPig;
		}
		if (typeBattle == TypeBattle.PvpResult)
		{
			// PvP results take the name stored on the PvP controller, not a fixed title.
			mapName = BattlePvpController.StaticScript.mapName;
		}
		if (typeBattle == TypeBattle.ViemDe)
		{
			mapName = GameText.Title_ViemDe;
		}
		HudInfoCurrentMap.StaticScript.LoadInfo(mapName, string.Empty);
		HudController.staticScript.CheckMapBossSatThu();
		// Ends in LoadMap(BattleMapScript, TypeBattle), which may return false when nothing
		// changed.
		return LoadMap(battleMapScript, typeBattle);
	}

	public bool LoadMap(BattleMapScript map, TypeBattle typeNext)
	{
		// Returns false without touching anything when the map id is unchanged and the battle type
		// is the same.
		if (!isChangeMap && typeNext == _typeBattle)
		{
			return false;
		}
		_typeBattle = typeNext;
		if (_typeBattle != TypeBattle.BossHk)
		{
			// The shared boss object is cleared for every battle type except BossHk.
			BattleManager.StaticScript.ObjBossHK = null;
		}
		return LoadMap(map);
	}

	public bool LoadMap(BattleMapScript map)
	{
		if (SystemManager.staticScript != null)
		{
			// This loading screen stays up until BeforeDisplayMob hides it after the mobs are
			// spawned.
			SystemManager.staticScript.LoadingScreenWithBackground.SetActive(true, string.Empty);
		}
		// Stops boss placement and Tong Kim clone placement left from the previous map. Both were
		// started by name, which stopping by name requires.
		StopCoroutine("ShowBossHkNearPointS");
		StopCoroutine("ShowPlayerPvpFakeInTongKim");
		string linkImg = map.linkImg;
		double num = map.scale;
		// The scale is rounded to two decimals through string formatting, so 1.237 becomes 1.24.
		// The texture loads in a coroutine, so the rest of this method runs before the texture is
		// in place.
		LoadMap(linkImg, float.Parse(num.ToString("0.00")), map);
		mapDisplay = map;
		// When the point list is missing, this returns false after the texture load has already
		// started and mapDisplay has been replaced.
		if (map.listPoint == null)
		{
			DebugManager.staticScript.DebugLogError("can't find list point");
			return false;
		}
		isLoadedFakeChar = false;
		List<Transform> list = new List<Transform>();
		// GetPoint creates and activates point objects as needed, so the first listPoint.Count
		// entries of listPointMove end up active.
		for (int i = 0; i < map.listPoint.Count; i++)
		{
			list.Add(GetPoint(i));
		}
		// Points beyond the new map's count are hidden and their links cleared, so a smaller map
		// leaves no leftover points reachable.
		if (listPointMove.Count > list.Count)
		{
			for (int j = list.Count; j < listPointMove.Count; j++)
			{
				listPointMove[j].gameObject.SetActive(false);
				listPointMove[j].GetComponent<BattlePositionMoveScript>().PositionCanMove.Clear();
			}
		}
		// Removes destroyed transforms. Walking backwards keeps the remaining indices valid during
		// removal.
		for (int num2 = listPointMove.Count - 1; num2 >= 0; num2--)
		{
			if (listPointMove[num2] == null)
			{
				listPointMove.RemoveAt(num2);
			}
		}
		Transform transform = null;
		List<Transform> list2 = new List<Transform>();
		for (int k = 0; k < list.Count; k++)
		{
			transform = list[k];
			// x is parsed from its default string form, while y and z are rounded to whole
			// numbers, so a y of 12.6 becomes 13.
			transform.localPosition = new Vector3(float.Parse(map.listPoint[k].x.ToString()), float.Parse(map.listPoint[k].y.ToString("0")), float.Parse(map.listPoint[k].z.ToString("0")));
			transform.GetComponent<BattlePositionMoveScript>().canTele = map.listPoint[k].canTele;
			list2 = new List<Transform>();
			for (int l = 0; l < map.listPoint[k].posCanMove.Count; l++)
			{
				// posCanMove holds point indices as strings. GetPoint creates a point when the
				// index equals the list count, so a link can target a point placed later in this
				// loop.
				list2.Add(GetPoint(int.Parse(map.listPoint[k].posCanMove[l])));
			}
			transform.GetComponent<BattlePositionMoveScript>().PositionCanMove = list2;
			transform.GetComponent<BattlePositionMoveScript>().mobRangeRun = map.listPoint[k].rangeRun;
		}
		// Hides all characters and empties every point's mob list before the new set of mobs is
		// chosen.
		BattleManager.StaticScript.HiddenAllListChar();
		for (int m = 0; m < listPointMove.Count; m++)
		{
			listPointMove[m].GetComponent<BattlePositionMoveScript>().listMob.Clear();
		}
		loadDataMobSuccess = false;
		// With no logged-in player, listCharacterDataDisplay keeps its previous content. Battle
		// types not matched below also keep the previous list.
		if (GameManager.playerUser != null)
		{
			if (_typeBattle == TypeBattle.Mob)
			{
				listCharacterDataDisplay = GameManager.gameData.GetMobsByIds(mapdata.list_mob);
			}
			if (_typeBattle == TypeBattle.Boss)
			{
				List<CharacterScript> list4;
				list4 = new List<CharacterScript>();
				listCharacterDataDisplay = list4;
				listCharacterDataDisplay.Add(GameManager.gameData.GetMobById(mapdata.boss_id));
			}
			if (_typeBattle == TypeBattle.PvpResult)
			{
				// PvP results clear the existing list object in place rather than assigning a new
				// one.
				listCharacterDataDisplay.Clear();
			}
			if (_typeBattle == TypeBattle.BossHk)
			{
				CharacterScript charBossHk = BattleBossHkController.StaticScript.charBossHk;
				// A BossHk battle whose boss has no id shows no characters.
				if (string.IsNullOrEmpty(charBossHk.id))
				{
					listCharacterDataDisplay = new List<CharacterScript>();
				}
				else
				{
					List<CharacterScript> list4;
					list4 = new List<CharacterScript>();
					listCharacterDataDisplay = list4;
					listCharacterDataDisplay.Add(charBossHk);
				}
			}
			if (_typeBattle == TypeBattle.PhongLangDo)
			{
				listCharacterDataDisplay = GameManager.gameData.GetMobsByIds(mapdata.list_mob);
			}
			if (_typeBattle == TypeBattle.PhongLangDoBoss)
			{
				List<CharacterScript> list4;
				list4 = new List<CharacterScript>();
				listCharacterDataDisplay = list4;
				listCharacterDataDisplay.Add(GameManager.gameData.GetMobById(mapdata.boss_id));
			}
			if (_typeBattle == TypeBattle.TongKim)
			{
				listCharacterDataDisplay = GameManager.gameData.GetMobsByIds(mapdata.list_mob);
			}
			if (_typeBattle == TypeBattle.ToDoi)
			{
				listCharacterDataDisplay = GameManager.gameData.GetMobsByIds(mapdata.list_mob);
			}
			if (_typeBattle == TypeBattle.ThienTamThap)
			{
				listCharacterDataDisplay = GameManager.gameData.GetMobsByIds(mapdata.list_mob);
			}
			if (_typeBattle == TypeBattle.SanHeo)
			{
				listCharacterDataDisplay = GameManager.gameData.GetMobsByIds(mapdata.list_mob);
			}
			if (_typeBattle == TypeBattle.ViemDe)
			{
				// ViemDe takes its characters from the map data's extra character list, not from
				// mob ids.
				listCharacterDataDisplay = mapdata.ListCharLoadMore;
			}
		}
		// Loading continues in ReloadRam, so this method returns true before any asset or mob is
		// ready.
		StartCoroutine(ReloadRam());
		// The next read of IsChangeMap reports this load once.
		IsChangeMap = true;
		return true;
	}

	private IEnumerator ReloadRam()
	{
		// With no logged-in player nothing is reloaded or spawned, and the loading screen shown by
		// LoadMap is not hidden here.
		if (GameManager.playerUser == null)
		{
			yield break;
		}
		BattleManager.StaticScript.PlayerFollow = null;
		// Waits for the asset reload to finish before FirstLoadMain and spawning. The added
		// character is a new empty CharacterScript.
		yield return StartCoroutine(ReloadCharInBattle(new CharacterScript()));
		BattleManager.StaticScript.FirstLoadMain();
		// Mob count per type: the map's mob field for Mob and PhongLangDo, 10 for TongKim, 0 for
		// PvpResult and ViemDe, and 1 for the other types listed.
		switch (_typeBattle)
		{
		case TypeBattle.Mob:
			DisplayMob(mapdata.mob);
			break;
		case TypeBattle.Boss:
			DisplayMob(1);
			break;
		case TypeBattle.PvpResult:
			DisplayMob(0);
			break;
		case TypeBattle.BossHk:
			DisplayMob(1);
			break;
		case TypeBattle.PhongLangDo:
			DisplayMob(mapdata.mob);
			break;
		case TypeBattle.PhongLangDoBoss:
			DisplayMob(1);
			break;
		case TypeBattle.TongKim:
			DisplayMob(10);
			break;
		case TypeBattle.ToDoi:
			DisplayMob(1);
			break;
		case TypeBattle.ThienTamThap:
			DisplayMob(1);
			break;
		case TypeBattle.SanHeo:
			DisplayMob(1);
			break;
		case TypeBattle.ViemDe:
			DisplayMob(0);
			break;
		}
	}

	/// <summary>
	/// Case-insensitive substring match in listSkillCode order. For example, "Vodang_female" gives
	/// "vodang", and a code with no match gives an empty string.
	/// </summary>
	private string GetCodeSkillByCode(string code)
	{
		for (int i = 0; i < listSkillCode.Count; i++)
		{
			if (code.ToLower().Contains(listSkillCode[i].ToLower()))
			{
				return listSkillCode[i];
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Adds the character's bundle code and the bundle codes of its skills to the two lists,
	/// skipping duplicates. A null character or null characterData adds nothing.
	/// </summary>
	private void AddCodeChar(CharacterScript character, ref List<string> listCodeNew, ref List<string> listCodeSkillNew)
	{
		if (character == null)
		{
			return;
		}
		if (character.characterData == null)
		{
			return;
		}
		// Character codes go through the MOB atlas mapping before they are stored.
		string code = GetAtlasByCode(character.characterData.code);
		if (!listCodeNew.Exists((string x) => x.Equals(code)))
		{
			listCodeNew.Add(code);
		}
		// When any left frame id is set, every left frame entry is looked up in the player's
		// skills and, when a party exists, in the party's skills. Otherwise the left_skill list is
		// used.
		List<string> list = new List<string>();
		for (int i = 0; i < character.left_frame.Count; i++)
		{
			if (!string.IsNullOrEmpty(character.left_frame[i]))
			{
				list.Add(character.left_frame[i]);
			}
		}
		if (list.Count > 0)
		{
			for (int j = 0; j < character.left_frame.Count; j++)
			{
				AddSkillCodeToList(GameManager.playerUser.GetSkillById(character.left_frame[j]), ref listCodeSkillNew);
				if (GameManager.partyUser != null)
				{
					AddSkillCodeToList(GameManager.partyUser.GetSkillById(character.left_frame[j]), ref listCodeSkillNew);
				}
			}
		}
		else
		{
			if (character.left_skill != null)
			{
				// Null entries are removed from the character's own left_skill list, not from a
				// copy.
				for (int num = character.left_skill.Count - 1; num >= 0; num--)
				{
					if (character.left_skill[num] == null)
					{
						character.left_skill.RemoveAt(num);
					}
				}
			}
			if (character.left_skill != null && character.left_skill.Count > 0)
			{
				for (int k = 0; k < character.left_skill.Count; k++)
				{
					AddSkillCodeToList(character.left_skill[k], ref listCodeSkillNew);
				}
			}
		}
		List<string> list2 = new List<string>();
		for (int l = 0; l < character.right_frame.Count; l++)
		{
			if (!string.IsNullOrEmpty(character.right_frame[l]))
			{
				list2.Add(character.right_frame[l]);
			}
		}
		if (list2.Count > 0)
		{
			bool flag = false;
			// Walks the right frame from the end and adds only the skill of the last non-empty id,
			// looked up in the player's skills. For ["a", "", "b"], only "b" is used.
			for (int num2 = character.right_frame.Count - 1; num2 >= 0; num2--)
			{
				if (!flag && !string.IsNullOrEmpty(character.right_frame[num2]))
				{
					AddSkillCodeToList(GameManager.playerUser.GetSkillById(character.right_frame[num2]), ref listCodeSkillNew);
					flag = true;
				}
			}
		}
		else
		{
			if (character.right_skill != null)
			{
				// Null entries are removed from the character's own right_skill list, as on the
				// left side.
				for (int num3 = character.right_skill.Count - 1; num3 >= 0; num3--)
				{
					if (character.right_skill[num3] == null)
					{
						character.right_skill.RemoveAt(num3);
					}
				}
			}
			if (character.right_skill != null && character.right_skill.Count > 0)
			{
				for (int m = 0; m < character.right_skill.Count; m++)
				{
					AddSkillCodeToList(character.right_skill[m], ref listCodeSkillNew);
				}
			}
		}
		// The general skills list is added whatever the frames held.
		if (!MzUtilities.IsNullOrEmpty(character.skills))
		{
			for (int n = 0; n < character.skills.Count; n++)
			{
				AddSkillCodeToList(character.skills[n], ref listCodeSkillNew);
			}
		}
	}

	private void AddSkillCodeToList(SkillScript skill, ref List<string> listSkillCode)
	{
		// Nothing is added while effects are turned off. Since "other" is also skipped then, the
		// skill list stays empty.
		if (skill != null && !GameSetting.turnOffEffect)
		{
			// The skill code first becomes a sect code, then goes through the SKILL atlas mapping.
			// A skill with no listed sect gives an empty code, which the load step skips.
			string skillCode = GetAtlasByCode(GetCodeSkillByCode(skill.skillData.code), BattleCodeWithAtlas.TypeAtlas.SKILL);
			if (!listSkillCode.Exists((string x) => x.Equals(skillCode)))
			{
				listSkillCode.Add(skillCode);
			}
		}
	}

	public IEnumerator ReloadCharInBattle()
	{
		// Waits a single 0.1 second step when a reload is running. The started reload returns at
		// once if the flag is still set by then.
		if (reloading)
		{
			yield return new WaitForSeconds(0.1f);
		}
		yield return StartCoroutine("ReloadLoadAllCharInBattle");
	}

	public IEnumerator ReloadCharInBattle(CharacterScript charAdded)
	{
		List<CharacterScript> list = new List<CharacterScript>();
		// Wraps the one character in a list for the list overload.
		list.Add(charAdded);
		yield return StartCoroutine(ReloadCharInBattle(list));
	}

	public IEnumerator ReloadCharInBattle(List<CharacterScript> charAdded)
	{
		// Polls in 0.1 second steps until no reload is running, so this request is queued rather
		// than dropped.
		while (reloading)
		{
			yield return new WaitForSeconds(0.1f);
		}
		// The reload reads this field rather than a parameter, so the list stored here is what it
		// includes.
		this.charAdded = charAdded;
		yield return StartCoroutine("ReloadLoadAllCharInBattle");
	}

	public IEnumerator ReloadLoadAllCharInBattle()
	{
		// A reload already in progress makes this call end immediately without loading anything.
		if (reloading)
		{
			yield break;
		}
		reloading = true;
		List<string> listCodeNew = new List<string>();
		List<string> listCodeSkillNew = new List<string>();
		if (!GameSetting.turnOffEffect)
		{
			// "other" is requested on every reload while effects are on.
			listCodeSkillNew.Add("other");
		}
		AddCodeChar(GameManager.playerUser.mainChar, ref listCodeNew, ref listCodeSkillNew);
		if (charAdded != null)
		{
			for (int j = 0; j < charAdded.Count; j++)
			{
				AddCodeChar(charAdded[j], ref listCodeNew, ref listCodeSkillNew);
			}
			// Emptied after use so a later reload does not include these characters again.
			charAdded = new List<CharacterScript>();
		}
		if (GameManager.playerUser.followerChar != null)
		{
			AddCodeChar(GameManager.playerUser.followerChar, ref listCodeNew, ref listCodeSkillNew);
		}
		for (int i = 0; i < listCharacterDataDisplay.Count; i++)
		{
			AddCodeChar(listCharacterDataDisplay[i], ref listCodeNew, ref listCodeSkillNew);
		}
		// BossHk battles also need the bundles of the random clone templates that attack the boss.
		if (_typeBattle == TypeBattle.BossHk)
		{
			List<CharacterScript> infoCharFakeBossHk = GetInfoCharFakeBossHk();
			for (int k = 0; k < infoCharFakeBossHk.Count; k++)
			{
				AddCodeChar(infoCharFakeBossHk[k], ref listCodeNew, ref listCodeSkillNew);
			}
		}
		if (_typeBattle == TypeBattle.ToDoi)
		{
			AddCodeChar(GameManager.partyUser.characters[0], ref listCodeNew, ref listCodeSkillNew);
		}
		if (_typeBattle == TypeBattle.ThienTamThap)
		{
			AddCodeChar(GameManager.playerUser.followerChar, ref listCodeNew, ref listCodeSkillNew);
		}
		if (_typeBattle == TypeBattle.SanHeo)
		{
			AddCodeChar(GameManager.playerUser.followerChar, ref listCodeNew, ref listCodeSkillNew);
		}
		if (_typeBattle == TypeBattle.PvpResult)
		{
			// PvP results discard everything collected above and rebuild both lists only from the
			// characters in the PvP battle.
			listCodeNew.Clear();
			listCodeSkillNew.Clear();
			_listMyTeamCharLoaded.Clear();
			_listMyTeamSkillLoaded.Clear();
			if (!GameSetting.turnOffEffect)
			{
				listCodeSkillNew.Add("other");
			}
			for (int l = 0; l < BattlePvpController.StaticScript.listCharInBattle.Count; l++)
			{
				AddCodeChar(BattlePvpController.StaticScript.listCharInBattle[l], ref listCodeNew, ref listCodeSkillNew);
			}
		}
		if (_typeBattle == TypeBattle.TongKim)
		{
			// Tong Kim requests every sect skill bundle except "boss_hk", and every listed
			// character bundle unless ignoreLoadChar is set, since clones of any kind may appear.
			for (int j = 0; j < listSkillCode.Count; j++)
			{
				if (!listSkillCode[j].Equals("boss_hk") && !listCodeSkillNew.Exists((string x) => x.Equals(listSkillCode[j])) && !GameSetting.turnOffEffect)
				{
					listCodeSkillNew.Add(listSkillCode[j]);
				}
			}
			if (!GameSetting.ignoreLoadChar)
			{
				for (int j = 0; j < listCharCode.Count; j++)
				{
					if (!listCodeNew.Exists((string x) => x.Equals(listCharCode[j])))
					{
						listCodeNew.Add(listCharCode[j]);
					}
				}
			}
		}
		for (int m = 0; m < listCodeNew.Count; m++)
		{
			// Only codes absent from the previous reload are loaded. Each load finishes before the
			// next starts.
			if (!_listCharCodeLoaded.Exists((string x) => x.Equals(listCodeNew[m])))
			{
				yield return StartCoroutine(AssetBundleManager.staticScript.LoadBundle(listCodeNew[m], VLAssetBundleType.Character));
			}
		}
		for (int n = 0; n < listCodeSkillNew.Count; n++)
		{
			// A skill bundle is loaded together with its sect's effect definitions. Empty codes
			// are skipped.
			if (!_listCharSkillCodeLoaded.Exists((string x) => x.Equals(listCodeSkillNew[n])) && !string.IsNullOrEmpty(listCodeSkillNew[n]))
			{
				yield return StartCoroutine(AssetBundleManager.staticScript.LoadBundle(listCodeSkillNew[n], VLAssetBundleType.EffectSkill));
				yield return StartCoroutine(VL_EffectsManager.staticScript.LoadSkillsBySect(listCodeSkillNew[n]));
			}
		}
		// Codes loaded before but absent now are dropped from the character controller and
		// collected, so every battle character can release them too.
		List<string> listCharUnload = new List<string>();
		if (_listCharCodeLoaded.Count > 0)
		{
			for (int num2 = 0; num2 < _listCharCodeLoaded.Count; num2++)
			{
				if (listCodeNew.Find((string x) => x.Equals(_listCharCodeLoaded[num2])) == null)
				{
					VLCharacterController.UnloadCharSectionByName(_listCharCodeLoaded[num2]);
					listCharUnload.Add(_listCharCodeLoaded[num2]);
				}
			}
		}
		for (int num3 = 0; num3 < BattleManager.StaticScript.listCharacter.Count; num3++)
		{
			BattleManager.StaticScript.listCharacter[num3].GetComponent<BattleCharacterAnimation>().charController.UnloadData(listCharUnload);
		}
		if (_listCharSkillCodeLoaded.Count > 0)
		{
			for (int num4 = 0; num4 < _listCharSkillCodeLoaded.Count; num4++)
			{
				// Skill codes absent from the new list have their effects and bundle unloaded.
				if (listCodeSkillNew.Find((string x) => x.Equals(_listCharSkillCodeLoaded[num4])) == null)
				{
					VL_EffectsManager.staticScript.UnLoadSkillsBySect(_listCharSkillCodeLoaded[num4]);
					AssetBundleManager.staticScript.UnloadBundle(_listCharSkillCodeLoaded[num4], VLAssetBundleType.EffectSkill, true);
				}
			}
		}
		// The new lists become the loaded lists, so the next reload compares against them.
		_listCharCodeLoaded = listCodeNew;
		_listCharSkillCodeLoaded = listCodeSkillNew;
		string winRate = string.Empty;
		// The win rate is shown only in Mob and Boss battles. Other types send an empty string,
		// which clears the text.
		if (_typeBattle == TypeBattle.Mob || _typeBattle == TypeBattle.Boss)
		{
			winRate = GameText.Hud_Winrate + ": ";
			int myRate = GetWinRate();
			winRate += myRate.ToString("0");
			winRate += "%";
		}
		HudInfoCurrentMap.StaticScript.LoadPercentWin(winRate);
		if (GameSetting.ignoreLoadChar)
		{
			// With ignoreLoadChar set, an extra 0.3 seconds pass before the flag is cleared.
			yield return new WaitForSeconds(0.3f);
		}
		reloading = false;
	}

	/// <summary>
	/// Combined power of the main and follower characters as a percentage of the current map's
	/// force, clamped to 0 to 100 and rounded up. Power 1501 against force 2000 gives 75.05, shown
	/// as 76.
	/// </summary>
	public int GetWinRate()
	{
		int num = GameManager.playerUser.mainChar.numMetaPower;
		if (GameManager.playerUser.followerChar != null)
		{
			num += GameManager.playerUser.followerChar.numMetaPower;
		}
		// Reads the map from the player's current_map_id, not from mapdata. A zero force with
		// positive power divides to infinity, which clamps to 100.
		MapData mapData = GameManager.gameData.GetMapData(GameManager.playerUser.userMapInfo.current_map_id);
		float num2 = num * 100f / mapData.force;
		if (num2 > 100f)
		{
			num2 = 100f;
		}
		if (num2 < 0f)
		{
			num2 = 0f;
		}
		return Mathf.CeilToInt(num2);
	}

	public List<Transform> GetListTele()
	{
		List<Transform> list = new List<Transform>();
		// Scans the direct children of this transform rather than listPointMove. It keeps active
		// children that have a BattlePositionMoveScript with canTele set.
		for (int i = 0; i < base.transform.childCount; i++)
		{
			Transform child = base.transform.GetChild(i);
			if (child.gameObject.activeSelf && child.GetComponent<BattlePositionMoveScript>() != null && child.GetComponent<BattlePositionMoveScript>().canTele)
			{
				list.Add(child);
			}
		}
		return list;
	}

	public Transform GetPoint(int index)
	{
		// index must be at most listPointMove.Count, because only one point is added per call.
		// With a count of 5, index 5 creates a point named "5" at position 5.
		if (index >= listPointMove.Count)
		{
			GameObject gameObject = new GameObject();
			gameObject.transform.name = index.ToString();
			gameObject.transform.parent = base.transform;
			gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
			gameObject.AddComponent<BattlePositionMoveScript>();
			gameObject.transform.localPosition = Vector3.zero;
			listPointMove.Add(gameObject.transform);
		}
		// Activates the point on every call, including existing ones.
		listPointMove[index].gameObject.SetActive(true);
		return listPointMove[index];
	}

	public Transform GetPointNew()
	{
		// Removes destroyed transforms, then reuses the first inactive point. When none is
		// inactive, it appends a new point through GetPoint.
		for (int num = listPointMove.Count - 1; num >= 0; num--)
		{
			if (listPointMove[num] == null)
			{
				listPointMove.RemoveAt(num);
			}
		}
		Transform transform = null;
		for (int i = 0; i < listPointMove.Count; i++)
		{
			if (!listPointMove[i].gameObject.activeSelf)
			{
				transform = listPointMove[i];
				break;
			}
		}
		if (transform != null)
		{
			transform.gameObject.SetActive(true);
			return transform;
		}
		return GetPoint(listPointMove.Count);
	}

	public void ClearData()
	{
		// Clears the texture and hides and unlinks all points. currentMapName is left as it is.
		mapObj.GetComponent<UITexture>().mainTexture = null;
		foreach (Transform point in listPointMove)
		{
			point.GetComponent<BattlePositionMoveScript>().PositionCanMove.Clear();
			point.gameObject.SetActive(false);
		}
	}

	public void LoadMap(string mapName, float scale, BattleMapScript mapdisplay)
	{
		// Starts the load without waiting, so the caller continues before the texture appears.
		StartCoroutine(StartLoadMap(mapName, scale, mapdisplay));
	}

	private IEnumerator StartLoadMap(string mapName, float scale, BattleMapScript mapdisplay)
	{
		// A request for the name already shown changes nothing, including the scale.
		if (!currentMapName.Equals(mapName))
		{
			yield return StartCoroutine(AssetBundleManager.staticScript.LoadBundle(mapName, VLAssetBundleType.Map));
			Texture map = AssetBundleManager.staticScript.LoadTexture(mapName);
			// The old bundle is unloaded only after the new texture is obtained, and only when a
			// texture was showing and a name was recorded.
			if (mapObj.GetComponent<UITexture>().mainTexture != null && !string.IsNullOrEmpty(currentMapName))
			{
				AssetBundleManager.staticScript.UnloadBundle(currentMapName, VLAssetBundleType.Map, true);
			}
			currentMapName = mapName;
			mapObj.GetComponent<UITexture>().mainTexture = map;
			mapObj.GetComponent<UITexture>().width = map.width;
			mapObj.GetComponent<UITexture>().height = map.height;
			mapScale = ((scale > 0f) ? scale : 1f);
			// When a size entry matches the texture name, the texture is stretched to the entry's
			// size and cropped to that size's share of a 1024 or 2048 square. Width 1500 on a 1024
			// texture gives scaleX of about 1.465 and a uv width of about 0.732.
			BattleMapInfo mapData = listMapData.Find((BattleMapInfo x) => x.name.Equals(map.name));
			float scaleX = 1f;
			float scaleY = 1f;
			if (mapData != null)
			{
				scaleX = (float)mapData.width / ((float)map.width * 1f);
				scaleY = (float)mapData.height / ((float)map.height * 1f);
				mapObj.GetComponent<UITexture>().uvRect = new Rect(0f, 0f, (float)mapData.width / GetCurrentSize(mapData.width), (float)mapData.height / GetCurrentSize(mapData.height));
			}
			// Tiling is used when the map scale exceeds 1 or the entry is wider than the texture.
			if ((mapdisplay != null && mapdisplay.scale > 1.0) || (mapData != null && mapData.width > map.width))
			{
				mapObj.GetComponent<UITexture>().type = UIBasicSprite.Type.Tiled;
			}
			else
			{
				mapObj.GetComponent<UITexture>().type = UIBasicSprite.Type.Simple;
			}
			// Final scale multiplies the entry factor by the scale argument, so 1.465 at scale 1.2
			// gives about 1.758 on x.
			mapObj.transform.localScale = new Vector3(scaleX * scale, scaleY * scale, 1f);
		}
		else
		{
			yield return null;
		}
	}

	public void DisplayMob(int numofMob)
	{
		string empty = string.Empty;
		// Walks backwards so removal keeps indices valid. Every entry whose parent_id has no
		// character data is dropped, and all such ids are gathered into one error message.
		for (int num = listCharacterDataDisplay.Count - 1; num >= 0; num--)
		{
			CharacterData characterData = GameManager.gameData.GetCharacterData(listCharacterDataDisplay[num].parent_id);
			if (characterData == null)
			{
				if (string.IsNullOrEmpty(empty))
				{
					empty = "Mob error: ";
				}
				empty = empty + listCharacterDataDisplay[num].id + ", ";
				listCharacterDataDisplay.RemoveAt(num);
			}
		}
		if (!string.IsNullOrEmpty(empty))
		{
			DebugManager.staticScript.DebugLogError(empty);
		}
		// Spawning starts in a coroutine, so this returns before any mob appears.
		StartCoroutine(BeforeDisplayMob(numofMob));
	}

	private IEnumerator BeforeDisplayMob(int numofMob)
	{
		// Waits one frame before spawning.
		yield return null;
		if (_typeBattle == TypeBattle.TongKim)
		{
			// In Tong Kim the clone pairs are placed first, so CreateMob can avoid the points they
			// use.
			yield return StartCoroutine("ShowPlayerPvpFakeInTongKim");
		}
		for (int i = 0; i < numofMob; i++)
		{
			CreateMob();
		}
		if (_typeBattle == TypeBattle.BossHk)
		{
			// Places the boss next to the player's current point.
			ShowBossHkNearPoint(BattleManager.StaticScript._pointNow);
		}
		// Loading counts as finished one second after spawning, and only then is the loading
		// screen hidden.
		yield return new WaitForSeconds(1f);
		loadDataMobSuccess = true;
		if (SystemManager.staticScript != null)
		{
			SystemManager.staticScript.LoadingScreenWithBackground.SetActive(false, string.Empty);
		}
	}

	public void CreateMob()
	{
		// Nothing spawns without a player or without characters to show.
		if (GameManager.playerUser == null || listCharacterDataDisplay == null || listCharacterDataDisplay.Count == 0)
		{
			return;
		}
		// Loops until a point passes every check, picking each point with a 1-in-4 chance. If no
		// point can ever qualify, because all are teleports, full, inactive, the player's own
		// point or used by Tong Kim clones, it returns without spawning.
		while (true)
		{
			bool anyPointFits = false;
			for (int i = 0; i < listPointMove.Count; i++)
			{
				bool flag = UnityEngine.Random.Range(0, 100) % 4 == 0;
				bool flag2 = true;
				if (_typeBattle == TypeBattle.TongKim)
				{
					// In Tong Kim, a point used by a clone pair does not fit.
					flag2 = !CheckPointCanShowMob(listPointMove[i].name);
				}
				// A point fits when it is not a teleport, is not the player's current point, has
				// room for a mob and is active.
				bool pointFits = flag2 && !listPointMove[i].GetComponent<BattlePositionMoveScript>().canTele && !BattleManager.StaticScript._pointNow.name.Equals(listPointMove[i].name) && listPointMove[i].GetComponent<BattlePositionMoveScript>().CanAddMob && listPointMove[i].gameObject.activeSelf;
				anyPointFits = anyPointFits || pointFits;
				if (flag && pointFits)
				{
					CharacterScript character = new CharacterScript();
					if (_typeBattle == TypeBattle.ToDoi)
					{
						character = BattleToDoiController.StaticScript.CharacterWillDisplay;
					}
					else if (_typeBattle == TypeBattle.ThienTamThap)
					{
						character = BattleThienTamThapController.StaticScript.CharacterWillDisplay;
					}
					else if (_typeBattle == TypeBattle.SanHeo)
					{
						character = BattleSanHeoController.StaticScript.CharacterWillDisplay;
					}
					else
					{
						// Random.Range with ints excludes the upper bound, so any entry of
						// listCharacterDataDisplay can be picked. With one entry no roll is made.
						character = listCharacterDataDisplay[listCharacterDataDisplay.Count > 1 ? UnityEngine.Random.Range(0, listCharacterDataDisplay.Count) : 0];
					}
					// Each call spawns at most one mob, then returns.
					listPointMove[i].GetComponent<BattlePositionMoveScript>().CreateMob(character);
					return;
				}
			}
			if (!anyPointFits)
			{
				return;
			}
		}
	}

	public void MobDie(Transform target)
	{
		// A cube appears only for these five types and only with a target. The death count
		// increases for every type.
		if (_typeBattle == TypeBattle.Mob || _typeBattle == TypeBattle.Boss || _typeBattle == TypeBattle.PhongLangDo || _typeBattle == TypeBattle.PhongLangDoBoss || _typeBattle == TypeBattle.TongKim)
		{
			if (target != null)
			{
				BattleCubeManager.staticScript.ShowCube(target);
			}
		}
		numMobCreate++;
	}

	public void ReCreateMob()
	{
		// Respawns happen only for the listed types. Other types keep their count until
		// ClearMobCreate. A respawn can fail when no point fits, but the count is reset anyway.
		if (_typeBattle == TypeBattle.Mob || _typeBattle == TypeBattle.Boss || _typeBattle == TypeBattle.PhongLangDo || _typeBattle == TypeBattle.TongKim || _typeBattle == TypeBattle.ToDoi || _typeBattle == TypeBattle.ThienTamThap || _typeBattle == TypeBattle.SanHeo)
		{
			if (numMobCreate == 0)
			{
				return;
			}
			for (int i = 0; i < numMobCreate; i++)
			{
				CreateMob();
			}
			numMobCreate = 0;
		}
	}

	public void ClearMobCreate()
	{
		numMobCreate = 0;
	}

	public IEnumerator ShowPlayerFakeAtkBoss(int num, Vector3 position)
	{
		List<CharacterScript> listCharDisplay = GetInfoCharFakeBossHk();
		Vector3 posBossHk = position;
		// The first half of num, rounded down, is placed using values from 45 to 134, and the rest
		// in the second loop. For 6 that is 3 and 3; for 1 it is 0 and 1. Each spawn is followed
		// by a half-second wait.
		for (int i = 0; i < num / 2; i++)
		{
			// Template chosen at random from any entry of the clone template list.
			CharacterScript infoCharNew = listCharDisplay[UnityEngine.Random.Range(0, listCharDisplay.Count)];
			Vector3 posNew = BattleManager.GetPosNewInLineUp(new Vector3(0f, -200f, 0f), UnityEngine.Random.Range(45, 135)) + posBossHk;
			GameObject charNew = CreateCharCloneInPos(posNew, infoCharNew);
			yield return new WaitForSeconds(0.5f);
		}
		for (int i = num / 2; i < num; i++)
		{
			CharacterScript infoCharNew = listCharDisplay[UnityEngine.Random.Range(0, listCharDisplay.Count)];
			Vector3 posNew = BattleManager.GetPosNewInLineUp(new Vector3(0f, -200f, 0f), UnityEngine.Random.Range(-45, -135)) + posBossHk;
			GameObject charNew = CreateCharCloneInPos(posNew, infoCharNew);
			yield return new WaitForSeconds(0.5f);
		}
	}

	private void OnCharFakeDie(Transform sender, Transform data)
	{
		if (_typeBattle == TypeBattle.BossHk)
		{
			// Only BossHk battles respawn a dead clone. left is true when the point beside the
			// boss lies to its left on x.
			if (pointShowBoss != null && BattleManager.StaticScript.ObjBossHK != null)
			{
				StartCoroutine(HoiSinhCharFake(pointShowBoss.localPosition.x < BattleManager.StaticScript.ObjBossHK.localPosition.x, pointShowBoss.localPosition.y < BattleManager.StaticScript.ObjBossHK.localPosition.y));
			}
			else
			{
				DebugManager.staticScript.DebugLogError("error");
			}
		}
	}

	private IEnumerator HoiSinhCharFake(bool left, bool top)
	{
		// After one second, the respawn is dropped if the battle type changed or the boss is gone.
		yield return new WaitForSeconds(1f);
		if (_typeBattle != TypeBattle.BossHk || BattleManager.StaticScript.ObjBossHK == null)
		{
			yield break;
		}
		List<CharacterScript> listCharDisplay = GetInfoCharFakeBossHk();
		Vector3 posBossHk = BattleManager.StaticScript.ObjBossHK.localPosition;
		CharacterScript infoCharNew = listCharDisplay[UnityEngine.Random.Range(0, listCharDisplay.Count)];
		int rangeRandomFrom = 45;
		int rangeRandomTo = 135;
		// left negates both bounds, giving Range(-45, -135). Otherwise Range(45, 135) is used. The
		// result offsets the clone from the boss position.
		Vector3 posNew = BattleManager.GetPosNewInLineUp(new Vector3(0f, -200f, 0f), UnityEngine.Random.Range(rangeRandomFrom * ((!left) ? 1 : (-1)), rangeRandomTo * ((!left) ? 1 : (-1)))) + posBossHk;
		GameObject charNew = CreateCharCloneInPos(posNew, infoCharNew);
	}

	private IEnumerator ShowPlayerPvpFakeInTongKim()
	{
		listNamePvPClone.Clear();
		// The int overload excludes the upper bound, so 3 or 4 pairs are attempted.
		int countPvp = UnityEngine.Random.Range(3, 5);
		List<CharacterScript> listCharFake = GetInfoCharFakeBossHk();
		List<string> listPointDisplayMob = new List<string>();
		// i only advances when the chosen point has a free, non-teleport neighbour. A map with too
		// few such pairs for countPvp, which is 3 or 4, stops early with fewer clones.
		for (int i = 0; i < countPvp; )
		{
			// Stops when no unused non-teleport point has a usable neighbour. This also ensures
			// the random search below has a candidate to find.
			if (!HasFreePairForClone(listPointDisplayMob))
			{
				break;
			}
			Transform point = null;
			while (point == null || point.GetComponent<BattlePositionMoveScript>().canTele || listPointDisplayMob.Exists((string x) => x.Equals(point.name)))
			{
				// The int Range upper bound is exclusive, so any point in listPointMove can be
				// chosen. The loop retries until it finds a non-teleport point that has not
				// been used.
				point = listPointMove[UnityEngine.Random.Range(0, listPointMove.Count)];
			}
			Transform pos = null;
			List<Transform> posCanMove = point.GetComponent<BattlePositionMoveScript>().PositionCanMove;
			// Takes the first neighbour that is not a teleport and is not yet used. When there is
			// none, the pair is retried without counting.
			for (int k = 0; k < posCanMove.Count; k++)
			{
				if (!posCanMove[k].GetComponent<BattlePositionMoveScript>().canTele && !listPointDisplayMob.Exists((string x) => x.Equals(posCanMove[k].name)))
				{
					pos = posCanMove[k];
					break;
				}
			}
			if (pos != null)
			{
				GameObject ballOne = CreateCharCloneInPos(point.localPosition, listCharFake[UnityEngine.Random.Range(0, listCharFake.Count - 1)]);
				GameObject ballTwo = CreateCharCloneInPos(pos.localPosition, listCharFake[UnityEngine.Random.Range(0, listCharFake.Count - 1)]);
				// Records the names of the two clones as one pair for CheckPointCanShowMob.
				listNamePvPClone.Add(ballOne.name + "-" + ballTwo.name);
				// Both points are marked used so later pairs do not reuse them.
				listPointDisplayMob.Add(point.name);
				listPointDisplayMob.Add(pos.name);
				i++;
			}
		}
		// Waits one second after the last pair before BeforeDisplayMob continues.
		yield return new WaitForSeconds(1f);
	}

	/// <summary>
	/// Returns true when the name equals either half of any stored pair, so CreateMob negates the
	/// result. The entry "12-15" matches "12" or "15".
	/// </summary>
	private bool CheckPointCanShowMob(string name)
	{
		for (int i = 0; i < listNamePvPClone.Count; i++)
		{
			string[] array = listNamePvPClone[i].Split('-');
			if (array[0].Equals(name) || array[1].Equals(name))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when some non-teleport point outside listUsed has at least one non-teleport neighbour
	/// outside listUsed.
	/// </summary>
	private bool HasFreePairForClone(List<string> listUsed)
	{
		for (int i = 0; i < listPointMove.Count; i++)
		{
			BattlePositionMoveScript script = listPointMove[i].GetComponent<BattlePositionMoveScript>();
			if (script.canTele || listUsed.Contains(listPointMove[i].name))
			{
				continue;
			}
			for (int k = 0; k < script.PositionCanMove.Count; k++)
			{
				Transform near = script.PositionCanMove[k];
				if (!near.GetComponent<BattlePositionMoveScript>().canTele && !listUsed.Contains(near.name))
				{
					return true;
				}
			}
		}
		return false;
	}

	public void ShowBossHkNearPoint(Transform pointDisplayMain)
	{
		// Started by name so that LoadMap can stop it by name.
		StartCoroutine("ShowBossHkNearPointS", pointDisplayMain);
	}

	private IEnumerator ShowBossHkNearPointS(Transform pointDisplayMain)
	{
		yield return null;
		// Waits a frame, then uses the first linked neighbour of the given point, so that point
		// needs at least one link.
		Transform pointShowBoss = pointDisplayMain.GetComponent<BattlePositionMoveScript>().PositionCanMove[0];
		BattleManager.StaticScript.ObjBossHK.localPosition = pointShowBoss.localPosition;
		BattleManager.StaticScript.ObjBossHK.GetComponent<BattleCharacterManager>().PointParent = pointShowBoss.gameObject;
		this.pointShowBoss = pointShowBoss;
		// Only real boss fights add attackers: 6 for ServerTime and BossSatThu, 0 to 2 for
		// ClanWar, and none for other types.
		if (BattleBossHkController.StaticScript.isBossHk)
		{
			if (BattleBossHkController.StaticScript.WsBossType == BattleBossHkController.WebsocketBossType.ServerTime || BattleBossHkController.StaticScript.WsBossType == BattleBossHkController.WebsocketBossType.BossSatThu)
			{
				StartCoroutine(ShowPlayerFakeAtkBoss(6, BattleManager.StaticScript.ObjBossHK.localPosition));
			}
			else if (BattleBossHkController.StaticScript.WsBossType == BattleBossHkController.WebsocketBossType.ClanWar)
			{
				StartCoroutine(ShowPlayerFakeAtkBoss(UnityEngine.Random.Range(0, 3), BattleManager.StaticScript.ObjBossHK.localPosition));
			}
		}
	}

	private GameObject CreateCharCloneInPos(Vector3 position, CharacterScript infoCharNew)
	{
		GameObject characterNew = BattleManager.StaticScript.GetCharacterNew(infoCharNew.characterData.code, false);
		// Clears the frames on the template itself. With empty frames, AddCodeChar reads the
		// template's skill lists instead.
		infoCharNew.left_frame = new List<string>();
		infoCharNew.right_frame = new List<string>();
		characterNew.GetComponent<BattleCharacterManager>().LoadInfoCard(infoCharNew, GameManager.playerUser.player.id, TypeCharacter.Clone);
		// Clones are parented to this transform, so GetListTele also iterates over them.
		characterNew.transform.parent = base.transform;
		characterNew.transform.localPosition = position;
		characterNew.GetComponent<BattleCharacterManager>().EnableCharacter();
		StartCoroutine(CharCloneDisplay(characterNew));
		return characterNew;
	}

	private IEnumerator CharCloneDisplay(GameObject charNew)
	{
		// Combat status and the death callback are set only after 0.3 seconds.
		yield return new WaitForSeconds(0.3f);
		charNew.GetComponent<BattleCharacterManager>().SttPlayer = StatusPlayer.Combat;
		charNew.GetComponent<BattleCharacterManager>().ResponWhenCharDie = OnCharFakeDie;
	}

	private List<CharacterScript> GetInfoCharFakeBossHk()
	{
		// With ignoreLoadChar set, each call builds one new clone of the main character's code,
		// which is not cached.
		if (GameSetting.ignoreLoadChar)
		{
			List<CharacterScript> list = new List<CharacterScript>();
			list.Add(CreateCharCloneWithCode(GameManager.playerUser.mainChar.characterData.code));
			return list;
		}
		// Otherwise the templates are built once per map load: "thieulam_male", plus one of two
		// trios. Range(0, 10) % 2 is zero for 5 of the 10 values, so each trio has an even chance.
		if (!isLoadedFakeChar)
		{
			List<CharacterScript> list = new List<CharacterScript>();
			CharacterScript item = new CharacterScript();
			item = CreateCharCloneWithCode("thieulam_male");
			list.Add(item);
			if (UnityEngine.Random.Range(0, 10) % 2 == 0)
			{
				item = CreateCharCloneWithCode("ngamy_female");
				list.Add(item);
				item = CreateCharCloneWithCode("duongmon_female");
				list.Add(item);
				item = CreateCharCloneWithCode("duongmon_male");
				list.Add(item);
			}
			else
			{
				item = CreateCharCloneWithCode("vodang_male");
				list.Add(item);
				item = CreateCharCloneWithCode("vodang_female");
				list.Add(item);
				item = CreateCharCloneWithCode("caibang_male");
				list.Add(item);
			}
			listCharFake = list;
			isLoadedFakeChar = true;
		}
		return listCharFake;
	}

	private CharacterScript CreateCharCloneWithCode(string code)
	{
		CharacterData characterByCode = GameManager.gameData.GetCharacterByCode(code);
		if (characterByCode == null)
		{
			// An unknown code gives a new empty CharacterScript with no skills.
			return new CharacterScript();
		}
		CharacterScript characterScript = new CharacterScript();
		// Each clone gets a new GUID id, 1000 mana and health, and is marked as fake.
		characterScript.id = Guid.NewGuid().ToString();
		characterScript.parent_id = characterByCode.id;
		characterScript.mana = 1000;
		characterScript.health = 1000;
		characterScript.isFakeChar = true;
		if (LoadSkillClone)
		{
			string codeSkillByCode = GetCodeSkillByCode(code);
			List<SkillData> skillsByCode = GameManager.gameData.GetSkillsByCode(codeSkillByCode);
			List<SkillData> list = new List<SkillData>();
			for (int i = 0; i < skillsByCode.Count; i++)
			{
				// Skills whose class is "boss", in any letter case, are excluded.
				if (!skillsByCode[i].character_class.ToLower().Equals("boss"))
				{
					list.Add(skillsByCode[i]);
				}
			}
			// Outside Tong Kim, skills unlocking above level 50 are removed. In Tong Kim the cap
			// is the upper level of the selected group.
			if (_typeBattle != TypeBattle.TongKim)
			{
				for (int num = list.Count - 1; num >= 0; num--)
				{
					if (list[num].level_unlock > 50)
					{
						list.RemoveAt(num);
					}
				}
			}
			else
			{
				int max = TongKimMainMenu.staticScript.InfoGroupSelect.range_level[1];
				for (int num2 = list.Count - 1; num2 >= 0; num2--)
				{
					if (list[num2].level_unlock > max)
					{
						list.RemoveAt(num2);
					}
				}
			}
			int num3 = 8;
			characterScript.left_frame = new List<string>();
			characterScript.right_frame = new List<string>();
			// With no usable skills the frames stay empty and the skill lists are not set.
			if (list.Count > 0)
			{
				List<SkillData> list2 = new List<SkillData>();
				for (int j = 0; j < list.Count; j++)
				{
					if (list[j].skillType == SkillType.PASSIVE)
					{
						list2.Add(list[j]);
					}
				}
				if (list2.Count > 0)
				{
					// One random passive goes into right_skill. With 3 passives the index is 0, 1
					// or 2.
					num3 = list2.Count;
					characterScript.right_skill = new List<SkillScript>
					{
						new SkillScript
						{
							id = Guid.NewGuid().ToString(),
							level = 1,
							parent_id = list2[UnityEngine.Random.Range(0, num3)].id
						}
					};
				}
				List<SkillData> list3 = new List<SkillData>();
				for (int k = 0; k < list.Count; k++)
				{
					if (list[k].skillType == SkillType.DAMAGE)
					{
						list3.Add(list[k]);
					}
				}
				if (list3.Count > 0)
				{
					// One random damage skill goes into left_skill, chosen the same way.
					num3 = list3.Count;
					characterScript.left_skill = new List<SkillScript>
					{
						new SkillScript
						{
							id = Guid.NewGuid().ToString(),
							level = 1,
							parent_id = list3[UnityEngine.Random.Range(0, num3)].id
						}
					};
				}
			}
		}
		return characterScript;
	}

	private float GetCurrentSize(int size)
	{
		// Sizes up to 1024 round to 1024, and larger ones to 2048, so 1024 gives 1024 and 1025
		// gives 2048.
		if (size <= 1024)
		{
			return 1024f;
		}
		return 2048f;
	}

	public bool CheckCharLoadedInBattle(string code)
	{
		// Exact, case-sensitive match against the atlas codes of the last completed reload.
		for (int i = 0; i < _listCharCodeLoaded.Count; i++)
		{
			if (_listCharCodeLoaded[i].Equals(code))
			{
				return true;
			}
		}
		return false;
	}
}
