/*
 * Fills a map detail popup from a MapData and the shared player state, then asks the server for
 * the map's boss-kill rankings. ShowDetailMap activates the object and starts the request through
 * LoadStatistic. When the reply arrives, LoadMapStatisticSuccess parses the JSON into the nested
 * data classes and writes up to three entries. ClosePopup only deactivates the object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class DetailMapMenuObject : MonoBehaviour
{
	/// <summary>
	/// Reads and writes the shared player record, so setting it changes the boss turn count for all
	/// other readers too.
	/// </summary>
	private int TurnBossFight
	{
		get
		{
			return GameManager.playerUser.player.turn_boss;
		}
		set
		{
			GameManager.playerUser.player.turn_boss = value;
		}
	}

	public void ShowDetailMap(MapData mapData)
	{
		base.gameObject.SetActive(true);
		// The request is sent before the other fields are filled, and its reply comes back later
		// through a callback.
		this.LoadStatistic(mapData);
		this.LblName.GetComponent<UILabel>().text = mapData.name;
		this.LblMapLevel.GetComponent<UILabel>().text = GameText.LBL_MOBLEVEL + ": " + mapData.level;
		this.IconPk.SetActive(mapData.pk);
		// The boss avatar comes from the character that the boss mob's parent_id points to; with
		// no such character the icon is hidden.
		CharacterData characterData = GameManager.gameData.GetCharacterData(GameManager.gameData.GetMobById(mapData.boss_id).parent_id);
		if (characterData != null)
		{
			this.BossIcon.SetActive(true);
			AtlasManager.LoadSprite(this.BossIcon, "avatar_" + characterData.code);
		}
		else
		{
			this.BossIcon.SetActive(false);
		}
		this.IconOnAuto.SetActive(GameManager.playerUser.userMapInfo.current_map_id.Equals(mapData.id));
		// Zero or fewer remaining turns show in red, otherwise green; for example, 3 gives
		// "[00ff00]3[-]" as label color markup.
		this.LblCountBoss.GetComponent<UILabel>().text = GameText.LBL_TURNBOSSREMAIN + ": " + ((this.TurnBossFight <= 0) ? "[ff0000]" : "[00ff00]") + this.TurnBossFight + "[-]";
		AtlasManager.LoadResourcesTexture(this.MapThumb, "Map/Thumb/" + Common.MapThumb(mapData.code), true);
	}

	private void LoadStatistic(MapData mapData)
	{
		// Cleared so that a previous map's rankings do not stay visible while the request is
		// pending.
		this.LblTopName.GetComponent<UILabel>().text = string.Empty;
		this.LblTopValue.GetComponent<UILabel>().text = string.Empty;
		JSONObject jsonobject = new JSONObject();
		jsonobject.AddField("map_id", mapData.id);
		base.StartCoroutine(RequestManager.staticScript.RequestPostWithoutLoadingScreen(GameAPI.UrlMapStatistic, jsonobject.ToString(), new RequestResponseSuccess(this.LoadMapStatisticSuccess), null, false, -1));
	}

	private void LoadMapStatisticSuccess(string result)
	{
		DetailMapMenuObject.MapStatisticData mapStatisticData = MzConverter.JsonToObject<DetailMapMenuObject.MapStatisticData>(result);
		StringBuilder text = new StringBuilder();
		StringBuilder text2 = new StringBuilder();
		for (int i = 0; i < mapStatisticData.top_kill_boss.Count; i++)
		{
			// Only the first three entries are written, though the loop still walks the whole
			// list.
			if (i < 3)
			{
				// Each name and its time go on matching lines of the two labels, so they line up
				// row by row.
				text = text.AppendLine((i + 1) + ". " + mapStatisticData.top_kill_boss[i].name);
				text2 = text2.AppendLine(string.Concat(new object[]
				{
					mapStatisticData.top_kill_boss[i].seconds,
					" ",
					GameText.TIME_SECOND
				}));
			}
		}
		this.LblTopName.GetComponent<UILabel>().text = text.ToString();
		this.LblTopValue.GetComponent<UILabel>().text = text2.ToString();
	}

	public void ClosePopup()
	{
		base.gameObject.SetActive(false);
	}

	public GameObject LblName;

	public GameObject MapThumb;

	public GameObject IconPk;

	public GameObject IconOnAuto;

	public GameObject LblMapLevel;

	public GameObject LblCountBoss;

	public GameObject BossIcon;

	public GameObject LblTopName;

	public GameObject LblTopValue;

	private class MapStatisticData
	{
		public List<DetailMapMenuObject.TopKillBoss> top_kill_boss;
	}

	private class TopKillBoss
	{
		public int seconds
		{
			get
			{
				// Integer division by 1000 drops the remainder, so a time of 12345 gives 12.
				return this.time / 1000;
			}
		}

		public string name;

		public int time;
	}
}
