/*
 * Unity component for a mob spawn point that keeps a list of neighbouring point transforms and the
 * mobs it has spawned. The two sorting members drop null or inactive neighbours, rank the rest by
 * distance through BattleOrderHero records and Common's comparer, and store the reordered list
 * back into PositionCanMove. CreateMob builds a character through BattleManager, places it at a
 * random in-map offset from GetPointNew and registers OnMobDie. OnMobDie removes the mob from
 * listMob and reports the death to BattleMapManager. CanAddMob caps the number of active mobs at
 * three.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattlePositionMoveScript : MonoBehaviour {
	/// <summary>
	/// The sorting members prune this list and then replace it with a new list, so a caller holding
	/// the old reference keeps the pruned but unsorted list.
	/// </summary>
	public List<Transform> PositionCanMove = new List<Transform>();

	public List<GameObject> listMob = new List<GameObject>();

	/// <summary>
	/// Half-width of the random spawn square in GetPointNew; with the default 150 and xdmg 1,
	/// offsets fall in -150..-1.
	/// </summary>
	public int mobRangeRun = 150;

	public List<Transform> GetListPointCanMove {
		get {
			// BattleOrderHero is reused as a sort record: id carries the transform name and
			// attack_speed carries the distance to this point.
			List<BattleOrderHero> listOrder = new List<BattleOrderHero>();
			// The loop walks backwards so that RemoveAt does not skip the entry that follows each
			// removed one.
			for (int i = PositionCanMove.Count-1; i >= 0; i--) {
				if(PositionCanMove[i] == null || 
				   !PositionCanMove[i].gameObject.activeSelf) {
					PositionCanMove.RemoveAt(i);
				}
			}
			for (int i = 0; i < PositionCanMove.Count; i++) {
				listOrder.Add(new BattleOrderHero()
				              {
								id = PositionCanMove[i].name,
								attack_speed = Vector3.Distance(transform.localPosition, PositionCanMove[i].localPosition)
				});
			}
			listOrder.Sort(Common.CompareBattleOrderHeroByAttackSpeed);
			List<Transform> newOrder = new List<Transform>();
			for (int i = 0; i < listOrder.Count; i++) {
				// Sorted records are mapped back to transforms by name, so the result follows the
				// comparer's order.
				newOrder.Add(PositionCanMove.Find(x => x.name.Equals(listOrder[i].id)));
			}
			PositionCanMove = newOrder;
			return newOrder;
		}
	}

	public bool CanAddMob {
		get {
			int sizeActive = 0;
			// Only active mobs are counted; inactive ones stay in listMob but do not count toward
			// the limit of three.
			for(int i=0;i<listMob.Count;i++) {
				if(listMob[i].activeSelf)
					sizeActive++;
			}
			return sizeActive < 3;
		}
	}

	/// <summary>
	/// Uses the same pruning and ranking as GetListPointCanMove, but distances are measured from
	/// the given point instead of from this transform.
	/// </summary>
	public List<Transform> GetListPointNeared(Transform point) {
		List<BattleOrderHero> listOrder = new List<BattleOrderHero>();
		for (int i = PositionCanMove.Count-1; i >= 0; i--) {
			if(PositionCanMove[i] == null || 
			   !PositionCanMove[i].gameObject.activeSelf) {
				PositionCanMove.RemoveAt(i);
			}
		}
		for (int i = 0; i < PositionCanMove.Count; i++) {
			listOrder.Add(new BattleOrderHero()
			              {
				id = PositionCanMove[i].name,
				attack_speed = Vector3.Distance(point.localPosition, PositionCanMove[i].localPosition)
			});
		}
		listOrder.Sort(Common.CompareBattleOrderHeroByAttackSpeed);
		List<Transform> newOrder = new List<Transform>();
		for (int i = 0; i < listOrder.Count; i++) {
			newOrder.Add(PositionCanMove.Find(x => x.name.Equals(listOrder[i].id)));
		}
		PositionCanMove = newOrder;
		return newOrder;
	}
	public Transform GetPointBattle() {
		List<Transform> listRes = new List<Transform>();
		// Keeps the neighbours whose direction to this point, as BattleManager.GetMove classifies
		// it, is neither Bottom nor Top.
		for (int i = 0; i < PositionCanMove.Count; i++) {
            BattleCharacterAnimation.CharDirection dir = BattleManager.GetMove(transform.localPosition - PositionCanMove[i].localPosition);
			if(dir != BattleCharacterAnimation.CharDirection.Bottom && 
			   dir != BattleCharacterAnimation.CharDirection.Top)
				listRes.Add(PositionCanMove[i]);
		}
		// Falls back to any neighbour when every one lies straight above or below; the int
		// overload of Random.Range excludes its upper bound, so the index stays inside the list.
		if(listRes.Count == 0) {
			return PositionCanMove[Random.Range(0,PositionCanMove.Count)];
		}
		return listRes[Random.Range(0, listRes.Count)];
	}
	public Transform tranRangeRun;
	public bool canTele;

	public void CreateMob(CharacterScript chaDis) {
		TypeCharacter charType = TypeCharacter.Normal;
		if(BattleMapManager._typeBattle == TypeBattle.Boss ||
		   BattleMapManager._typeBattle == TypeBattle.PhongLangDoBoss) {
			charType = TypeCharacter.BossNormal;
		}
		if(BattleMapManager._typeBattle == TypeBattle.BossHk) {
			charType = TypeCharacter.BossHk;
		}
		if(BattleMapManager._typeBattle == TypeBattle.ToDoi &&
		   BattleToDoiController.StaticScript.IsBoss) {
			charType = TypeCharacter.BossNormal;
		}

		GameObject obj = BattleManager.StaticScript.GetCharacterNew(chaDis.characterData.code, false);
		if(charType == TypeCharacter.BossHk) {
			// The BossHk mob is published through BattleManager.ObjBossHK before its card is
			// loaded.
			BattleManager.StaticScript.ObjBossHK = obj.transform;
		}
		obj.GetComponent<BattleCharacterManager>().LoadInfoCard(chaDis, GameManager.playerUser.userMapInfo.current_map_id,charType);
		obj.SetActive(true);
		// The mob is parented beside this point rather than under it, so GetPointNew's offset from
		// this localPosition lands in the same space.
		obj.transform.parent = transform.parent;
		obj.transform.localPosition = GetPointNew();
        obj.GetComponent<BattleCharacterManager>().PointParent = gameObject;
		// PointParent and the death callback tie the mob to this point until OnMobDie clears them.
		obj.GetComponent<BattleCharacterManager>().ResponWhenCharDie = OnMobDie;
		obj.GetComponent<BattleCharacterAnimation>().SetDirection(GetRandomDirectionOfChar());
		obj.GetComponent<BattleCharacterManager>().StartBattleRealTime = 0;
		obj.GetComponent<BattleCharacterManager>().EnableCharacter();
		if(charType == TypeCharacter.BossHk) {
           // BossHk mobs start already in combat.
           obj.GetComponent<BattleCharacterManager>().SttPlayer = StatusPlayer.Combat;
        }
		listMob.Add(obj);
	}
    
	BattleCharacterAnimation.CharDirection GetRandomDirectionOfChar() {
		// The values ±1..±3 are cast directly to CharDirection.
		List<int> listDir = new List<int> (){
			1,-1,2,-2,3,-3
		};
        int valRes = listDir[Random.Range(0, listDir.Count)];
        return (BattleCharacterAnimation.CharDirection) valRes;
	}

	void OnMobDie(Transform sender, Transform data) {

		// Clears the mob's links to this point, then removes it from listMob by name and forwards
		// the death to BattleMapManager.
		sender.GetComponent<BattleCharacterManager>().ResponWhenCharDie = null;
        sender.GetComponent<BattleCharacterManager>().PointParent = null;
		int idx = listMob.FindIndex(x => x.name.Equals(sender.name));
		if(idx > -1)
			listMob.RemoveAt(idx);
		BattleMapManager.staticScript.MobDie(sender);
	}

	public Vector3 GetPointNew() {
		// The default spawn uses xdmg 1, and integer division makes mobRangeRun * (1 / 2) zero, so
		// both offsets come from Random.Range(-mobRangeRun, 0).
		return GetPointNew(1, TypeCharacter.Normal);
	}

	public Vector3 GetPointNew(int xdmg, TypeCharacter type) {
		int x = 0;
		int y = 0;
		while(true) {
			// With xdmg 4 and a range of 150, x and y are drawn from -150..299; a larger xdmg
			// widens only the positive side.
			x = Random.Range(-mobRangeRun, mobRangeRun * (xdmg / 2));
			y = Random.Range(-mobRangeRun, mobRangeRun * (xdmg / 2));
            // Offsets that GetMove classifies as straight up or down are rejected and redrawn.
            BattleCharacterAnimation.CharDirection dir = BattleManager.GetMove(new Vector3(x, y));
			if(dir != BattleCharacterAnimation.CharDirection.Bottom && 
			   dir != BattleCharacterAnimation.CharDirection.Top) {
				bool isIn = true;
				Vector3 posCheck = transform.localPosition + new Vector3(x, y, 0);
				Vector2 sizeQuad = BattleMapManager.staticScript.mapObj.GetComponent<UIWidget>().localSize;
				Vector3 scaleQuad = BattleMapManager.staticScript.mapObj.transform.localScale;
				// The point must stay inside the scaled map size minus half the screen: with width
				// 1000, scale 1 and an 800-pixel screen, x must lie in -600..600.
				if(posCheck.x < -(sizeQuad.x * scaleQuad.x) + Screen.width / 2f || 
				   posCheck.x > (sizeQuad.x * scaleQuad.x) - Screen.width / 2f) {
					isIn = false;
				}
				if(posCheck.y < -(sizeQuad.y * scaleQuad.y) + Screen.height / 2f ||
				   posCheck.y > (sizeQuad.y * scaleQuad.y) - Screen.height / 2f) {
					isIn = false;
				}
				// Draws repeat until one offset passes both the direction check and the bounds
				// check.
				if(isIn)
					break;
			}
		}
        
        // The returned position is in this transform's parent space, which matches the parent
        // CreateMob gives the mob.
        return transform.localPosition + new Vector3(x, y, 0);
	}
}
