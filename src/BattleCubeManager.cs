using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The reward of the fight on show as cubes on the battle map: LoadInfoReward sets what the fight
/// drops, ShowCube drops it where a mob died, ComeAndGetYourLove collects the cubes on the map.
/// </summary>
public class BattleCubeManager : MonoBehaviour
{
	public static BattleCubeManager staticScript;

	/// <summary>
	/// Copied for each cube (a BattleCubeDetail).
	/// </summary>
	public GameObject CubePrefab;

	/// <summary>
	/// Seconds the collecting takes, and between two cubes.
	/// </summary>
	const float TimeCollect = 0.8f;
	const float TimeBetweenCubes = 0.1f;

	private List<BattleCubeDetail> listCube = new List<BattleCubeDetail>();
	private List<ItemScript> itemsToDrop = new List<ItemScript>();

	void Awake()
	{
		staticScript = this;
	}

	/// <summary>
	/// What the coming fight drops: the items of the reward shown, then the items sold at once.
	/// </summary>
	public void LoadInfoReward(RewardScript reward, List<ItemScript> listItemSell)
	{
		itemsToDrop = new List<ItemScript>();
		if (reward != null)
		{
			List<ItemScript> shown = reward.listItemShow;
			if (shown != null)
			{
				itemsToDrop.AddRange(shown);
			}
		}
		if (listItemSell != null)
		{
			for (int i = 0; i < listItemSell.Count; i++)
			{
				if (listItemSell[i] != null)
				{
					itemsToDrop.Add(listItemSell[i]);
				}
			}
		}
	}

	/// <summary>
	/// Drops what is left of the reward around target, once per fight.
	/// </summary>
	public void ShowCube(Transform target)
	{
		if (target == null || itemsToDrop.Count == 0)
		{
			return;
		}
		Vector3 center = BattleManager.StaticScript != null ? BattleManager.StaticScript.GetInverseTransformPointMap(target) : target.localPosition;
		for (int i = 0; i < itemsToDrop.Count; i++)
		{
			BattleCubeDetail cube = GetFreeCube();
			if (cube == null)
			{
				break;
			}
			// Spread around the spot, 40 units apart on a small circle.
			float angle = i * 60f * Mathf.Deg2Rad;
			float radius = (i == 0) ? 0f : 40f;
			cube.EnableCube(center + new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0f), itemsToDrop[i]);
		}
		itemsToDrop.Clear();
	}

	/// <summary>
	/// Collects every cube on show towards the main character and returns the seconds it takes
	/// (0 with none).
	/// </summary>
	public float ComeAndGetYourLove()
	{
		itemsToDrop.Clear();
		Transform main = (BattleManager.StaticScript != null && BattleManager.StaticScript.CharacterMain != null) ? BattleManager.StaticScript.CharacterMain.transform : null;
		int count = 0;
		for (int i = 0; i < listCube.Count; i++)
		{
			if (listCube[i] != null && listCube[i].gameObject.activeSelf)
			{
				listCube[i].ComeAndGetYourLove(main, count * TimeBetweenCubes);
				count++;
			}
		}
		if (count == 0)
		{
			return 0f;
		}
		return TimeCollect + (count - 1) * TimeBetweenCubes;
	}

	public void DisableAllCube()
	{
		itemsToDrop.Clear();
		for (int i = 0; i < listCube.Count; i++)
		{
			if (listCube[i] != null)
			{
				listCube[i].gameObject.SetActive(false);
			}
		}
	}

	BattleCubeDetail GetFreeCube()
	{
		for (int i = 0; i < listCube.Count; i++)
		{
			if (listCube[i] != null && !listCube[i].gameObject.activeSelf)
			{
				return listCube[i];
			}
		}
		if (CubePrefab == null)
		{
			return null;
		}
		GameObject obj = Instantiate(CubePrefab) as GameObject;
		obj.transform.parent = transform;
		obj.transform.localScale = Vector3.one;
		BattleCubeDetail cube = obj.GetComponent<BattleCubeDetail>();
		if (cube == null)
		{
			cube = obj.AddComponent<BattleCubeDetail>();
		}
		obj.SetActive(false);
		listCube.Add(cube);
		return cube;
	}
}
