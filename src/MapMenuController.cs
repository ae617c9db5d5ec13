/*
 * Drives a two-level map menu: a paged world view of map groups, and a local view of the maps
 * inside one group, plus a detail panel, boss fights and map joining. EnableMenu builds the local
 * slot pool once, numbers the groups and opens the player's current group or a world page. Clicks
 * move between LoadWorldMap and LoadLocalMap, which share currentGroup, currentPage and the Arrow
 * marker. Selecting a local map sets currentSelectMap, which the boss and join actions read;
 * server replies update player state and refresh the UI.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MapMenuController : MzMenuController
{
	/// <summary>
	/// Set in Awake so other components can reach this menu without a reference; a later Awake
	/// overwrites it.
	/// </summary>
	public static MapMenuController staticScript;

	public GameObject WorldMapGroup;
	public GameObject WorldMapPrefab;
	public GameObject WorldMapTexture;

	public GameObject LocalMapGroup;
	public GameObject LocalMapPrefab;
	public GameObject LocalMapTexture;
	
	public GameObject LblTitle;
	public GameObject DetailMapMenu;
	public GameObject Arrow;
	
	public GameObject BtnNext;
	public GameObject BtnPrev;

	public List<GameObject> listWorldGroup;
	public List<GameObject> listWorldMapObj;
	public List<GameObject> listWorldMapObj2;
	private List<GameObject> listLocalMapObj;
	
	private bool isInit = false;
	/// <summary>
	/// Group shown in the local view; while it is still null, LoadLocalMap skips the background
	/// texture swap.
	/// </summary>
	private GroupMapData currentGroup;
	private List<GroupMapData> listWorldMapCurrentPage;
	private List<MapData> listLocalMapCurrentPage;
	private MapData currentSelectMap;
	private int currentPage = 1;

	void Awake()
	{
		staticScript = this;
	}
	
	/// <summary>
	/// Looked up from current_map_id on every read, and null when no map has that id.
	/// </summary>
	MapData mapData
	{
		get
		{
			return GameManager.gameData.maps.Find(x=>x.id.Equals(GameManager.playerUser.userMapInfo.current_map_id));
		}
	}

	/// <summary>
	/// Positions for the 12 local slots, chosen by group code. world_001 and world_003 share one
	/// layout, world_002 and world_004 the other, and any other code yields null.
	/// </summary>
	List<Vector2> listStyleMap
	{
		get
		{
			switch (currentGroup.code)
			{
				case "world_001":
					return new List<Vector2>() { 
										new Vector2(-344,174), new Vector2(-330, 42), new Vector2(-189,37),
										new Vector2(-101,153), new Vector2(29,94), new Vector2(169,165),
										new Vector2(333,138), new Vector2(326,-41), new Vector2(198,0),
										new Vector2(90,-111), new Vector2(-49,-62), new Vector2(-192,-115)
									};
				case "world_002":
					return new List<Vector2>() { 
										new Vector2(-342,-113), new Vector2(-250,12), new Vector2(-335, 138), 
										new Vector2(-178,168), new Vector2(-35,138), new Vector2(94, 69),
										new Vector2(-50,-10), new Vector2(29,-116), new Vector2(157,-63), 
										new Vector2(302,-58),new Vector2(261,64),new Vector2(310,183) 
									};
				case "world_003":
					return new List<Vector2>() { 
										new Vector2(-344,174), new Vector2(-330, 42), new Vector2(-189,37),
										new Vector2(-101,153), new Vector2(29,94), new Vector2(169,165),
										new Vector2(333,138), new Vector2(326,-41), new Vector2(198,0),
										new Vector2(90,-111), new Vector2(-49,-62), new Vector2(-192,-115)
									};
				case "world_004":
					return new List<Vector2>() { 
										new Vector2(-342,-113), new Vector2(-250,12), new Vector2(-335, 138), 
										new Vector2(-178,168), new Vector2(-35,138), new Vector2(94, 69),
										new Vector2(-50,-10), new Vector2(29,-116), new Vector2(157,-63), 
										new Vector2(302,-58),new Vector2(261,64),new Vector2(310,183) 
									};
			}
			return null;
		}
	}
	
	public override void EnableMenu (int subMenu = 0)
	{
		base.EnableMenu(0);
		if (!isInit)
		{
			isInit = true;
			InitMenu();
		}

		// Every group gets its list position as indexGroup, which LoadLocalMap uses in its unlock
		// index; the match also restores the group's page. With no match, currentGroup keeps its
		// earlier value.
		for (int i=0; i<GameManager.gameData.group_map.Count; i++)
		{
			GameManager.gameData.group_map[i].indexGroup = i;
			if (GameManager.gameData.group_map[i].id.Equals(GameManager.playerUser.userMapInfo.currentGroupMapId))
			{
				currentGroup = GameManager.gameData.group_map[i];
				currentPage = GameManager.gameData.group_map[i].page;
			}
		}
		
		if (currentGroup == null)
		{
			LoadWorldMap(currentPage);
		}
		else
		{
			LoadLocalMap(currentGroup);
		}
	}
	
	public override void DisableMenu()
	{
		base.DisableMenu ();
	}

	/// <summary>
	/// Finds the map by id, then its group by parent_id; a miss at either step logs a warning and
	/// leaves the view unchanged.
	/// </summary>
	public void GotoMap(string mapId)
	{
		MapData map = GameManager.gameData.maps.Find(x=>x.id.Equals(mapId));
		if (map == null)
		{
			DebugManager.staticScript.DebugLogWarning("Can't find map.id: " + mapId);
			return;
		}
		
		GroupMapData group = GameManager.gameData.group_map.Find(x=>x.id.Equals(map.parent_id));
		if (group == null)
		{
			DebugManager.staticScript.DebugLogWarning("Can't find group_map.id: " + map.parent_id);
			return;
		}
		
		LoadLocalMap(group);
		currentSelectMap = map;
		DetailMapMenu.GetComponent<DetailMapMenuObject>().ShowDetailMap(currentSelectMap);
	}

	/// <summary>
	/// Builds 12 local slots: the prefab itself is slot 0 and 11 clones follow, matching the 12
	/// listStyleMap positions. Clones start at unit scale and zero local position under
	/// LocalMapGroup.
	/// </summary>
	void InitMenu()
	{
		//Init Local Map
		listLocalMapObj = new List<GameObject>();
		listLocalMapObj.Add(LocalMapPrefab);
		for (int i=0; i<11; i++)
		{
			GameObject obj = UnityEngine.Object.Instantiate(LocalMapPrefab) as GameObject;
			obj.transform.parent = LocalMapGroup.transform;
			obj.transform.localScale = new Vector3(1,1,1);
			obj.transform.localPosition = new Vector3(0,0,0);
			listLocalMapObj.Add(obj);
		}
	}

	/// <summary>
	/// Hides the local view and Arrow; LoadSingleWorldMapPage re-shows Arrow if the current group
	/// is on this page. Only pages 1 and 2 have slot lists to fill.
	/// </summary>
	void LoadWorldMap(int page)
	{
		WorldMapGroup.SetActive(true);
		LocalMapGroup.SetActive(false);
		Arrow.SetActive(false);
		
		currentPage = page;
		
		LblTitle.GetComponent<UILabel>().text = GameText.LBL_WORLD;
		listWorldMapCurrentPage = GameManager.gameData.GetGroupMapDataByPage(currentPage);
		for (int i=0; i<listWorldGroup.Count; i++)
		{
			listWorldGroup[i].SetActive(i == page-1);
		}
        switch (page)
		{
			case 1:
				LoadSingleWorldMapPage(listWorldMapObj);
				break;
			case 2:
				LoadSingleWorldMapPage(listWorldMapObj2);
                break;
		}

		BtnNext.SetActive(currentPage<GameSetting.WorldMapPageCount);
		BtnPrev.SetActive(currentPage>1);
	}
	
	/// <summary>
	/// Fills slots in order; slots past the end of the page's groups stay active with null data and
	/// a disabled button.
	/// </summary>
	void LoadSingleWorldMapPage(List<GameObject> mapObj)
	{
		for (int i = 0; i < mapObj.Count; i++)
		{
			if (i < listWorldMapCurrentPage.Count)
			{
				mapObj[i].SetActive(true);
				mapObj[i].GetComponent<WorldMapObject>().LoadData(listWorldMapCurrentPage[i]);
				mapObj[i].transform.Find("Image").GetComponent<UIButton>().isEnabled = true;
				// The current group is forced unlocked and gets the Arrow and full alpha; other
				// groups get alpha 1 of 255.
				if (listWorldMapCurrentPage[i].id.Equals(GameManager.playerUser.userMapInfo.currentGroupMapId))
				{
					listWorldMapCurrentPage[i].isUnlock = true;
					Arrow.SetActive(true);
					Arrow.transform.position = mapObj[i].transform.position;
					mapObj[i].transform.Find("Image").GetComponent<UIButton>().defaultColor = new Color32(255, 255, 255, 255);
				}
				else
				{					
					mapObj[i].transform.Find("Image").GetComponent<UIButton>().defaultColor = new Color32(255, 255, 255, 1);
				}
				// Groups are numbered across pages at 10 per page, so page 2 slot 3 is index 13;
				// an index above groupCompleted is locked and disabled, overriding the unlock
				// above.
				if (i + (currentPage - 1) * 10 > GameManager.playerUser.userMapInfo.groupCompleted)
				{
					listWorldMapCurrentPage[i].isUnlock = false;
					mapObj[i].transform.Find("Image").GetComponent<UIButton>().isEnabled = false;
					mapObj[i].transform.Find("Image").GetComponent<UIButton>().defaultColor = new Color32(255, 255, 255, 255);
				}
			}
			else
			{
				mapObj[i].SetActive(true);
				mapObj[i].GetComponent<WorldMapObject>().LoadData(null);
				mapObj[i].transform.Find("Image").GetComponent<UIButton>().isEnabled = false;
			}
		}
	}

	void LoadLocalMap(GroupMapData data)
	{
		WorldMapGroup.SetActive(false);
		LocalMapGroup.SetActive(true);
		Arrow.SetActive(false);

        // The current texture is replaced by Map/Full/full_<code> only when its name differs, and
        // the old asset is unloaded after the new one is set.
        if (currentGroup != null)
		{
			if (LocalMapTexture.GetComponent<UITexture>().mainTexture.name.Equals("full_" + data.code) == false)
			{
				Texture oldT = LocalMapTexture.GetComponent<UITexture>().mainTexture;
				LocalMapTexture.GetComponent<UITexture>().mainTexture = Resources.Load("Map/Full/full_" + data.code) as Texture2D;
				Resources.UnloadAsset(oldT);
				oldT = null;
			}
		}

		currentGroup = data;

		LblTitle.GetComponent<UILabel>().text = data.group_name;
		listLocalMapCurrentPage = GameManager.gameData.GetMapsByParentId(currentGroup.id);
		for(int i = 0; i < listLocalMapObj.Count; i++)
		{
			if (i < listLocalMapCurrentPage.Count)
			{
				listLocalMapObj[i].SetActive(true);
				bool listLocal = true;
                bool lastest = false;
                // Maps are numbered across groups as i + MapsPerGroup*indexGroup, so slot 2 of the
                // group at indexGroup 1 is MapsPerGroup+2. Above map_completed the map is locked;
                // equal to it marks it as the latest.
                if (i + UserMapInfo.MapsPerGroup*data.indexGroup > GameManager.playerUser.userMapInfo.map_completed)
                {
                    listLocal = false;
                }
                else if (i + UserMapInfo.MapsPerGroup * data.indexGroup == GameManager.playerUser.userMapInfo.map_completed)
                {
                    lastest = true;
                }
				// Slot i takes listStyleMap[i], so a group shows at most 12 maps.
				listLocalMapObj[i].GetComponent<LocalMapObject>().LoadData(listLocalMapCurrentPage[i], listStyleMap[i], listLocal, lastest);
				if (listLocalMapCurrentPage[i].id.Equals(GameManager.playerUser.userMapInfo.current_map_id))
				{
					Arrow.SetActive(true);
					Arrow.transform.position = listLocalMapObj[i].transform.position;
				}
			}
			else
			{
				listLocalMapObj[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Checks the VIP purchase cap before coins. The cost depends on turns already bought, and the
	/// request is sent only after the confirm dialog is accepted.
	/// </summary>
	void BuyTurnBoss()
	{
		int cost = GameManager.gameData.prices.buyTurnBossCost(GameManager.playerUser.turnBuyBossMap);
		int turnCanBuy = GameManager.gameData.vips.Find(x=>x.vip == GameManager.playerUser.player.vip).buy_boss_map;
		if (GameManager.playerUser.turnBuyBossMap >= turnCanBuy)
		{
			SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.MaxPerDay);
			return;
		}
		
		if (HomeMenuController.staticScript.CheckingEnoughCoin(cost))
		{
			string confirmMessage = string.Format(GameText.BuyTurnBossMessage, "[ffff00]" + cost + " KNB[-]", "[ffff00]VIP" + GameManager.playerUser.player.vip + "[-]", "[00ff00]" + GameManager.playerUser.turnBuyBossMap  + "/" + turnCanBuy + "[-]");
			SystemManager.staticScript.ConfirmMessage.ShowMessage(confirmMessage, delegate() { 
				StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlMapBuyBoss, BuyTurnBossSuccess));
			} );
		}
	}

	private class BuyTurnBossResponse
	{
		public int turn_boss;
		public CoinChange coin_change;
	}
	/// <summary>
	/// Takes the boss-turn count from the server, applies the coin change, counts the purchase
	/// toward the cap, then refreshes the panel and HUD.
	/// </summary>
	void BuyTurnBossSuccess(string result)
	{
		BuyTurnBossResponse data = MzConverter.JsonToObject<BuyTurnBossResponse>(result);
		GameManager.playerUser.player.turn_boss = data.turn_boss;
		GameManager.playerUser.SetCoinChange(data.coin_change, false);
		SystemManager.staticScript.DialogMessage.ShowCoinChangeMessage(data.coin_change);
		GameManager.playerUser.turnBuyBossMap += 1;
		DetailMapMenu.GetComponent<DetailMapMenuObject>().ShowDetailMap(currentSelectMap);
		HudController.staticScript.RefreshTurnBoss();
	}

	/// <summary>
	/// current_map_id is set from currentSelectMap before posting, and JoinMapSucceed reads it back
	/// through mapData.
	/// </summary>
	public void TryToJoinMap(string mapId)
	{
		JSONObject obj = new JSONObject();
		obj.AddField("map_id", mapId);
		string json = obj.ToString();
		GameManager.playerUser.userMapInfo.current_map_id = currentSelectMap.id;
		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlJoinMap, json , JoinMapSucceed));
	}

	private class JoinMapResponse
	{
		public bool assassin;
		public string assassin_id;
	}
	void JoinMapSucceed(string result)
	{
		JoinMapResponse data = MzConverter.JsonToObject<JoinMapResponse>(result);
		if (data.assassin == true)
		{
			GameManager.AssassinMapId = currentSelectMap.id;
			GameManager.AssassinId = data.assassin_id;
		}
		else
		{
			GameManager.AssassinMapId = string.Empty;
			GameManager.AssassinId = string.Empty;
		}

		DetailMapMenu.SetActive(false);
		HomeMenuController.staticScript.OnClickCloseMenu();
		BattleManager.StaticScript.LoadMap(mapData);
	}

	/// <summary>
	/// Spends one boss turn locally, with no request here, then opens the boss battle for
	/// currentSelectMap.
	/// </summary>
	void FightBoss()
	{
		DetailMapMenu.SetActive(false);
		HomeMenuController.staticScript.OnClickCloseMenu();
		GameManager.playerUser.player.turn_boss -= 1;
		BattleManager.StaticScript.ShowBattleBoss(currentSelectMap);
		HudController.staticScript.ResetTimeShowBoss();
	}

	void CancelFightBoss()
	{
		
	}

	public void FightBossCurrentMap()
	{
		currentSelectMap = GameManager.gameData.maps.Find(x=>x.id.Equals(GameManager.playerUser.userMapInfo.current_map_id));
		FightBoss();
	}

	public void OnClickWorldMapObj(GameObject sender)
	{
		LoadLocalMap(sender.GetComponent<WorldMapObject>().groupMapData);
	}

	public void OnClickLocalMapObj(GameObject sender)
	{
		currentSelectMap = sender.GetComponent<LocalMapObject>().mapData;
		DetailMapMenu.GetComponent<DetailMapMenuObject>().ShowDetailMap(currentSelectMap);
	}

	public void OnClickBackToWorldMap()
	{
		LoadWorldMap(currentPage);
	}

	public void OnClickFightBoss()
	{
		if (GameManager.playerUser.player.turn_boss <= 0)
		{
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MES_OUTOFTURNFIGHTBOSS);
			return;
		}
		
		MapData map = currentSelectMap;
		SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.MES_CONFIRMFIGHTBOSS, map.name), FightBoss, CancelFightBoss);
	}

	public void OnClickJoinLocalMap()
	{
		TryToJoinMap(currentSelectMap.id);
	}

	public void OnClickBtnBuyTurnBoss()
	{
		BuyTurnBoss();
	}

	public void OnClickBtnNext()
	{
		if (currentPage < GameSetting.WorldMapPageCount)
		{
			LoadWorldMap(currentPage + 1);
		}
	}

	public void OnClickBtnPrev()
	{
		if (currentPage > 1)
		{
			LoadWorldMap(currentPage - 1);	
		}
	}
}
