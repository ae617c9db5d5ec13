/*
 * Runs the client side of battles on a map. It picks nearby mobs and walks the main character to
 * them along map points, places characters for a battle result from the server or a real-time
 * fight, replays the result's action list, and reports the outcome through event delegates. A
 * queue of StepBattleResult entries decides which map to load and which handlers ShowNextBattle
 * wires into the _StartBattle, _FinishBattle and related events. When the queue is empty,
 * BattleMobBossMapController's handlers are used instead. The coroutines share the endGame,
 * isChangeBattle and _endGameCoro flags: FindMob starts FindMobBattle, the ShowBattleResult
 * methods stop it and run ChinhTranHinhType2, and that run's END action leads to EndGameRealTime
 * and _FinishBattle. Character GameObjects are pooled in listCharacter and handed out by
 * GetCharacterNew.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Awake replaces StaticScript with the scene instance, so other classes reach the battle state
/// through BattleManager.StaticScript.
/// </summary>
public class BattleManager : MonoBehaviour {
	public static bool ShowDmg = true;
	/// <summary>
	/// The only assignment to this flag in this class is in OnDestroy, which sets it back to false.
	/// </summary>
	public static bool isLoadSuccess = false;
	/// <summary>
	/// FindMobBattle polls this flag once a second and does nothing until it is true. StartBattle
	/// sets it and PauseBattle clears it.
	/// </summary>
	public static bool CanStartBattleNormal = false;
	public static bool IsShowBattleImportant = false;
	/// <summary>
	/// This holds a placeholder instance until Awake assigns the scene instance.
	/// </summary>
	public static BattleManager StaticScript = new BattleManager ();
	/// <summary>
	/// When this entry's tenskill is non-empty, both GetSkill overloads return it for every name
	/// and skip the ListEffectSkill lookup.
	/// </summary>
	public static BattleSkillDisplayDetail SkillUForTool = new BattleSkillDisplayDetail ();

	/// <summary>
	/// FindMobBattle sets this to ShowResult, as does ShowBattleType2 when it shows a result.
	/// AttackBoss sets it to RealTime when it starts a live boss fight.
	/// </summary>
	public static BattleType Type = BattleType.ShowResult;
	/// <summary>
	/// A value of PVP changes how ChinhTranHinhType2 names and clears characters, how
	/// EndGameRealTime cleans up, and which name UpdateHudBattle shows for enemies.
	/// </summary>
	public static BattleResultType TypeBtResult = BattleResultType.TRAIN;
	public static bool autoAttack = true;
	public static float fontScale = 2.2f;
	public static int perfectScale = 100;

	/// <summary>
	/// When true, Start skips loading the map and Update skips depth sorting, so the scene can run
	/// without a logged-in player.
	/// </summary>
	public bool DebugBattle;
	public GameObject BtnNextBattle;
	public GameObject Map;
	public GameObject CharacterMain;
	[SerializeField]
	private GameObject MobPrefab;
	public GameObject PlayerFollow;
	/// <summary>
	/// Main is the parent that GetCharacterNew gives to every newly instantiated character.
	/// </summary>
	public Transform Hidden, Main;
	/// <summary>
	/// This is a multiplier on the radius FindMobBattle uses to gather extra mobs. The radius is
	/// range * 1.5 * addRangeFind, so a range of 100 with the default 1 gives 150.
	/// </summary>
	public float addRangeFind = 1;
	public UILabel textDetail;
	/// <summary>
	/// The number of seconds ChinhTranHinhType2 keeps both sides facing each other before they
	/// start running.
	/// </summary>
	public float TimeIdleBeforeCombat = 1;
	/// <summary>
	/// The pool of every character object, active or not. GetCharacterNew reuses inactive entries
	/// and appends new ones named after their index. Update, GetMobNearMain and GetCharacterByName
	/// all scan it.
	/// </summary>
	public List<GameObject> listCharacter = new List<GameObject>();
	/// <summary>
	/// The combatants of the current fight. GetListEnemyByPlayerId chooses targets from it and
	/// removes entries that are inactive or dying.
	/// </summary>
	private List<BattleCharacterManager> listPlayerInBattle = new List<BattleCharacterManager> ();
	/// <summary>
	/// GetEnemyByID resolves server ids by searching these two lists, after the main character.
	/// </summary>
	private List<GameObject> listEnemyAttack = new List<GameObject>();
	private List<GameObject> listFriendAttack = new List<GameObject>();
	/// <summary>
	/// These lists collect the characters shown in the battle HUD. FindMobBattle creates them anew,
	/// and LoadDataPlayerToObj appends spawned characters before it passes both lists to
	/// UpdateHudBattle.
	/// </summary>
	private List<BattleCharacterManager> listLogHudMyTeam = new List<BattleCharacterManager>();
	private List<BattleCharacterManager> listLogHudEnemys = new List<BattleCharacterManager>();
	/// <summary>
	/// Objects that LoadDataPlayerToObj spawned for one replay. DisableListMobCreate disables them
	/// and empties this list.
	/// </summary>
	private List<GameObject> ListCharCreateNewInBattle = new List<GameObject>();
	/// <summary>
	/// Holds the server's time_looking converted to seconds, or 3 when that value is 0.
	/// </summary>
	private float TotalTimeFind = 9.99f;
	/// <summary>
	/// Lets FirstLoadMain run its setup only once per instance.
	/// </summary>
	private bool firstLoad = true;

	/// <summary>
	/// True while no fight is running. FindMob sets it so FindMobBattle passes its guard,
	/// FindMobBattle clears it once setup is done, and AttackBoss refuses to start unless it is
	/// true.
	/// </summary>
	public bool endGame;
	/// <summary>
	/// Holds the result of the last EndGameRealTime: true when the winner id equals the local
	/// player's id.
	/// </summary>
	public bool isWinBR;
	public Transform ObjBossHK;
	public Transform ObjTowerBC;
	/// <summary>
	/// ShowNextBattle sets this flag. While it is set, OnEndGameRealTime does nothing and
	/// EndGameRealTime stops before it reports a finish, so a battle that is being torn down does
	/// not fire _FinishBattle.
	/// </summary>
	private bool isChangeBattle;

	/// <summary>
	/// For ThienTamThap and SanHeo, FindMobBattle does not reset the combatants or reload the
	/// follower between fights, so their current HP carries over.
	/// </summary>
	public static bool IsBattleKeepHp(TypeBattle battleType){
		if (battleType == TypeBattle.ThienTamThap || battleType == TypeBattle.SanHeo) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Each read goes through GameManager.gameData, so a new dataBattleForClient is seen at once.
	/// </summary>
	public static List<BattleSkillDisplayDetail> ListEffectSkill{
		get{ return GameManager.gameData.dataBattleForClient.listSkillEffectData;}
	}
	public List<BattleMapScript> listMapScript {
		get {
			return GameManager.gameData.dataBattleForClient.listMapPointData;
		}
	}

	/// <summary>
	/// A linear search that returns the first entry whose clientId matches, or null when there is
	/// none. The property is read again on each pass.
	/// </summary>
	public BattleMapScript GetMapScriptByClientId(string clientId){
		for (int i = 0; i < listMapScript.Count; i++) {
			if(listMapScript[i].clientId.Equals(clientId)){
				return listMapScript[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The map point where the main character is treated as standing. It is where FindMobBattle's
	/// path starts and GetMobNearest's search begins, and enemies are placed around its neighbour
	/// points. Teleports and completed runs update it.
	/// </summary>
	public Transform _pointNow;
	#region MyRegion
	/// <summary>
	/// UpdateHudBattle and AttackBoss rebuild these HUD entries, UpdateHpCharacter changes their
	/// values, and CheckInBattleResult and InTeamMain look ids up in them.
	/// </summary>
	private List<HudCharacterScript> _listHudMyTeam = new List<HudCharacterScript>();
	private List<HudCharacterScript> _listHudEnemy = new List<HudCharacterScript>();
	#endregion

	#region GetSet 
	public List<BattleCharacterManager> ListPlayerInBt {
		get { 
			return listPlayerInBattle;
		}
	}


	/// <summary>
	/// ShowNextBattle clears every event and reassigns it, either from the front queued step or
	/// from BattleMobBossMapController.
	/// </summary>
	public event OnEventStartBattle _StartBattle;
	public event OnEventFinishBattle _FinishBattle;
	public event OnBossHkRespon _DestroyBattle;
	public event OnBossHkRespon _ResendDmgPerHit;
	public event JustCallBack _RunToMobSuccess;
	#endregion

	/// <summary>
	/// OnBtnNextBattleClick stores this callback, and OnBtnOkConfirmClick calls it once after
	/// confirmation and then clears it.
	/// </summary>
	public event OnBossHkRespon CallBackWhenOkNextMap;
	/// <summary>
	/// True while the confirm dialog from ShowMessageNextBattle is open. ShowNextBattle uses it to
	/// cancel that dialog.
	/// </summary>
	private bool isRunShowMsSpecial;
	#region bt result with new type
	BattleDetailScript _battleDetailScript { 
		get {
			return bat_display;
		}
		// The setter moves the local main character to index 0 of players[0] and keeps the others
		// in their order. Example: [A, M, B] with M as main becomes [M, A, B]. It then copies each
		// team member's effect_equipment onto the matching user character and pushes it to
		// CharacterMain or PlayerFollow.
		set {
			bat_display = value;
			// Find character main
			List<CharacterScript> lstCharInBattle = bat_display.players[0].characters;
			// FindIndex returns -1 when the main character is absent, and 0 when it is already
			// first. In both cases the `> 0` test leaves the list unchanged.
			int indexMain = lstCharInBattle.FindIndex (x => x.id.Equals (GameManager.playerUser.mainChar.id));
			// Change index when char main not zero
			if(indexMain > 0){ 
				// Declare new list
				List<CharacterScript> lstNewChar = new List<CharacterScript>();
				// Add character main alway in 
				lstNewChar.Add(bat_display.players[0].characters[indexMain]);
				// Add team sorted after main character
				for (int i = 0; i < bat_display.players[0].characters.Count; i++) {
					if(i != indexMain){
						lstNewChar.Add(bat_display.players[0].characters[i]);
					}
				}
				// Reset list char in Battle
				bat_display.players[0].characters = lstNewChar;
			}
			// Update effect for char Team
			for (int i = 0; i < bat_display.players[0].characters.Count; i++) {
				// _battleDetailScript reads back the bat_display just assigned, so this looks at
				// the reordered list.
				CharacterScript charFind = GameManager.playerUser.characters.Find(x=>x.id.Equals(_battleDetailScript.players[0].characters[i].id));
				if(charFind != null){
					charFind.effect_equipment = _battleDetailScript.players[0].characters[i].effect_equipment;
					// Set effect when char main
					if(charFind.main){
						// The main character's effects go to the CharacterMain object and the
						// follower's to PlayerFollow. A character with both flags updates both
						// objects.
						CharacterMain.GetComponent<BattleCharacterManager> ().SetBkEffect (charFind.effect_equipment);
					}
					// Set effect when follower is not null -> clone main or follower
					if(charFind.follower && PlayerFollow != null){
						PlayerFollow.GetComponent<BattleCharacterManager> ().SetBkEffect (charFind.effect_equipment);
					}
				}
			}
		}
	}

	private BattleDetailScript bat_display = new BattleDetailScript();

	/// <summary>
	/// The queue of pending special battles. Index 0 may be the step that is already running (Run
	/// true). AddStepBattle keeps that step first and sorts the rest by Type in descending order.
	/// ShowNextBattle removes the front step only after it has run.
	/// </summary>
	public List<StepBattleResult> ListBattleWillDisplay = new List<StepBattleResult> ();

	/// <summary>
	/// One queued battle: the map to load, its battle type, and the delegates ShowNextBattle wires
	/// into this manager's events. Of the shown factories, only ShowBattleBossHk fills Result and
	/// the HP fields.
	/// </summary>
	public class StepBattleResult
	{
		public StepBattleResult(){
		}
		public TypeBattle Type{ get; set; }
		public string Result{ get; set; }
		public MapData Map{ get; set; }
		/// <summary>
		/// ShowNextBattle sets this when it starts the step. The next ShowNextBattle call then
		/// removes the step from the front of the queue.
		/// </summary>
		public bool Run{ get; set; }
		public OnEventStartBattle eventStart { get; set; }
		public OnEventFinishBattle eventFinish{ get; set; }
		public OnBossHkRespon eventLoadSuccess{ get; set; }
		public OnBossHkRespon eventDestroy{ get; set; }
		public OnBossHkRespon eventResendHit{ get; set; }
		public JustCallBack eventRunToMobSuccess{ get; set; }
		public int currentHp{get;set;}
		public int maxHp{ get; set; }
	}

	/// <summary>
	/// Disables every object spawned for the last replay and forgets it, so the next replay starts
	/// with none.
	/// </summary>
	void DisableListMobCreate(){
		for (int i = 0; i < ListCharCreateNewInBattle.Count; i++) {
			ListCharCreateNewInBattle[i].GetComponent<BattleCharacterManager>().DisableCharacter();
		}
		ListCharCreateNewInBattle.Clear();
	}
	#endregion
	void Awake(){
		StaticScript = this;
	}
	#region Action Multi Battle Type 2
	/// <summary>
	/// Converts the straight-line distance between two transforms, measured in map-local space,
	/// into a time by dividing by GameSetting.time1s*speed. Example: a 300-unit gap with a product
	/// of 150 gives 2.
	/// </summary>
	public static float GetTimeFrom(Transform tran1,Transform tran2 , float speed){
		return Vector3.Distance(BattleMapManager.staticScript.transform.InverseTransformPoint(tran1.position),
		                        BattleMapManager.staticScript.transform.InverseTransformPoint(tran2.position)) / (GameSetting.time1s*speed);
	}
	/// <summary>
	/// With a logged-in player and DebugBattle off, this remembers the user's current map in
	/// mapSendRQ and mapDisplay, loads it as type 0, and resets the HUD. The panel's sorting order
	/// is reset in both cases.
	/// </summary>
	void Start () {
		if (GameManager.playerUser != null && !DebugBattle) {
			mapSendRQ = GameManager.playerUser.userMapInfo.current_map_id;
			mapDisplay = GameManager.gameData.GetMapData(mapSendRQ);
			BattleMapManager.staticScript.LoadMap(mapDisplay,0);
			HudController.staticScript.ClearEnemyTeam ();
			HudController.staticScript.RefreshHudAvatarPlayer ();
		}
		GetComponent<UIPanel> ().sortingOrder = 0;
		GetComponent<UIPanel> ().Refresh ();
	}
	/// <summary>
	/// Collects frame time so that Update re-sorts draw depth about once per second instead of
	/// every frame.
	/// </summary>
	float timeResetZ = 0;
	/// <summary>
	/// About once a second, this orders the active pooled characters plus CharacterMain by their
	/// map-local y using Common.CompareBattleOrderHeroByAttackSpeedDe, then gives each a depth of
	/// index*4. With three characters, the depths are 0, 4 and 8.
	/// </summary>
	void Update(){
		if (timeResetZ >= 1 && GameManager.playerUser != null && !DebugBattle) {
			timeResetZ = 0;

			List<GameObject> listCharSort = new List<GameObject>();
			for (int i = 0; i < listCharacter.Count; i++) {
				if(listCharacter[i].activeSelf){
					listCharSort.Add(listCharacter[i]);
				}
			}
			// CharacterMain is added whether or not it is active.
			listCharSort.Add(CharacterMain);

			// BattleOrderHero is reused as a sort key here: attack_speed holds the y coordinate,
			// not a speed.
			List<BattleOrderHero> list1 = new List<BattleOrderHero>();
			for (int i = 0; i < listCharSort.Count; i++) {
				list1.Add(new BattleOrderHero{
					id = listCharSort[i].name,
					attack_speed = GetInverseTransformPointMap(listCharSort[i].transform).y
				});
			}

			list1.Sort(Common.CompareBattleOrderHeroByAttackSpeedDe);
			for (int i = 0; i < list1.Count; i++) {
				GameObject charActive = null;
				for (int j = 0; j < listCharSort.Count; j++) {
					// Objects are matched back by name, so two objects with the same name would
					// both resolve to the first one.
					if(listCharSort[j].name.Equals(list1[i].id)){
						charActive = listCharSort[j];
						break;
					}
				}
				if(charActive.GetComponent<BattleCharacterManager>() != null){
					charActive.GetComponent<BattleCharacterManager>().SetDepth(i * 4);
				}
			}
		} else {
			timeResetZ += Time.deltaTime;
		}
		// The battle timer counts every frame. ShowBattleRealTime resets it, and EndGameRealTime
		// reports it in milliseconds.
		countTimeBattle += Time.deltaTime;
	}

	private float countTimeBattle;
	#endregion
	#region FirstLoad
	/// <summary>
	/// Runs once, and only with a logged-in player. It loads the main character's card, turns it to
	/// face (2,-2), sets it to Normal, registers the death callback, teleports it onto the map, and
	/// starts the first battle through ShowNextBattle.
	/// </summary>
	public void FirstLoadMain(){
		if (GameManager.playerUser != null && firstLoad) {
			firstLoad = false;
			CharacterMain.GetComponent<BattleCharacterManager> ().LoadInfoCard (GameManager.playerUser.mainChar, GameManager.playerUser.player.id);
			CharacterMain.GetComponent<BattleCharacterAnimation> ().ViewTo(new Vector3(2f,-2f,0));
			CharacterMain.GetComponent<BattleCharacterManager>().SttPlayer = StatusPlayer.Normal;
			CharacterMain.GetComponent<BattleCharacterManager>().ResponWhenCharDie = new OnCharactorRespon(OnCharMainDie);
			ResetCharToTelePoint();
			ShowNextBattle();
		}
	}

	public void LoadDataCharFollower(bool isMainDie){

		CharacterScript charMount = new CharacterScript();

		// With no follower, the object is disabled and PlayerFollow is set to null, so later code
		// relying on PlayerFollow skips the follower.
		if (GameManager.playerUser.followerChar == null  && BattleMapManager._typeBattle != TypeBattle.ToDoi) {
			if(PlayerFollow != null && PlayerFollow.activeSelf){
				PlayerFollow.GetComponent<BattleCharacterManager>().DisableCharacter();
			}
			PlayerFollow = null;
			HudController.staticScript.SetHudAvatarFollower(null);
			return;
		} else {
			if(BattleMapManager._typeBattle == TypeBattle.ToDoi){
				charMount = GameManager.partyUser.characters[0];
				charMount.main = false;
				charMount.isOtherPlayer = true;
			} else {
				charMount = GameManager.playerUser.followerChar;	
			}
		}

		bool IsNewCharFollower = false;

		// A new placement is needed after a map change, after the main character died, for BossHk,
		// or when the current follower is missing or dead.
		if (BattleMapManager.staticScript.IsChangeMap || isMainDie || PlayerFollow == null
		    || !PlayerFollow.GetComponent<BattleCharacterManager>().Alive || BattleMapManager._typeBattle == TypeBattle.BossHk) {

			// An existing object that is still active is reused. Only a null or inactive follower
			// gets a fresh object from the pool.
			if(PlayerFollow == null || !PlayerFollow.activeSelf){
				PlayerFollow = GetCharacterNew(charMount.characterData.code,true);	
			}
	
			IsNewCharFollower = true;

		}
		PlayerFollow.transform.parent = BattleMapManager.staticScript.transform;
		BattleCharacterManager bkCharFollower = PlayerFollow.GetComponent<BattleCharacterManager>();
		bkCharFollower.LoadInfoCard (charMount, GameManager.playerUser.player.id);
		bkCharFollower.EnableCharacter();
		bkCharFollower.SetFollow (CharacterMain.transform);

		// Clearing PointParent keeps the follower out of GetMobNearest, which only picks mobs that
		// have a PointParent.
		bkCharFollower.PointParent = null;

		if (IsNewCharFollower) {

			// GetInfoOfFollow returns the follow direction at index 0 and the local position at
			// index 1. The new follower takes both, so it appears next to the main character.
			object[] infoFollow = CharacterMain.GetComponent<BattleCharacterManager>().GetInfoOfFollow();
			PlayerFollow.transform.localPosition = (Vector3)infoFollow[1];
			bkCharFollower.CharAnimation.SetDirection((BattleCharacterAnimation.CharDirection)infoFollow[0]);

			bkCharFollower.ResponWhenCharDie = new OnCharactorRespon(OnCharMainDie);

		}

		HudCharacterScript infoHud= new HudCharacterScript ();
		infoHud.maxHp = PlayerFollow.GetComponent<BattleCharacterObject> ().FinalMaxHp;
		HudController.staticScript.RefreshHudAvatarFollower (infoHud);
	
	}

	/// <summary>
	/// Picks a teleport point from BattleMapManager. Outside TongKim it picks a random point when
	/// there is more than one; in TongKim it picks index 0 for the Tong side and index 1 otherwise.
	/// The list must not be empty, because index 0 is read first.
	/// </summary>
	public void ResetCharToTelePoint(){
		List<Transform> listTeleOfBoss = BattleMapManager.staticScript.GetListTele ();
		Transform teleTo = listTeleOfBoss [0];
		if (BattleMapManager._typeBattle != TypeBattle.TongKim) {
			if (listTeleOfBoss.Count > 1) {
				// Random.Range with int arguments excludes the maximum, so the index is always
				// valid. Math.Abs leaves it unchanged.
				teleTo = listTeleOfBoss [Math.Abs (UnityEngine.Random.Range (0, listTeleOfBoss.Count))];
			}	
		} else {
			teleTo = listTeleOfBoss[BattleTongKimController.StaticScript.SttPlayer == BattleTongKimController.StatusP.Tong ? 0 : 1];
		}
		ResetCharToTelePoint (teleTo);
	}

	/// <summary>
	/// Makes teleTo the current point and shifts the map so that the point sits at the parent's
	/// origin. The main character is revived and reset, the HUD is refreshed, and the follower is
	/// reloaded except in PvpResult.
	/// </summary>
	public void ResetCharToTelePoint(Transform teleTo){
		_pointNow = teleTo;
		Vector3 posTeleTo = teleTo.localPosition;
		// Read before EnableCharacter, so it records whether the main character was dead before
		// this teleport. That decides whether the follower gets a new placement.
		bool isReloadFollow = !CharacterMain.GetComponent<BattleCharacterManager> ().Alive;
		// The map moves, not the character. Example: a point at (120, -40) puts the map at (-120,
		// 40).
		BattleMapManager.staticScript.transform.localPosition = new Vector3 (-posTeleTo.x, -posTeleTo.y, 0);
		CharacterMain.GetComponent<BattleCharacterManager> ().EnableCharacter ();
		CharacterMain.GetComponent<BattleCharacterManager> ().ResetInfoCharacter ();
		HudCharacterScript infoHud= new HudCharacterScript ();
		infoHud.maxHp = CharacterMain.GetComponent<BattleCharacterObject> ().FinalMaxHp;
		HudController.staticScript.RefreshHudAvatarPlayer (infoHud);
		if(BattleMapManager._typeBattle != TypeBattle.PvpResult){
			LoadDataCharFollower (isReloadFollow);
		}
	}
	#endregion
	#region Action Multi Battle 
	/// <summary>
	/// The previous search is stopped by name before a new one starts. endGame is set to true
	/// because FindMobBattle exits at once when it is false.
	/// </summary>
	public void FindMob(float time = 0f){
		StopCoroutine ("FindMobBattle");
		endGame = true;
		StartCoroutine ("FindMobBattle",time);
	}

	public void StopFindMob(){
		StopCoroutine ("FindMobBattle");
	}
	
	/// <summary>
	/// The auto-hunt sequence. It waits for CanStartBattleNormal, resets the team, waits for mob
	/// data, picks a target mob and up to a cap of nearby mobs, reports them through _StartBattle,
	/// walks the main character there point by point, and fires _RunToMobSuccess on arrival.
	/// </summary>
	IEnumerator FindMobBattle(float time){
		if (!endGame) {
			yield break;
		}
		// Each stage below sits in its own try/catch with a numbered log message. C# does not
		// allow yield return inside a try block that has a catch clause, so the waits sit between
		// the blocks and one failing stage does not end the coroutine.
		Type = BattleType.ShowResult;
		while (!CanStartBattleNormal) {
			yield return new WaitForSeconds(1f);
		}
		isChangeBattle = false;
		// Battles that keep HP skip this reset, so wounded characters stay wounded.
		if(!BattleManager.IsBattleKeepHp(BattleMapManager._typeBattle)){
			foreach (BattleCharacterManager item in listPlayerInBattle) {
				item.SttPlayer = StatusPlayer.Normal;
				item.StartBattleRealTime = 0;
				item.ResetInfoCharacter();
			}
		}
		yield return new WaitForSeconds(0.2f);
		textDetail.text = GameText.FindMob;
		try{
			if(!CharacterMain.GetComponent<BattleCharacterManager>().Alive){
				CharacterMain.GetComponent<BattleCharacterManager>().EnableCharacter();
			}
			HudController.staticScript.ClearEnemyTeam ();
			CharacterMain.GetComponent<BattleCharacterManager>().LoadInfoCard(GameManager.playerUser.mainChar,GameManager.playerUser.player.id);
			_listHudEnemy.Clear();
			_listHudMyTeam.Clear();
			listFriendAttack.Clear();
			listEnemyAttack.Clear();
			// Clearing endGame marks a search in progress. ShowBattleResultType2 uses it to stop
			// this coroutine.
			endGame = false;
			if(!BattleManager.IsBattleKeepHp(BattleMapManager._typeBattle)){
				LoadDataCharFollower (false);
			}
		} catch(Exception ex){
			DebugManager.staticScript.DebugLog("error 1: "+ex);

		}
		yield return new WaitForSeconds(0.1f);
		int coutCheck = 0;

		// Polls every 1.5 s until the map's mob data has loaded. The counter logs on every fourth
		// check, which is about once every 6 s.
		while (!BattleMapManager.loadDataMobSuccess) {
			coutCheck ++;
			if(coutCheck > 3){
				DebugManager.staticScript.DebugLog("wait load data mob...");
				coutCheck = 0;
			}
			yield return new WaitForSeconds(1.5f);
		}

		// The combatant list is rebuilt with the main character first, then the follower if it is
		// active. The follower also goes into listFriendAttack so that GetEnemyByID can find it.
		try{
			listLogHudMyTeam = new List<BattleCharacterManager>();
			listLogHudEnemys = new List<BattleCharacterManager>();
			listPlayerInBattle.Clear();
			listPlayerInBattle.Add(CharacterMain.GetComponent<BattleCharacterManager>());
			listLogHudMyTeam.Add(CharacterMain.GetComponent<BattleCharacterManager>());

			if(PlayerFollow != null && PlayerFollow.activeSelf){
				listPlayerInBattle.Add(PlayerFollow.GetComponent<BattleCharacterManager>());
				listLogHudMyTeam.Add(PlayerFollow.GetComponent<BattleCharacterManager>());
				listFriendAttack.Add(PlayerFollow);
			}
		}catch(Exception ex){
			DebugManager.staticScript.DebugLog("error 2: "+ex);

		}
		GameObject mobAttack = null;
		// Retries GetMobNearest every 0.1 s. The coroutine waits here until some reachable point
		// has an eligible mob.
		while (mobAttack == null) {
			try{
				mobAttack = GetMobNearest();
			} catch(Exception ex){
				DebugManager.staticScript.DebugLog("error 3: "+ex);

			}
			if(mobAttack == null){ 
				yield return new WaitForSeconds(0.1f);
			}
		}
		
		
		Transform pointSelect = null;
		try{
			pointSelect = mobAttack.GetComponent<BattleCharacterManager>().PointParent.transform;
			// Extra mobs come from two sources: first the mobs listed on the target's own point,
			// then any mob within the scaled range of the target, nearest first.
			List<GameObject> listMobNear = GetMobNearMain(GameManager.playerUser.mainChar.characterData.range * 1.5f * addRangeFind , mobAttack.transform);

			List<string> listAttack = new List<string>();
			mobsAtk = string.Empty;	
			List<GameObject> listMob = pointSelect.GetComponent<BattlePositionMoveScript>().listMob;
			// The default cap is 3 enemies. PhongLangDo uses PhongLangDoManager.MaxMobKill, and
			// Mob battles on a map whose parent is the first group_map entry are capped at 2.
			int maxMobAtkMulti = 3;
			if(BattleMapManager._typeBattle == TypeBattle.PhongLangDo){
				maxMobAtkMulti = PhongLangDoManager.MaxMobKill;
			}
			if(BattleMapManager._typeBattle == TypeBattle.Mob){
				int idxGroup = GameManager.gameData.group_map.FindIndex(x=>x.id.Equals(BattleMapManager.staticScript.mapdata.parent_id));
				if( idxGroup == 0){
					maxMobAtkMulti = 2;
				}
			}

			for (int i = 0; i < listMob.Count; i++) {
				if(listLogHudEnemys.Count >= maxMobAtkMulti){
					break;
				}
				BattleCharacterManager mb = listMob[i].GetComponent<BattleCharacterManager>();
				bool isCanAtk = true;
				for (int j = 0; j < listPlayerInBattle.Count; j++) {
					BattleCharacterManager mm = listPlayerInBattle[j];
					// A mob whose object name already belongs to an active combatant is skipped.
					// This also skips the target when it turns up again in the near-mob list.
					if(mm.gameObject.name.Equals(listMob[i].name) && mm.gameObject.activeSelf){
						isCanAtk = false;
						break;
					}
				}
				// Mobs whose currentId contains '-' are never added. If they are not clones they
				// are also disabled.
				if(mb.cardScript.currentId.Contains('-')){
					if(mb._typeChar != TypeCharacter.Clone){
						mb.DisableCharacter ();
					}
					isCanAtk = false;
				}
				if(isCanAtk && mb._typeChar != TypeCharacter.Clone){
					mb.CharAnimation.LocalViewTo(GetInverseTransformPointMap(CharacterMain.transform));
					// mobsAtk is a comma-separated list of names. Example: two mobs named A and B
					// give "A, B".
					if(listAttack.Count == 0){
						mobsAtk = mb.cardScript.characterData.name;
					} else {
						mobsAtk += ", "+mb.cardScript.characterData.name;
					}
					listAttack.Add(mb.cardScript.currentId);
					mb.StopRunning ();
					listPlayerInBattle.Add(mb);
					listLogHudEnemys.Add(mb);
					listEnemyAttack.Add(mb.gameObject);
				}
			}
			// Same checks as the loop above, applied to the nearby mobs until the cap is reached.
			foreach (GameObject mobHandle in listMobNear) {
				if(listLogHudEnemys.Count >= maxMobAtkMulti){
					break;
				}
				BattleCharacterManager mb = mobHandle.GetComponent<BattleCharacterManager>();
				bool isCanAtk = true;
				for (int j = 0; j < listPlayerInBattle.Count; j++) {
					BattleCharacterManager mm = listPlayerInBattle[j];
					if(mm.gameObject.name.Equals(mobHandle.name) && mm.gameObject.activeSelf){
						isCanAtk = false;
						break;
					}
				}
				if(mb.cardScript.currentId.Contains('-')){
					if(mb._typeChar != TypeCharacter.Clone){
						mb.DisableCharacter();
					}
					isCanAtk = false;
				}
				if(isCanAtk && mb._typeChar != TypeCharacter.Clone){
					mb.CharAnimation.LocalViewTo(GetInverseTransformPointMap(CharacterMain.transform));
					if(listAttack.Count == 0){
						mobsAtk = mb.cardScript.characterData.name;
					} else {
						mobsAtk += ", "+mb.cardScript.characterData.name;
					}
					listAttack.Add(mb.cardScript.currentId);
					mb.StopRunning ();
					listPlayerInBattle.Add(mb);
					listLogHudEnemys.Add(mb);
					listEnemyAttack.Add(mb.gameObject);
				}
			}
			if(listAttack.Count == 0){
				DebugManager.staticScript.DebugLog("error find mob");
			}
			// Handlers receive the ids of the chosen mobs and their joined names. Both are empty
			// when no mob qualified.
			if(_StartBattle != null){
				_StartBattle(listAttack,mobsAtk);
			}
			// Every chosen mob is set to Combat and stopped so that it waits where it stands.
			int countMobAtk = listEnemyAttack.Count;
			for (int i = 0; i < countMobAtk; i++) {
				listEnemyAttack[i].GetComponent<BattleCharacterManager>().SttPlayer = StatusPlayer.Combat;
				listEnemyAttack[i].GetComponent<BattleCharacterManager>().StopRunning();
			}
		} catch(Exception ex){
			DebugManager.staticScript.DebugLog("error 4: "+ex);
		}
		List<Transform> listWay = new List<Transform>();
		try{
		listWay = GetListWay(_pointNow,pointSelect);
		}catch(Exception ex){
			DebugManager.staticScript.DebugLog("error 5: "+ex);
		}
		// The path includes both endpoints. The loop skips the first point, where the character
		// already stands, and the last point, the target's point, so a path [P0, P1, P2, P3] runs
		// to P1 and then P2.
		for (int i = 1; i < listWay.Count-1; i++) {
			float timeToNextPosition = 0;
			try{

				CharacterMain.GetComponent<BattleCharacterManager>().SttPlayer = StatusPlayer.Combat;
				timeToNextPosition = CharacterMain.GetComponent<BattleCharacterAnimation>().RunTo(listWay[i]);
			}catch(Exception ex){
				DebugManager.staticScript.DebugLog("error 6: "+ex);

			}
			// Waiting 0.1 s less than the travel time starts the next leg just before the current
			// one ends, which chains the moves.
			yield return new WaitForSeconds(timeToNextPosition - 0.1f);
		}
		float timeToRun = 0;
		float countTime = 0;
		try{
			_pointNow = pointSelect;
			CharacterMain.GetComponent<BattleCharacterManager>().SttPlayer = StatusPlayer.Combat;
			CharacterMain.GetComponent<BattleCharacterAnimation>().RunTo(mobAttack.transform);
			// The second RunTo targets the mob's local position with the extra flag set, and its
			// returned time is the one kept.
			timeToRun = CharacterMain.GetComponent<BattleCharacterAnimation>().RunTo(mobAttack.transform.localPosition,true);

		}catch(Exception ex){
			DebugManager.staticScript.DebugLog("error 7: "+ex);

		}
		// Waits for the run animation to end. After 5 s it forces Idle, so a stuck animation
		// cannot hold the coroutine forever.
		while(CharacterMain.GetComponent<BattleCharacterAnimation>().AnimationPlaying != AnimationCharacter.Idle){
			countTime += Time.deltaTime;
			yield return null;
			if(countTime >= 5f){
				CharacterMain.GetComponent<BattleCharacterAnimation>().SetAnimation(AnimationCharacter.Idle, true);
				break;
			}
		}
		if(_RunToMobSuccess != null){
			_RunToMobSuccess();
		}
		textDetail.text = "";
	}

	/// <summary>
	/// A best-first search over map points. Each node's score is its straight-line distance to the
	/// start plus its distance to the end, not the cost of the path walked. The result runs from
	/// pointStart to pointEnd inclusive; it is empty when either point lacks
	/// BattlePositionMoveScript, when both have the same name, or when the end cannot be reached.
	/// </summary>
	List<Transform> GetListWay(Transform pointStart, Transform pointEnd){
		if(pointStart.GetComponent<BattlePositionMoveScript>() == null || pointEnd.GetComponent<BattlePositionMoveScript>() == null)
			return new List<Transform>();
		if(pointStart.name.Equals(pointEnd.name))
			return new List<Transform>();
		AStarDetail first = new AStarDetail(pointStart, pointStart,pointEnd);
		AStarDetail last = new AStarDetail(pointEnd, pointStart, pointEnd);
		List<AStarDetail> closed = new List<AStarDetail>(); // The set of nodes already evaluated
		List<AStarDetail> open = new List<AStarDetail>(); // Nodes to be evaluated
		open.Add (first);
		while (open.Count > 0) {
			// Chooses the open node with the lowest score. On ties the earliest node in open wins.
			AStarDetail NodeMin = open[0];
			for (int i = 0; i < open.Count; i++) {
				if(NodeMin.rangeBetween > open[i].rangeBetween){
					NodeMin = open[i];
				}
			}
			open.Remove(NodeMin);
			closed.Add(NodeMin);
			// AStarDetail.Equals compares point names, so this test, and the Contains calls below,
			// match nodes by name.
			if(NodeMin.Equals(last)){
				return NodeMin.GetListWay;
			}
			// Neighbours come from GetListPointNeared(pointEnd) on the node's
			// BattlePositionMoveScript.
			List<Transform> listAround = NodeMin.ListCanGo;
			for (int i = 0; i < listAround.Count; i++) {
				AStarDetail newNode = new AStarDetail(listAround[i],pointStart,pointEnd);
				if(!closed.Contains(newNode)){
					// Only nodes not yet in open are added, each with NodeMin as its parent.
					if((!open.Contains(newNode) || NodeMin.rangeBetween < newNode.rangeBetween)){
						newNode.cameFrom = NodeMin;
						if(!open.Contains(newNode)){
							open.Add(newNode);
						}
					}
				}
			}
		}
		return new List<Transform>();
	}

	/// <summary>
	/// Resolves a server character id to a scene transform. It checks the main character's card
	/// first, then the active friends, then the active enemies, and returns null when nothing
	/// matches.
	/// </summary>
	Transform GetEnemyByID(string ID){
		Transform posTartget = null;
		if(CharacterMain.GetComponent<BattleCharacterManager>().cardScript.id.Equals(ID)){
			posTartget = CharacterMain.transform;
		} else {
			GameObject enemy = null;
			for (int i = 0; i < listFriendAttack.Count; i++) {
				if(listFriendAttack[i].activeSelf && listFriendAttack[i].GetComponent<BattleCharacterManager>().cardScript.id.Equals(ID)){
					enemy = listFriendAttack[i];
					break;
				}
			}
			if(enemy == null){
				for (int i = 0; i < listEnemyAttack.Count; i++) {
					if(listEnemyAttack[i].activeSelf && listEnemyAttack[i].GetComponent<BattleCharacterManager>().cardScript.id.Equals(ID)){
						enemy = listEnemyAttack[i];
						break;
					}
				}
			}
			if(enemy != null){
				posTartget = enemy.transform;
			}
		}
		return posTartget;
	}

	/// <summary>
	/// Sets up display of a finished battle from the server. It reorders the team through the
	/// property setter, stops any running FindMobBattle, flags every character as fake when only
	/// showing a result, and records the search time. ShowBattleType2 then places the characters.
	/// </summary>
	public void ShowBattleResultType2(BattleDetailScript result,bool isShowResult = true, bool autoStart = true){
		isChangeBattle = false;
		// TongKim and BossHk do not update the next-battle caption.
		if(BattleMapManager._typeBattle != TypeBattle.TongKim && BattleMapManager._typeBattle != TypeBattle.BossHk){
			ShowTextNextBattle ();
		}
		_battleDetailScript = result;

		// A false endGame means FindMobBattle is mid-search, so it is stopped here before the
		// result takes over.
		if (!endGame) {
			endGame = true;
			StopCoroutine("FindMobBattle");
		}

		for (int i = 0; i < result.players.Count; i++) {
			for (int j = 0; j < result.players[i].characters.Count; j++) {
				if(isShowResult){
					result.players[i].characters[j].isFakeChar = true;
				} else {
					result.players[i].characters[j].isFakeChar = false;
				}
			}
		}
		string mobNames = string.Empty;
		for (int i = 0; i < _battleDetailScript.players[1].characters.Count; i++) {
			if(i == 0){
				mobNames = _battleDetailScript.players[1].characters[i].name;
			} else {
				mobNames += ", "+ _battleDetailScript.players[1].characters[i].name;
			}
		}

		// time_looking is in milliseconds. Example: 4500 gives 4.5 s, and 0 falls back to 3 s.
		TotalTimeFind = _battleDetailScript.time_looking / 1000f;
		if (TotalTimeFind == 0) {
			TotalTimeFind = 3;
		}
		List<string> listIdPlayMobInBt = new List<string>();
		for (int i = 0; i < _battleDetailScript.players[1].characters.Count; i++) {
			listIdPlayMobInBt.Add(_battleDetailScript.players[1].characters[i].characterData.code);
		}

		ShowBattleType2(_battleDetailScript, isShowResult, autoStart);
	}

	/// <summary>
	/// Places the result's characters. The follower is hidden, the main character takes
	/// players[0][0], allies spawn above the current point, and enemies spawn above a random
	/// neighbour point. Show-result mode then runs the replay coroutine; otherwise the objects join
	/// listPlayerInBattle for a live fight, which starts at once only when autoStart is true.
	/// </summary>
	void ShowBattleType2(BattleDetailScript battle, bool isShowResult = true, bool autoStart = false){
		if(PlayerFollow != null && NGUITools.GetActive(PlayerFollow)){
			PlayerFollow.SetActive(false);	
		}
		CharacterMain.GetComponent<BattleCharacterManager>().LoadInfoCard (battle.players [0].characters [0],GameManager.playerUser.player.id);
		if (isShowResult) {
			Type = BattleType.ShowResult;
		} else {

			// A live fight clears endGame and restarts the combatant list with only the main
			// character. Spawned allies and enemies are appended below.
			endGame = false;

			listPlayerInBattle.Clear();
			listPlayerInBattle.Add(CharacterMain.GetComponent<BattleCharacterManager>());

		}
		_listHudEnemy.Clear();
		_listHudMyTeam.Clear();
		listFriendAttack.Clear();
		listEnemyAttack.Clear();

		Transform posTartget = null;
		Transform posMyTeam = null;

		List<GameObject> listWillSorted = new List<GameObject>();
		listWillSorted.Add(CharacterMain);
		BattlePlayerDetail playerOfBt = battle.players[1];
		// The current point must have at least one neighbour; Random.Range with int bounds always
		// gives a valid index.
		List<Transform> ListpointOfEnemyDisplay = _pointNow.GetComponent<BattlePositionMoveScript>().GetListPointCanMove;
		Transform posDisplay = ListpointOfEnemyDisplay[Mathf.Abs(UnityEngine.Random.Range(0, ListpointOfEnemyDisplay.Count))];
		if (battle.players[0].characters.Count > 1) {

			for (int i = 1; i < battle.players[0].characters.Count; i++) {
				CharacterScript charInBt = battle.players[0].characters[i];
				GameObject charDisplay = GetCharacterNew(charInBt.characterData.code,false);
				charDisplay.GetComponent<BattleCharacterManager> ().LoadInfoCard (charInBt,GameManager.playerUser.player.id);
				charDisplay.transform.parent = BattleMapManager.staticScript.transform;
				// Each extra ally is stacked 50 units higher than the one before: 50, 100, and so
				// on for i = 1, 2.
				charDisplay.transform.localPosition = _pointNow.localPosition + new Vector3(0,50 * i,0);
				charDisplay.GetComponent<BattleCharacterManager>().EnableCharacter();
				listFriendAttack.Add(charDisplay);
				if(!isShowResult){
					listPlayerInBattle.Add(charDisplay.GetComponent<BattleCharacterManager>());
				}
			}
		}

		for (int i = 0; i < playerOfBt.characters.Count; i++) {
			TypeCharacter typeChar = TypeCharacter.Normal;
			// In BossHk and ViemDe, enemies load as BossNormal; otherwise they load as Normal.
			if(BattleMapManager._typeBattle == TypeBattle.BossHk || BattleMapManager._typeBattle == TypeBattle.ViemDe){
				typeChar = TypeCharacter.BossNormal;
			}
			GameObject charDisplay = GetCharacterNew (playerOfBt.characters [i].characterData.code,false);
			charDisplay.GetComponent<BattleCharacterManager> ().LoadInfoCard (playerOfBt.characters[i], GameManager.playerUser.userMapInfo.current_map_id, typeChar);
			charDisplay.transform.parent = BattleMapManager.staticScript.transform;
			charDisplay.transform.localPosition = posDisplay.localPosition + new Vector3(0,50 * i,0);
			charDisplay.GetComponent<BattleCharacterManager>().EnableCharacter();
			listEnemyAttack.Add(charDisplay);
			if(!isShowResult){
				listPlayerInBattle.Add(charDisplay.GetComponent<BattleCharacterManager>());
			}
		}

		HudController.staticScript.ClearEnemyTeam ();
		posTartget = CharacterMain.transform;
		// Enemy 0 becomes the point the team runs toward, so players[1] needs at least one
		// character.
		posMyTeam = listEnemyAttack [0].transform;

		if (isShowResult) {
			isShowBattleResult = true;
			StartCoroutine("ChinhTranHinhType2",new object[]{posTartget, posMyTeam});
		} else {
			// autoStart is xac dinh bat dau bat dau dem gio, hiển thị battle hoặc phải chờ
			if(autoStart){
				// Without autoStart, the objects stay placed until ShowBattleRealTime is called
				// separately.
				ShowBattleRealTime();
			}
		}
	}

	/// <summary>
	/// Replays a result without ShowBattleType2's placement. An empty focus array makes
	/// ChinhTranHinhType2 use the main character and the first enemy as the two focus points.
	/// </summary>
	public void ShowBattleResultNew(BattleDetailScript battle,BattleResultType typeBt = BattleResultType.TRAIN ){
		_battleDetailScript = battle;
		TypeBtResult = typeBt;
		isChangeBattle = false;
		StartCoroutine("ChinhTranHinhType2",new object[0]);
	}

	/// <summary>
	/// Matches the result's characters to scene objects. Objects are reused by parent_id where
	/// possible; missing characters get a new or follower object. Friend and enemy lists keep only
	/// matched objects, and the HUD is rebuilt. It waits 1 s when anything was spawned, so the new
	/// objects are ready before the replay moves them.
	/// </summary>
	private IEnumerator LoadDataPlayerToObj(BattleDetailScript battle)
	{
		// When the parent_id matches, the loaded card is kept and only its id and main flag
		// change; otherwise the card is reloaded.
		if (battle.players[0].characters[0].parent_id.Equals(CharacterMain.GetComponent<BattleCharacterManager>().cardScript.parent_id)) {
			CharacterMain.GetComponent<BattleCharacterManager>().cardScript.id = battle.players[0].characters[0].id;
			CharacterMain.GetComponent<BattleCharacterManager>().cardScript.main = true;
		} else {
			CharacterMain.GetComponent<BattleCharacterManager> ().LoadInfoCard (battle.players[0].characters[0],GameManager.playerUser.player.id);
		}
		CharacterMain.GetComponent<BattleCharacterManager>().cardScript.id = battle.players[0].characters[0].id;
		CharacterMain.GetComponent<BattleCharacterManager> ().ResetInfoCharacter ();

		// Số thứ tự của char trong action
		for (int i = 0; i < battle.action.Count; i++) {
			// Each action's sequence_id is copied onto its attacker and defenders, so
			// per-character data carries the step it belongs to.
			if(battle.action[i].attacker != null){
				battle.action[i].attacker.sequence_id = battle.action[i].sequence_id;
			}
			if(battle.action[i].defenders != null){
				for (int j = 0; j < battle.action[i].defenders.Count; j++) {
					battle.action[i].defenders[j].sequence_id = battle.action[i].sequence_id;
				}
			}
		}

		List<GameObject> listObjTeamLoaded = new List<GameObject> ();
		List<GameObject> listObjEnemyLoaded = new List<GameObject> ();

		List<Transform> ListpointOfEnemyDisplay = _pointNow.GetComponent<BattlePositionMoveScript>().GetListPointCanMove;
		Transform posDisplay = ListpointOfEnemyDisplay[Mathf.Abs(UnityEngine.Random.Range(0, ListpointOfEnemyDisplay.Count))];


		// Set when any character had to be spawned, which triggers the 1 s wait before pruning.
		bool createNew = false;

		if (battle.players[0].characters.Count > 1) {

			for (int i = 1; i < battle.players[0].characters.Count; i++) {
				CharacterScript charRefer = battle.players[0].characters[i];
				GameObject objDisplayFinal = null;

				// so sanh voi cac char trong map
				for (int chkObjInListActive = 0; chkObjInListActive < listFriendAttack.Count; chkObjInListActive ++) {
					CharacterScript charCurrent = listFriendAttack[chkObjInListActive].GetComponent<BattleCharacterManager>().cardScript;
					// A scene object can be matched only once, which is tracked by name in
					// listObjTeamLoaded. Two characters with the same parent_id therefore take two
					// different objects.
					if(charCurrent.parent_id.Equals(charRefer.parent_id) && !listObjTeamLoaded.Exists(x=>x.name.Equals(listFriendAttack[chkObjInListActive].name))){
						objDisplayFinal = listFriendAttack[chkObjInListActive];
						break;
					}
				}
				// Nếu không so sánh thấy thì sẽ tạo hình
				if(objDisplayFinal == null){
					// The first extra teammate takes the PlayerFollow object when one exists; any
					// others come from the pool.
					if(i == 1 && PlayerFollow != null){
						objDisplayFinal = PlayerFollow;
					} else {
						// The display code passed to GetCharacterNew is taken from characters[1]
						// for every i. The card loaded next comes from characters[i].
						objDisplayFinal = GetCharacterNew(battle.players[0].characters[1].characterData.code,false);
					}
					objDisplayFinal.GetComponent<BattleCharacterManager> ().LoadInfoCard (battle.players[0].characters[i],GameManager.playerUser.player.id);
					objDisplayFinal.transform.parent = BattleMapManager.staticScript.transform;
					objDisplayFinal.transform.localPosition = _pointNow.localPosition + new Vector3(0,50 * i,0);
					objDisplayFinal.GetComponent<BattleCharacterManager>().EnableCharacter();
					// Recording the object here lets DisableListMobCreate remove it at the end of
					// the battle.
					ListCharCreateNewInBattle.Add(objDisplayFinal);
					listFriendAttack.Add(objDisplayFinal);
					listLogHudMyTeam.Add(objDisplayFinal.GetComponent<BattleCharacterManager>());
					createNew = true;
				} else {
					// gỏim thoát hình map cũ, tấn công, về map mới nên bị lỗi id -> fix tạm thời
					objDisplayFinal.GetComponent<BattleCharacterManager>().cardScript.id = charRefer.id;
					// A reused object keeps its visuals but takes the result's id and name, so
					// GetEnemyByID matches it during the replay.
					objDisplayFinal.GetComponent<BattleCharacterManager>().cardScript.name = charRefer.name;
				}
				listObjTeamLoaded.Add(objDisplayFinal);
			}
		} else if(PlayerFollow != null){
			// A team of one hides the follower object.
			PlayerFollow.GetComponent<BattleCharacterManager>().DisableCharacter();
		}
		// Friends that the result does not mention are dropped, so their attacks and targets are
		// not resolved during the replay.
		for (int i = listFriendAttack.Count - 1 ; i >= 0; i--) {
			if(!listObjTeamLoaded.Exists(x=>x.name.Equals(listFriendAttack[i].name))){
				listFriendAttack.RemoveAt(i);
			}
		}

		for (int i = 0; i < battle.players[1].characters.Count; i++) {
			CharacterScript charRefer = battle.players[1].characters[i];
			GameObject objDisplayFinal = null;

			// so sanh voi cac char trong map
			for (int j = 0; j < listEnemyAttack.Count; j++) {
				// Same one-to-one parent_id matching as for teammates, this time against the
				// enemies already on the map.
				CharacterScript charCurrent = listEnemyAttack[j].GetComponent<BattleCharacterManager>().cardScript;
				if(charCurrent.parent_id.Equals(charRefer.parent_id) && !listObjEnemyLoaded.Exists(x=>x.name.Equals(listEnemyAttack[j].name))){
					objDisplayFinal = listEnemyAttack[j];
					break;
				}
			}

			TypeCharacter typeChar = TypeCharacter.Normal;
			if(BattleMapManager._typeBattle == TypeBattle.BossHk && TypeBtResult == BattleResultType.TRAIN){
				typeChar = TypeCharacter.BossHk;
			}
			if(BattleMapManager._typeBattle == TypeBattle.Boss || BattleMapManager._typeBattle == TypeBattle.PhongLangDoBoss){
				typeChar = TypeCharacter.BossNormal;
			}
			if(BattleMapManager._typeBattle == TypeBattle.ToDoi && BattleToDoiController.StaticScript.IsBoss){
				typeChar = TypeCharacter.BossNormal;
			}
			if(BattleMapManager._typeBattle == TypeBattle.ViemDe){
				typeChar = TypeCharacter.BossHk;
			}
			// Nếu không so sánh thấy thì sẽ tạo hình
			if(objDisplayFinal == null){
				// New enemies load with the current map id and are stacked 50 units apart above
				// the random neighbour point.
				objDisplayFinal = GetCharacterNew(battle.players[1].characters[i].characterData.code, false);
				objDisplayFinal.GetComponent<BattleCharacterManager>().LoadInfoCard(battle.players[1].characters[i], BattleMapManager.staticScript.mapdata.id, typeChar);
				objDisplayFinal.transform.parent = BattleMapManager.staticScript.transform;
				objDisplayFinal.transform.localPosition = posDisplay.localPosition + new Vector3(0,50 * i,0);
				objDisplayFinal.GetComponent<BattleCharacterManager>().EnableCharacter();
				ListCharCreateNewInBattle.Add(objDisplayFinal);

				listEnemyAttack.Add(objDisplayFinal);
				listLogHudEnemys.Add(objDisplayFinal.GetComponent<BattleCharacterManager>());
				createNew = true;
			} else {
				objDisplayFinal.GetComponent<BattleCharacterManager>().cardScript.id = charRefer.id;
				objDisplayFinal.GetComponent<BattleCharacterManager>().cardScript.name = charRefer.name;

			}
			listObjEnemyLoaded.Add(objDisplayFinal);
		}
		// The 1 s pause only happens when something was spawned.
		if (createNew) {
			yield return new WaitForSeconds (1f);
		}
		// Enemies that the result does not mention are dropped.
		for (int i = listEnemyAttack.Count - 1 ; i >= 0; i--) {
			if(!listObjEnemyLoaded.Exists(x=>x.name.Equals(listEnemyAttack[i].name))){
				listEnemyAttack.RemoveAt(i);
			}
		}
		// The log lists can contain characters from the earlier FindMobBattle together with the
		// ones spawned above.
		UpdateHudBattle(listLogHudMyTeam,listLogHudEnemys,true);
	}

	/// <summary>
	/// Enemies are found through the card ids of listEnemyAttack's objects, and teammates through
	/// the HUD entries.
	/// </summary>
	public bool CheckInBattleResult(string id){
		bool containInEnemy = listEnemyAttack.Exists(x=>x.GetComponent<BattleCharacterManager>().cardScript.id.Equals(id));
		if(!containInEnemy){
			bool containInMyTeam = _listHudMyTeam.Exists(x=>x.id.Equals(id));
			return containInMyTeam;
		}
		return true;
	}
	/// <summary>
	/// The replay coroutine. It puts the main character first, reloads and matches every character,
	/// makes both sides face and run at each other, then runs the action list in order. Only SLEEP
	/// actions wait; ATTACK, UPDATE and END steps that follow each other run in the same frame.
	/// </summary>
	private IEnumerator ChinhTranHinhType2(object [] listObjFocus){
		// Them nhan vat vào hệ thống nếu không tìm thấy
		if(!_battleDetailScript.players[0].characters[0].id.Equals(GameManager.playerUser.mainChar.id)){
			// A swap, not a shift: [A, B, M] becomes [M, B, A].
			int idxMain = _battleDetailScript.players[0].characters.FindIndex(x=>x.id.Equals(GameManager.playerUser.mainChar.id));
			if(idxMain >= 0){
				CharacterScript charMainBt = _battleDetailScript.players[0].characters[idxMain];
				_battleDetailScript.players[0].characters[idxMain] = _battleDetailScript.players[0].characters[0];
				_battleDetailScript.players[0].characters[0] = charMainBt;
			}
		}
		// The first team character shows the player's name and is marked main.
		_battleDetailScript.players[0].characters[0].name = _battleDetailScript.players[0].name;
		_battleDetailScript.players[0].characters[0].main = true;
		// In PVP every side's first character takes its player's name. Current friends are
		// disabled and the enemy list is emptied, so every object is matched afresh.
		if(TypeBtResult == BattleResultType.PVP){
			for (int i = 0; i < _battleDetailScript.players.Count; i++) {
				_battleDetailScript.players[i].characters[0].name = _battleDetailScript.players[i].name;
			}
			for (int i = 0; i < listFriendAttack.Count; i++) {
				listFriendAttack[i].GetComponent<BattleCharacterManager>().DisableCharacter();
			}
			listEnemyAttack.Clear();
		}

		List<CharacterScript> listCharInBattle = new List<CharacterScript>();

		for (int i = 0; i < _battleDetailScript.players.Count; i++) {
			listCharInBattle.AddRange(_battleDetailScript.players[i].characters);
		}

		// Waits for BattleMapManager to reload all characters before matching them to objects.
		yield return StartCoroutine (BattleMapManager.staticScript.ReloadCharInBattle(listCharInBattle));

		yield return StartCoroutine(LoadDataPlayerToObj(_battleDetailScript));
		
		Transform posTartget = null;
		Transform posMyTeam = null;

		// A non-empty array supplies the two focus transforms; otherwise the main character and
		// the first enemy are used.
		if(listObjFocus != null && listObjFocus.Length > 0){
			posTartget = listObjFocus [0] as Transform;
			posMyTeam = listObjFocus [1] as Transform;
		} else {
			posTartget = CharacterMain.transform;
			posMyTeam = listEnemyAttack [0].transform;
		}

		CharacterMain.GetComponent<BattleCharacterAnimation> ().LocalViewTo(GetInverseTransformPointMap(posMyTeam));
		foreach (GameObject item in listFriendAttack) {
			item.GetComponent<BattleCharacterManager>().StopBamDit();
			item.GetComponent<BattleCharacterAnimation> ().LocalViewTo(GetInverseTransformPointMap(posMyTeam));
		}

		foreach (GameObject item in listEnemyAttack) {
			item.GetComponent<BattleCharacterAnimation> ().LocalViewTo(GetInverseTransformPointMap(posTartget));
		}
		// A pause with the two sides facing each other.
		yield return new WaitForSeconds(TimeIdleBeforeCombat);

		CharacterMain.GetComponent<BattleCharacterManager>().SttPlayer = StatusPlayer.Combat;
		// The shortest run time of all characters decides when the action replay begins. The
		// slower runners are still moving when it starts.
		float minTimeRun = CharacterMain.GetComponent<BattleCharacterAnimation> ().RunTo (posMyTeam);
		foreach (GameObject item in listFriendAttack) {
			item.GetComponent<BattleCharacterManager>().SttPlayer = StatusPlayer.Combat;
			float time = item.GetComponent<BattleCharacterAnimation> ().RunTo (posMyTeam);
			if(time < minTimeRun){
				minTimeRun = time;
			}
		}

		foreach (GameObject item in listEnemyAttack) {
			item.GetComponent<BattleCharacterManager>().SttPlayer = StatusPlayer.Combat;
			float time = item.GetComponent<BattleCharacterAnimation> ().RunTo (posTartget);
			if(time < minTimeRun){
				minTimeRun = time;
			}
		}
		yield return new WaitForSeconds (minTimeRun);

		for (int i = 0; i < _battleDetailScript.action.Count; i++) {
			var actionNow = _battleDetailScript.action [i];
			if (actionNow.action.Equals ("SLEEP")) {
				// time_sleep is in milliseconds and goes through a two-decimal string before
				// division. Example: 1500 becomes "1500.00", which gives 1.5 s.
				yield return new WaitForSeconds (float.Parse(actionNow.time_sleep.ToString("0.00"))/1000f);
			}
			if (actionNow.action.Equals ("ATTACK")) {
				
				List<Transform> listDef = new List<Transform> ();
				for (int j = 0; j < actionNow.defenders.Count; j++) {
					listDef.Add(GetEnemyByID(actionNow.defenders[j].id));
				}
				// An attacker that cannot be resolved is skipped. Defender ids that cannot be
				// resolved add null entries to listDef.
				Transform atkPoint = GetEnemyByID (actionNow.attacker.id);
				if (atkPoint != null) {
					atkPoint.GetComponent<BattleCharacterManager>().AttackObject(listDef, actionNow);
				}
			}
			// UPDATE applies each defender's displayed state and refreshes its HP bar without
			// applying it again as damage.
			if (actionNow.action.Equals ("UPDATE")) {
				if (actionNow.defenders != null) {
					for (int itemAtkInAction = 0; itemAtkInAction < actionNow.defenders.Count; itemAtkInAction++) {
						var itemAtkOf = actionNow.defenders [itemAtkInAction];
					
						Transform enemy = GetEnemyByID (itemAtkOf.id);
						if (enemy != null) {
							enemy.GetComponent<BattleCharacterManager> ().SetDisplayType2 (actionNow.defenders [itemAtkInAction]);
							enemy.GetComponent<BattleCharacterManager> ().UpdateHPBar (false);
						}
					}
				}
			}
			// END starts a separate coroutine, so the loop carries on with any actions after it.
			if (actionNow.action.Equals ("END")) {
				StartCoroutine (OnEndBattleResultType2 (actionNow.winner));
			}
		}
	}

	/// <summary>
	/// Gives the last hit 0.5 s to show before the shared end-of-battle handling.
	/// </summary>
	IEnumerator OnEndBattleResultType2(string winner){

		yield return new WaitForSeconds (0.5f);
		OnEndGameRealTime(winner);

	}
	#region BATTLE TYPE REAL TIME
	/// <summary>
	/// Starts a live fight: every combatant is set to Combat, flagged started, and told
	/// OnBeginBattle, and the battle timer restarts.
	/// </summary>
	public void ShowBattleRealTime(){
		if (listPlayerInBattle != null && listPlayerInBattle.Count > 0) {
			for (int i = 0; i < listPlayerInBattle.Count; i++) {
				if (listPlayerInBattle[i] != null) {
					listPlayerInBattle[i].SttPlayer = StatusPlayer.Combat;
					listPlayerInBattle[i].StartBattleRealTime = 1;
					listPlayerInBattle[i].CharObject.OnBeginBattle();
				}
			}
		}
		countTimeBattle = 0;
	}
	/// <summary>
	/// Makes sure only one EndGameRealTime runs per battle. ShowNextBattle clears it, and so does
	/// EndGameRealTime when it finishes.
	/// </summary>
	bool _endGameCoro = false;
	public void OnEndGameRealTime(string winner){
		if (isChangeBattle)
			return;
		if (!_endGameCoro) {
			_endGameCoro = true;
			StartCoroutine(EndGameRealTime(winner));
		}
	}
	
	/// <summary>
	/// Ends a battle in two timed stages. After 2 s the losers are disabled or reset and spawned
	/// objects are removed. After a further 0.5 s, unless a battle change happened meanwhile, it
	/// records the win and fires _FinishBattle with the winner and the elapsed time.
	/// </summary>
	IEnumerator EndGameRealTime(string winner){
		// BossHk characters keep their status, so the boss does not drop out of combat.
		for (int i = 0; i < listPlayerInBattle.Count; i++) {
			if(listPlayerInBattle[i]._typeChar != TypeCharacter.BossHk){
				listPlayerInBattle[i].SttPlayer = StatusPlayer.Normal;
			}
		}
		yield return new WaitForSeconds(2);
		if (!CharacterMain.GetComponent<BattleCharacterManager>().Alive) {
			CharacterMain.GetComponent<BattleCharacterManager>().DisableCharacter();
		}

		// PVP disables every character left alive. Other modes reset survivors for the next fight
		// and disable the dead.
		if(TypeBtResult == BattleResultType.PVP){
			foreach (GameObject item in listFriendAttack) {
				if(item.GetComponent<BattleCharacterManager>().Alive){
					item.GetComponent<BattleCharacterManager>().DisableCharacter();
				}
			}
			foreach (GameObject item in listEnemyAttack) {
				if(item.GetComponent<BattleCharacterManager>().Alive){
					item.GetComponent<BattleCharacterManager>().DisableCharacter();
				}
			}
		} else {
			foreach (GameObject item in listEnemyAttack) {
				if(item.GetComponent<BattleCharacterManager>().Alive){
					item.GetComponent<BattleCharacterManager>().ResetInfoCharacter();
				} else {
					item.GetComponent<BattleCharacterManager>().DisableCharacter();
				}
			}
			foreach (GameObject item in listFriendAttack) {
				if(item.GetComponent<BattleCharacterManager>().Alive){
					item.GetComponent<BattleCharacterManager>().ResetInfoCharacter();
				} else {
					item.GetComponent<BattleCharacterManager>().DisableCharacter();
				}
			}
			listEnemyAttack.Clear();
		}
		DisableListMobCreate();

		yield return new WaitForSeconds(0.5f);
		// When ShowNextBattle ran during the waits, the coroutine stops here without reporting.
		// ShowNextBattle has already cleared _endGameCoro.
		if(isChangeBattle)
			yield break;
		_endGameCoro  = false;
		bool isWin = false;
		if (GameManager.playerUser != null) {
			isWin = GameManager.playerUser.player.id.Equals (winner);
		}
		isWinBR = isWin;
		endGame = true;

		// The time is passed in milliseconds. Example: 12.5 s of countTimeBattle gives 12500.
		if(_FinishBattle != null){
			_FinishBattle(winner, countTimeBattle*1000);
		}
	}
	#endregion
	#endregion

	/// <summary>
	/// True when a queued step is waiting, or when the saved map differs from the loaded one.
	/// Either means there is another battle to move to.
	/// </summary>
	public bool CheckListBattleResult(){
		if (ListBattleWillDisplay.Count > 0) {
			return true;
		}
		if(!mapDisplay.id.Equals(BattleMapManager.staticScript.mapdata.id)){
			return true;
		}
		return false;
	}
	#region click next battle
	/// <summary>
	/// Tears down the current battle and starts the next one. It fires the old destroy handler,
	/// cancels a pending confirmation, clears every event, stops every coroutine on this object,
	/// and drops the finished front step. It then either returns to mapDisplay with
	/// BattleMobBossMapController's handlers or loads the next queued step with that step's
	/// delegates, and waits for the load.
	/// </summary>
	public void ShowNextBattle(){
		HudController.staticScript.ResetTimeShowBoss();
		#region Normal Next Map
		if(_DestroyBattle != null){
			_DestroyBattle(null,null);
		} 

		if (isRunShowMsSpecial) {
			isRunShowMsSpecial = false;
			SystemManager.staticScript.ConfirmMessage.OnClickCancel();
		}

		if (IsShowBattleImportant) {
			IsShowBattleImportant = false;
		}
		BattleCubeManager.staticScript.DisableAllCube();
		_DestroyBattle = null;
	    _StartBattle = null;
	    _FinishBattle = null;
		_ResendDmgPerHit = null;
		_RunToMobSuccess = null;
		// Stopping all coroutines also ends FindMobBattle, any replay, EndGameRealTime and an
		// earlier WaitForLoadSuccess.
		StopAllCoroutines();

		DisableListMobCreate ();
        // Only a step that has already run is removed, so a step that is queued but not started
        // stays at the front. Example: [S1 (Run), S2] becomes [S2], and S2 is then started and
        // marked Run.
        if (ListBattleWillDisplay.Count > 0 && ListBattleWillDisplay[0].Run)
        {
            ListBattleWillDisplay.RemoveAt(0);
        }
        #endregion
        #region Display next Manp 
        if (PlayerFollow != null) {
			PlayerFollow.SetActive(false);
		}
		// The normal map is used when there is nothing left to run.
		if (ListBattleWillDisplay.Count == 0  
		    ||(ListBattleWillDisplay.Count == 1 && ListBattleWillDisplay[0].Run )
	        ) {
			BtnNextBattle.SetActive(false);
	        _StartBattle = new OnEventStartBattle(BattleMobBossMapController.StaticScript.OnStartBattle);
	        _FinishBattle = new OnEventFinishBattle(BattleMobBossMapController.StaticScript.OnFinishBattle);
	        _DestroyBattle = new OnBossHkRespon(BattleMobBossMapController.StaticScript.OnDestroyObj);
			_RunToMobSuccess = new JustCallBack(BattleMobBossMapController.StaticScript.RunToEnemySuccess);
			// Map type 0 is used for the normal map. WaitForLoadSuccess teleports the character
			// and then calls the controller's OnLoadSuccess.
			BattleMapManager.staticScript.LoadMap (mapDisplay, 0);
			// Debug xem render 2 lần ở đâu
			DebugManager.staticScript.DebugLogWarning("Next Battle");
			StartCoroutine (WaitForLoadSuccess (new OnBossHkRespon (BattleMobBossMapController.StaticScript.OnLoadSuccess)));
		} else {
			StepBattleResult step = ListBattleWillDisplay [0];
			_StartBattle = step.eventStart;
			_FinishBattle = step.eventFinish;
			_DestroyBattle = step.eventDestroy;
			_ResendDmgPerHit = step.eventResendHit;
			_RunToMobSuccess = step.eventRunToMobSuccess;
			// For BossHk, the teleport happens here only when LoadMap returns true.
			// WaitForLoadSuccess is told not to teleport again.
			bool isLoadMoreInMap = (step.Type == TypeBattle.BossHk);
			if(isLoadMoreInMap){
				if(BattleMapManager.staticScript.LoadMap (ListBattleWillDisplay [0].Map, (int)step.Type)){
					ResetCharToTelePoint ();
				}
			} else {
				BattleMapManager.staticScript.LoadMap (ListBattleWillDisplay [0].Map, (int)step.Type);
			}

			// The next-battle button is shown only for PhongLangDo and PhongLangDoBoss.
			bool enableBtNext = step.Type == TypeBattle.PhongLangDo || step.Type == TypeBattle.PhongLangDoBoss;
			BtnNextBattle.SetActive (enableBtNext);

			ListBattleWillDisplay [0].Run = true;
			// Debug xem render 2 lần ở đâu
			DebugManager.staticScript.DebugLogWarning("Next Battle 1");
			StartCoroutine (WaitForLoadSuccess (step.eventLoadSuccess, isLoadMoreInMap));
		}
		#endregion
		// These flags block late end-of-battle reports from the old fight and allow a new FindMob
		// or AttackBoss.
		endGame = true;
		isChangeBattle = true;
		_endGameCoro = false;
		listEnemyAttack.Clear ();
		listFriendAttack.Clear ();
		BattleMapManager.staticScript.ClearMobCreate();
	}
	#endregion

	#region Click Level Map
	/// <summary>
	/// Checks every frame until BattleMapManager reports the mob data loaded. It then teleports,
	/// except for BossHk steps, waits 0.5 s and calls onLoaded with null arguments.
	/// </summary>
	IEnumerator WaitForLoadSuccess(OnBossHkRespon onLoaded, bool isBtBossHk = false)
	{
		DebugManager.staticScript.DebugLog("start wait for load success");
		while (!BattleMapManager.loadDataMobSuccess) {
			yield return null;
		}
		if(!isBtBossHk){
			ResetCharToTelePoint ();
		}
		yield return new WaitForSeconds(0.5f);

		if(onLoaded != null){
			onLoaded(null,null);
		}
	}

	#region For Small Render

	/// <summary>
	/// Converts a transform's position into map-local coordinates. A null transform gives the main
	/// character's position, or zero without one; without a map manager it returns the transform's
	/// localPosition.
	/// </summary>
	public Vector3 GetInverseTransformPointMap(Transform tranchil){
		if (tranchil == null) {
			if(CharacterMain != null) {
				return BattleMapManager.staticScript.transform.InverseTransformPoint(CharacterMain.transform.position);
			} 
			return Vector3.zero;
			
		} 
		if (BattleMapManager.staticScript != null) {
			return BattleMapManager.staticScript.transform.InverseTransformPoint(tranchil.position);
		} else {
			return tranchil.localPosition;
		}		
	}

	#endregion
	#endregion

	#region GetSkillDetail
	/// <summary>
	/// Returns the first effect entry whose tenskill and monphai both match, or null. A tool skill
	/// that is set overrides the lookup.
	/// </summary>
	public static BattleSkillDisplayDetail GetSkill(string name, string character){
		if(!string.IsNullOrEmpty(SkillUForTool.tenskill)){
			return SkillUForTool;
		}
		BattleSkillDisplayDetail display = null;
		for (int i = 0; i < ListEffectSkill.Count; i++) {
			if(ListEffectSkill[i].tenskill.Equals(name) && ListEffectSkill[i].monphai.Equals(character)){
				display = ListEffectSkill[i];
				break;
			}
		}
		return display;
	}

	/// <summary>
	/// Same lookup matching only tenskill, so the first entry with that name wins whatever its
	/// monphai.
	/// </summary>
	public static BattleSkillDisplayDetail GetSkill(string name){
		if(!string.IsNullOrEmpty(SkillUForTool.tenskill)){
			return SkillUForTool;
		}
		BattleSkillDisplayDetail display = null;
		for (int i = 0; i < ListEffectSkill.Count; i++) {
			if(ListEffectSkill[i].tenskill.Equals(name)){
				display = ListEffectSkill[i];
				break;
			}
		}
		return display;
	}

	public Transform GetEffectObject(){
		return VL_EffectsManager.staticScript.FreeEffectObject().transform;
	}

	/// <summary>
	/// Rotates the XY part of a vector counterclockwise by angleNew degrees and drops z. Example:
	/// (1, 0) at 90 degrees becomes about (0, 1).
	/// </summary>
	public static Vector3 GetPosNewInLineUp(Vector3 to, float angleNew){
		angleNew *= Mathf.Deg2Rad;
		
		return new Vector3(to.x * Mathf.Cos(angleNew) - to.y * Mathf.Sin(angleNew),
		                   to.y * Mathf.Cos(angleNew) + to.x * Mathf.Sin(angleNew),0);
	}
	#endregion
	#region Update HUD Hp

	/// <summary>
	/// Applies server HP and MP to the HUD entries with this id. Enemy values are clamped at zero.
	/// Team entries take the current and max values as given and refresh the player avatar for the
	/// main character, or the follower avatar otherwise. Every entry with the id is updated.
	/// </summary>
	public void UpdateHpCharacter(string id,BattleAttackerDefendersDetail detail){
		// Hud của quái/boss
		HudCharacterScript enemy = null;
		for (int i = 0; i < _listHudEnemy.Count; i++) {
			if(_listHudEnemy[i].id.Equals(id)){
				enemy = _listHudEnemy[i];
				break;
			}
		}
		if(enemy != null){
			for (int i = 0; i < _listHudEnemy.Count; i++) {
				if(_listHudEnemy[i].id.Equals(id)){
					// Negative values show as 0.
					_listHudEnemy[i].currHp = detail.hp >= 0 ? detail.hp : 0;
					_listHudEnemy[i].currMana = detail.mp >=0 ? detail.mp : 0;
				}
			}
		}

		// Hud của player
		HudCharacterScript myTeam = null;
		for (int i = 0; i < _listHudMyTeam.Count; i++) {
			if(_listHudMyTeam[i].id.Equals(id)){
				myTeam = _listHudMyTeam[i];
				break;
			}
		}
		if(myTeam != null){
			for (int i = 0; i < _listHudMyTeam.Count; i++) {
				if(_listHudMyTeam[i].id.Equals(id)){
					// Team values are copied as they are, including the maximums from the detail.
					_listHudMyTeam[i].currHp = detail.hp;
					_listHudMyTeam[i].maxHp = detail.maxHp;
					_listHudMyTeam[i].currMana = detail.mp;
					_listHudMyTeam[i].maxMana = detail.maxMp;
					if(_listHudMyTeam[i].id.Equals(GameManager.playerUser.mainChar.id)){
						HudController.staticScript.SetHudAvatarPlayer(_listHudMyTeam[i]);
					} else {
						HudController.staticScript.SetHudAvatarFollower(_listHudMyTeam[i]);	
					}
				}
			}
		}
	}

	/// <summary>
	/// Like the detail overload, but clamps team values at zero too and raises a max when the
	/// current value exceeds it. Example: current 1200 with max 1000 sets the max to 1200.
	/// </summary>
	public void UpdateHpCharacter(string id, int currentHp,int currentMana, int maxHp = -1, int maxMana = -1){
		// Hud của quái/boss
		HudCharacterScript enemy = null;
		for (int i = 0; i < _listHudEnemy.Count; i++) {
			if(_listHudEnemy[i].id.Equals(id)){
				enemy = _listHudEnemy[i];
				break;
			}
		}
		if(enemy != null){
			for (int i = 0; i < _listHudEnemy.Count; i++) {
				if(_listHudEnemy[i].id.Equals(id)){
					_listHudEnemy[i].currHp = currentHp >= 0 ? currentHp : 0;
					_listHudEnemy[i].currMana = currentMana >=0 ? currentMana : 0;
				}
			}
		}
		
		// Hud của player
		HudCharacterScript myTeam = null;
		for (int i = 0; i < _listHudMyTeam.Count; i++) {
			if(_listHudMyTeam[i].id.Equals(id)){
				myTeam = _listHudMyTeam[i];
				break;
			}
		}
		if(myTeam != null){
			for (int i = 0; i < _listHudMyTeam.Count; i++) {
				if(_listHudMyTeam[i].id.Equals(id)){
					_listHudMyTeam[i].currHp = currentHp >= 0 ? currentHp : 0;
					if(currentHp > _listHudMyTeam[i].maxHp){
						_listHudMyTeam[i].maxHp =currentHp;
					}
					_listHudMyTeam[i].currMana = currentMana >= 0 ? currentMana : 0;
					if(currentMana > _listHudMyTeam[i].maxMana){
						_listHudMyTeam[i].maxMana =currentMana;
					}
					if(_listHudMyTeam[i].id.Equals(GameManager.playerUser.mainChar.id)){
						HudController.staticScript.SetHudAvatarPlayer(_listHudMyTeam[i]);
					} else {
						HudController.staticScript.SetHudAvatarFollower(_listHudMyTeam[i]);	
					}
				}
			}
		}
	}
	#endregion


	#region Manual Auto
	/// <summary>
	/// The map the manager returns to when the queue is empty. Start and LoadMap set it, and
	/// CheckListBattleResult and GetTextNextBattle compare it with the map that is loaded.
	/// </summary>
	string mapSendRQ = string.Empty;
	MapData mapDisplay = new MapData();

	#region Bt Log
	/// <summary>
	/// The comma-joined enemy names. FindMobBattle and UpdateHudBattle rebuild it, and it becomes
	/// lastLog's monsterName.
	/// </summary>
	string mobsAtk = string.Empty;
	BattleLog lastLog = new BattleLog();
	#endregion
	#region Show New Battle
	/// <summary>
	/// Sets the return map, then refreshes the caption and goes through the same next-battle prompt
	/// that queued steps use.
	/// </summary>
	public void LoadMap(MapData map){
		mapDisplay = map;
		ShowTextNextBattle ();
		OnBtnNextBattleClick ();
	}

	/// <summary>
	/// Builds the caption for the next battle. It describes the front step if that has not run, or
	/// the second step if the front one is running. When no step gives a name, it falls back to the
	/// saved map if that differs from the loaded one; otherwise it returns an empty string.
	/// </summary>
	string GetTextNextBattle(bool displayGod = false){
		string mapNext = string.Empty;
		int indexPlay = -1;
		if (ListBattleWillDisplay.Count > 0) {
			if(ListBattleWillDisplay[0].Run){
				if(ListBattleWillDisplay.Count > 1){
					indexPlay = 1;
				} 
			} else {
				indexPlay = 0;
			}	
		}
		if(indexPlay != -1){
			// Type 0 and Boss steps show the map name, and Boss adds " BOSS". Example: a Boss step
			// on a map named X gives "X BOSS" before formatting.
			if((int)ListBattleWillDisplay[indexPlay].Type == 0 || ListBattleWillDisplay[indexPlay].Type == TypeBattle.Boss){
				mapNext = ListBattleWillDisplay[indexPlay].Map.name;
				if(ListBattleWillDisplay[indexPlay].Type == TypeBattle.Boss){
					mapNext += " BOSS";
				}
			}

			// This check looks at the front step, not indexPlay. A running TongKim, or a BossHk
			// with isBossHk, hides the caption entirely.
			if (ListBattleWillDisplay[0].Type == TypeBattle.TongKim || 
                (ListBattleWillDisplay[0].Type == TypeBattle.BossHk && BattleBossHkController.StaticScript.isBossHk)
            ) {
				return string.Empty;
			}
			if (ListBattleWillDisplay [indexPlay].Type == TypeBattle.BossHk ) {
				mapNext = "BOSS " + BattleBossHkController.StaticScript.charBossHk.name;
			}
			if(ListBattleWillDisplay[indexPlay].Type == TypeBattle.PhongLangDo){
				mapNext = GameText.Title_PhongLangDo;
			}
			if(ListBattleWillDisplay[indexPlay].Type == TypeBattle.PvpResult){
				string enemyPvp = BattlePvpController.StaticScript.GetNameEnemy;
				if(!string.IsNullOrEmpty(enemyPvp)){
					mapNext = enemyPvp;
				}
			}
		}
		if(!string.IsNullOrEmpty(mapNext)){
			return string.Format (GameText.MapNext, mapNext);
		} 
		if(!mapDisplay.name.Equals(BattleMapManager.staticScript.mapdata.name)){
			mapNext = mapDisplay.name;
			mapNext = string.Format (GameText.MapNext, mapNext);
		}
		return mapNext;
	}
	public void ShowTextNextBattle(){
		textDetail.text = GetTextNextBattle ();
	}

	/// <summary>
	/// Queues a PvpResult step on the fixed PvP map code, with the caller's handlers as its events.
	/// </summary>
	public void ShowBattlePvP(BattleInterfaceController battle){
		StepBattleResult result = new StepBattleResult {
			Map = new MapData{ code = mapBattlePvP, name = mapBattlePvP },
			Result =  string.Empty,
			Type = TypeBattle.PvpResult,
			eventStart =  new OnEventStartBattle(battle.OnStartBattle),
			eventFinish = new OnEventFinishBattle(battle.OnFinishBattle),
			eventLoadSuccess = new OnBossHkRespon(battle.OnLoadSuccess),
			eventDestroy = new OnBossHkRespon(battle.OnDestroyObj),
			eventRunToMobSuccess = new JustCallBack(battle.RunToEnemySuccess),
			eventResendHit = new OnBossHkRespon(battle.OnResendHit)
			};
		AddStepBattle(result);
	}

	/// <summary>
	/// Queues a Boss step on the given map with BattleMobBossMapController's handlers, then
	/// refreshes the caption again after AddStepBattle.
	/// </summary>
	public void ShowBattleBoss(MapData map){
		StepBattleResult result = new StepBattleResult {
			Map = map,
			Result =  string.Empty,
			Type = TypeBattle.Boss,
			eventStart =  new OnEventStartBattle(BattleMobBossMapController.StaticScript.OnStartBattle),
			eventFinish = new OnEventFinishBattle(BattleMobBossMapController.StaticScript.OnFinishBattle),
			eventLoadSuccess = new OnBossHkRespon(BattleMobBossMapController.StaticScript.OnLoadSuccess),
			eventDestroy = new OnBossHkRespon(BattleMobBossMapController.StaticScript.OnDestroyObj),
			eventRunToMobSuccess = new JustCallBack(BattleMobBossMapController.StaticScript.RunToEnemySuccess),
			eventResendHit = new OnBossHkRespon(BattleMobBossMapController.StaticScript.OnResendHit)
			};
		AddStepBattle(result);
		ShowTextNextBattle ();
	}

	/// <summary>
	/// Fixed map codes for the special modes. ThienTamThap reuses mapBattleToDoi.
	/// </summary>
	string mapBattlePvP = "map_pvp";
	string mapBattlePld = "map_pld";
	/// <summary>
	/// Queues a BossHk step that carries the result and the HP values. An empty map name falls back
	/// to the PvP map code.
	/// </summary>
	public void ShowBattleBossHk(string result, int currentHp, int maxHp, BattleInterfaceController battle, string mapName = ""){
		string mapShow = mapName;
		if(string.IsNullOrEmpty(mapShow)){
			mapShow = mapBattlePvP;
		}
		StepBattleResult display = new StepBattleResult {
			Map = new MapData{ code = mapShow, name = mapShow },
			Result =  result,
			Type = TypeBattle.BossHk,
			currentHp = currentHp,
			maxHp = maxHp,
			eventStart =  new OnEventStartBattle(battle.OnStartBattle),
			eventFinish = new OnEventFinishBattle(battle.OnFinishBattle),
			eventLoadSuccess = new OnBossHkRespon(battle.OnLoadSuccess),
			eventDestroy = new OnBossHkRespon(battle.OnDestroyObj),
			eventRunToMobSuccess = new JustCallBack(battle.RunToEnemySuccess),
			eventResendHit = new OnBossHkRespon(battle.OnResendHit)
			};
		AddStepBattle(display);
	}

	/// <summary>
	/// Queues a PhongLangDo step with the mob list and the first boss id, so bossId must not be
	/// empty.
	/// </summary>
	public void ShowBattlePhongLangDo(List<string> mobId, List<string> bossId, BattleInterfaceController battle){
		StepBattleResult result = new StepBattleResult {
			Map = new MapData{ code = mapBattlePld, name = string.Empty, list_mob = mobId, boss_id = bossId[0]},
			Result =  string.Empty,
			Type = TypeBattle.PhongLangDo,
			eventStart =  new OnEventStartBattle(battle.OnStartBattle),
			eventFinish = new OnEventFinishBattle(battle.OnFinishBattle),
			eventLoadSuccess = new OnBossHkRespon(battle.OnLoadSuccess),
			eventDestroy = new OnBossHkRespon(battle.OnDestroyObj),
			eventRunToMobSuccess = new JustCallBack(battle.RunToEnemySuccess),
			eventResendHit = new OnBossHkRespon(battle.OnResendHit)
		};
		AddStepBattle(result);
	}

	string mapBattleTongKim = "map_tongkim";
	/// <summary>
	/// Queues a TongKim step with its mob list.
	/// </summary>
	public void ShowBattleTongKim(List<string> mobId, BattleInterfaceController battle){
		StepBattleResult result = new StepBattleResult {
			Map = new MapData{ code = mapBattleTongKim, name = string.Empty, list_mob = mobId},
			Result =  string.Empty,
			Type = TypeBattle.TongKim,
			eventStart =  new OnEventStartBattle(battle.OnStartBattle),
			eventFinish = new OnEventFinishBattle(battle.OnFinishBattle),
			eventLoadSuccess = new OnBossHkRespon(battle.OnLoadSuccess),
			eventDestroy = new OnBossHkRespon(battle.OnDestroyObj),
			eventRunToMobSuccess = new JustCallBack(battle.RunToEnemySuccess),
			eventResendHit = new OnBossHkRespon(battle.OnResendHit)
		};
		AddStepBattle(result);
	}

	/// <summary>
	/// Adds a step and reorders the queue. A step already running stays first, any other Run step
	/// is dropped, and the rest are sorted by Type in descending order. Example: [R, A(type 1)]
	/// plus B(type 5) gives [R, B, A]. It then refreshes the caption and may open the next-battle
	/// prompt.
	/// </summary>
	void AddStepBattle(StepBattleResult step){
		ListBattleWillDisplay.Add (step);
		List<StepBattleResult> listStepNew = new List<StepBattleResult> ();
		if (ListBattleWillDisplay[0].Run) {
			listStepNew.Add (ListBattleWillDisplay [0]);
		}
		// Run steps are removed here; the front one was saved in listStepNew above.
		for (int i = ListBattleWillDisplay.Count-1; i >=0; i--) {
			if(ListBattleWillDisplay[i].Run){
				ListBattleWillDisplay.RemoveAt(i);
			}
		}
		// List.Sort is not stable, so steps with equal Type may change order.
		ListBattleWillDisplay.Sort (ListBattleOrderByTypeDes);
		listStepNew.AddRange (ListBattleWillDisplay);
		ListBattleWillDisplay = listStepNew;
		ShowTextNextBattle ();
		OnBtnNextBattleClick ();
	}
	/// <summary>
	/// Negating CompareTo sorts by the enum's underlying value from high to low.
	/// </summary>
	private int ListBattleOrderByTypeDes(StepBattleResult bt1, StepBattleResult bt2){
		return -bt1.Type.CompareTo(bt2.Type);
	}
	string mapBattleToDoi = "map_014";
	public void ShowBattleToDoi(List<string> mobId, BattleInterfaceController battle){
		StepBattleResult result = new StepBattleResult {
			Map = new MapData{ code = mapBattleToDoi, name = string.Empty, list_mob = mobId},
			Result =  string.Empty,
			Type = TypeBattle.ToDoi,
			eventStart =  new OnEventStartBattle(battle.OnStartBattle),
			eventFinish = new OnEventFinishBattle(battle.OnFinishBattle),
			eventLoadSuccess = new OnBossHkRespon(battle.OnLoadSuccess),
			eventDestroy = new OnBossHkRespon(battle.OnDestroyObj),
			eventRunToMobSuccess = new JustCallBack(battle.RunToEnemySuccess),
			eventResendHit = new OnBossHkRespon(battle.OnResendHit)
		};
		AddStepBattle(result);
	}

	public void ShowBattleThienTamThap(List<string> mobId, BattleInterfaceController battle){
		StepBattleResult result = new StepBattleResult {
			Map = new MapData{ code = mapBattleToDoi, name = string.Empty, list_mob = mobId},
			Result =  string.Empty,
			Type = TypeBattle.ThienTamThap,
			eventStart =  new OnEventStartBattle(battle.OnStartBattle),
			eventFinish = new OnEventFinishBattle(battle.OnFinishBattle),
			eventLoadSuccess = new OnBossHkRespon(battle.OnLoadSuccess),
			eventDestroy = new OnBossHkRespon(battle.OnDestroyObj),
			eventRunToMobSuccess = new JustCallBack(battle.RunToEnemySuccess),
			eventResendHit = new OnBossHkRespon(battle.OnResendHit)
		};
		AddStepBattle(result);
	}

	/// <summary>
	/// Queues a SanHeo step. This mode also keeps HP between fights.
	/// </summary>
	string mapSanHeo = "map_004";
	public void ShowBattleSanHeo(List<string> mobId, BattleInterfaceController battle){
		StepBattleResult result = new StepBattleResult {
			Map = new MapData{ code = mapSanHeo, name = string.Empty, list_mob = mobId},
			Result =  string.Empty,
			Type = TypeBattle.SanHeo,
			eventStart =  new OnEventStartBattle(battle.OnStartBattle),
			eventFinish = new OnEventFinishBattle(battle.OnFinishBattle),
			eventLoadSuccess = new OnBossHkRespon(battle.OnLoadSuccess),
			eventDestroy = new OnBossHkRespon(battle.OnDestroyObj),
			eventRunToMobSuccess = new JustCallBack(battle.RunToEnemySuccess),
			eventResendHit = new OnBossHkRespon(battle.OnResendHit)
		};
		AddStepBattle(result);
	}

	string mapBattleViemDe = "map_014";
	/// <summary>
	/// Queues a ViemDe step and passes the given characters through the map's ListCharLoadMore.
	/// </summary>
	public void ShowBattleViemDe(BattleInterfaceController battle, 
		List<CharacterScript> listMob){
		StepBattleResult result = new StepBattleResult {
			Map = new MapData{ code = mapBattleViemDe, name = mapBattleViemDe, ListCharLoadMore = listMob},
			Result =  string.Empty,
			Type = TypeBattle.ViemDe,
			eventStart =  new OnEventStartBattle(battle.OnStartBattle),
			eventFinish = new OnEventFinishBattle(battle.OnFinishBattle),
			eventLoadSuccess = new OnBossHkRespon(battle.OnLoadSuccess),
			eventDestroy = new OnBossHkRespon(battle.OnDestroyObj),
			eventRunToMobSuccess = new JustCallBack(battle.RunToEnemySuccess),
			eventResendHit = new OnBossHkRespon(battle.OnResendHit)
		};
		AddStepBattle(result);
	}

	#endregion

	/// <summary>
	/// Searches outward from _pointNow through reachable points. At the first point that has
	/// eligible mobs (alive, with a PointParent, not Clone), it returns the one nearest the main
	/// character. It returns null when _pointNow is missing or inactive, or when the search ends
	/// without a mob.
	/// </summary>
	public GameObject GetMobNearest(){
		int startIndexCheck = 0;
		List<Transform> listPointCheck = new List<Transform> ();
		listPointCheck.Add (_pointNow);
		
		// Check Null and MainCharacter no activeSelf
		if (listPointCheck.Count == 0 ||
		    	listPointCheck[0] == null ||
			    !_pointNow.gameObject.activeSelf
			) {
			// listPointCheck[0] is tested before _pointNow.gameObject is read, so a null point
			// returns here without dereferencing it.
			return null;
		}

		while (true) {
			for (int i = startIndexCheck; i < listPointCheck.Count; i++) {
				BattlePositionMoveScript asd = listPointCheck [i].GetComponent<BattlePositionMoveScript> ();
				if(asd.listMob != null){
					List<GameObject> listObjMapSelected = new List<GameObject> ();
					for (int j = 0; j < asd.listMob.Count; j++) {
						if(asd.listMob[j].GetComponent<BattleCharacterManager> ().Alive && asd.listMob[j].GetComponent<BattleCharacterManager>().PointParent != null
						   && asd.listMob[j].GetComponent<BattleCharacterManager>()._typeChar != TypeCharacter.Clone)
						listObjMapSelected.Add(asd.listMob[j]);
					}
					if(listObjMapSelected.Count > 0){
						Vector3 posCharMain = GetInverseTransformPointMap(CharacterMain.transform);
						int idxSelected = 0;
						// -1 marks "no distance yet", so the first eligible mob is always taken
						// before distances are compared.
						float rangeSelected = -1;
						for (int j = 0; j < listObjMapSelected.Count; j++) {
							if(rangeSelected == -1 || Vector3.Distance(listObjMapSelected[j].transform.localPosition, posCharMain) < rangeSelected){
								idxSelected = j;
								rangeSelected = Vector3.Distance(listObjMapSelected[j].transform.localPosition, posCharMain);
							}
						}
						return listObjMapSelected[idxSelected];
					}
				}
				// Newly found neighbours are appended once each, by name, which widens the search
				// ring by ring.
				List<Transform> listPOintNew = asd.GetListPointCanMove;
				for (int j = 0; j < listPOintNew.Count; j++) {
					if(!listPointCheck.Exists(x=>x.name.Equals(listPOintNew[j].name))){
						listPointCheck.Add(listPOintNew[j]);
					}
				}
				// Records the last index scanned, for the stop test below and as the start of the
				// next pass.
				startIndexCheck = i;
			}
			// The walk stops with null once the scan index reaches the last index of
			// listPointMove, or the last reachable point has been checked.
			if(startIndexCheck == BattleMapManager.staticScript.listPointMove.Count - 1
			   || startIndexCheck >= listPointCheck.Count - 1){
				return null;
			}
			
		}
	}
	#region List MobNear
	/// <summary>
	/// Returns active pooled characters that are not the user's own and lie within range of the
	/// given mob, ordered by distance with Common.CompareBattleOrderHeroByAttackSpeed. The mob
	/// itself is included at distance 0.
	/// </summary>
	public List<GameObject> GetMobNearMain(float range , Transform mob){
		List<GameObject> listReturn = new List<GameObject>();
		List<GameObject> listCharTemp = new List<GameObject>();
		for (int i = 0; i < listCharacter.Count; i++) {
			if(listCharacter[i].activeSelf && listCharacter[i].GetComponent<BattleCharacterManager>().cardScript.MyCharacter == false){
				listCharTemp.Add(listCharacter[i]);
			}
		}
		// The mob's map-local position is compared with each character's localPosition.
		Vector3 posMobGoc = GetInverseTransformPointMap(mob);
		List<BattleOrderHero> listSort = new List<BattleOrderHero>();
		BattleOrderHero add = new BattleOrderHero();
		for (int i = 0; i < listCharTemp.Count; i++) {
			 float rangeWithMob = Vector3.Distance(posMobGoc,listCharTemp[i].transform.localPosition);
			if(rangeWithMob <= range){
				add = new BattleOrderHero();
				add.id = listCharTemp[i].name;
				add.attack_speed = rangeWithMob;
				listSort.Add(add);
			}
		}
		listSort.Sort(Common.CompareBattleOrderHeroByAttackSpeed);
		for (int i = 0; i < listSort.Count; i++) {
			for (int j = 0; j < listCharTemp.Count; j++) {
				if(listCharTemp[j].name.Equals(listSort[i].id)){
					listReturn.Add(listCharTemp[j]);
					break;
				}
			}
		}
		return listReturn;
	}

	/// <summary>
	/// Picks targets for a character. Normal and BossNormal characters get living combatants on the
	/// same side (isTeam true) or the other side, sorted by distance, or null when there are none.
	/// Clones target the boss in BossHk or their paired clone in TongKim. A BossHk gets the
	/// started, living team followed by the living clones nearest pointShowBoss.
	/// </summary>
	public List<BattleCharacterManager> GetListEnemyByPlayerId(BattleCharacterManager character, bool isTeam){
		Vector3 tran, posthis;
		BattleOrderHero divPosition;
		if(character._typeChar == TypeCharacter.Normal
		   || character._typeChar == TypeCharacter.BossNormal){
			// This also removes inactive or dying combatants from the shared listPlayerInBattle.
			for (int i = listPlayerInBattle.Count-1; i >= 0; i--) {
				if(!listPlayerInBattle[i].gameObject.activeSelf
				   || listPlayerInBattle[i].CharAnimation.AnimationPlaying == AnimationCharacter.Dying){
					listPlayerInBattle.RemoveAt(i);
				}
			}
			List<BattleCharacterManager> listReturn = new List<BattleCharacterManager>();
			// check
			for (int i = 0; i < listPlayerInBattle.Count; i++) {
				// Comparing the equality result with isTeam selects allies when isTeam is true and
				// opponents when it is false.
				if(listPlayerInBattle[i].cardScript.playerId.Equals(character.cardScript.playerId) == isTeam && listPlayerInBattle[i].Alive){
					listReturn.Add(listPlayerInBattle[i]);
				}
			}
			// This branch returns null when no one qualifies, where the other branches return an
			// empty list.
			if(listReturn.Count == 0)
				return null;
			List<BattleOrderHero> list1 = new List<BattleOrderHero>();

			if (listReturn != null && listReturn.Count > 0) {
				for (int i = 0; i < listReturn.Count; i++) {
					tran = listReturn[i].GetLocalPosition();
					posthis = character.GetLocalPosition();
					divPosition = new BattleOrderHero ();
					divPosition.id = listReturn[i].gameObject.name;
					divPosition.attack_speed = Vector3.Distance(posthis,tran);
					list1.Add (divPosition);
				}
				list1.Sort(Common.CompareBattleOrderHeroByAttackSpeed);
				List<BattleCharacterManager> listReSelectByPosition = new List<BattleCharacterManager>();

				for (int i = 0; i < list1.Count; i++) {
					for (int j = 0; j < listReturn.Count; j++) {
						if(listReturn[j].gameObject.name.Equals(list1[i].id)){
							listReSelectByPosition.Add(listReturn[j]);
							break;
						}
					}
				}
				listReturn = listReSelectByPosition;
			}
			return listReturn;
		} else if(character._typeChar == TypeCharacter.Clone) {
			// Clones outside BossHk and TongKim, or with no pair entry, fall through to an empty
			// list.
			if(BattleMapManager._typeBattle == TypeBattle.BossHk){
				if(ObjBossHK == null || !ObjBossHK.gameObject.activeSelf){
					return new List<BattleCharacterManager>();
				}
				return new List<BattleCharacterManager>{ObjBossHK.GetComponent<BattleCharacterManager>()};
			} else if(BattleMapManager._typeBattle == TypeBattle.TongKim){
				for (int i = 0; i < BattleMapManager.staticScript.listNamePvPClone.Count; i++) {
					// Each entry joins two clone names with '-', and a clone's target is the other
					// name of its pair.
					string[] cut = BattleMapManager.staticScript.listNamePvPClone[i].Split('-');
					if(cut[0].Equals(character.name)){
						return new List<BattleCharacterManager>{GetCharacterByName(cut[1])};
					} else if(cut[1].Equals(character.name)){
						return new List<BattleCharacterManager>{GetCharacterByName(cut[0])};
					}
				}

			}
		}
		else if(character._typeChar == TypeCharacter.BossHk) {
			List<BattleCharacterManager> listReturn = new List<BattleCharacterManager>();
			bool isInList = false;
			for (int i = 0; i < listPlayerInBattle.Count; i++) {
				if(listPlayerInBattle[i].gameObject.name.Equals(character.gameObject.name)){
					isInList = true;
					break;
				}
			}
			// The main character and the follower are targets only when this boss is a combatant
			// and they have started the fight and are alive.
			if(isInList){
				if(CharacterMain.GetComponent<BattleCharacterManager>().StartBattleRealTime == 1
				   && CharacterMain.GetComponent<BattleCharacterManager>().Alive){
					listReturn.Add(CharacterMain.GetComponent<BattleCharacterManager>());
				}
				if(PlayerFollow != null && PlayerFollow.GetComponent<BattleCharacterManager>().Alive
				   && PlayerFollow.GetComponent<BattleCharacterManager>().StartBattleRealTime == 1) {
					listReturn.Add(PlayerFollow.GetComponent<BattleCharacterManager>());
				}
			}

			//Lấy danh sách clone đang sống
			List<GameObject> listCloneSorted = new List<GameObject>();
			// Living clones are added after the team, sorted by distance to pointShowBoss.
			for (int i = 0; i < listCharacter.Count; i++) {
				if(listCharacter[i].GetComponent<BattleCharacterManager>().Alive
				   && listCharacter[i].GetComponent<BattleCharacterManager>()._typeChar == TypeCharacter.Clone){
					listCloneSorted.Add(listCharacter[i]);
				}
			}

			//sorted
			List<BattleOrderHero> listSorted = new List<BattleOrderHero> ();
			for(int i = 0 ; i < listCloneSorted.Count; i ++) {
				listSorted.Add(new BattleOrderHero{
					id = listCloneSorted[i].name,
					attack_speed			= Vector3.Distance(listCloneSorted[i].transform.localPosition, BattleMapManager.staticScript.pointShowBoss.localPosition)
				});
			}

			listSorted.Sort(Common.CompareBattleOrderHeroByAttackSpeed);
			for (int i = 0; i < listSorted.Count; i++) {
				listReturn.Add(GetCharacterByName(listSorted[i].id));
			}
			return listReturn;
		}
		return new List<BattleCharacterManager>();
	}

	/// <summary>
	/// Returns the first pooled object with this name, or null.
	/// </summary>
	BattleCharacterManager GetCharacterByName(string name){
		for (int i = 0; i < listCharacter.Count; i++) {
			if(listCharacter[i].name.Equals(name)){
				return listCharacter[i].GetComponent<BattleCharacterManager>();
			}
		}
		return null;
	}
	#endregion
	/// <summary>
	/// Turns a direction vector into one of eight facings. It is horizontal when |x| &gt;= 3|y|,
	/// vertical only when |y| &gt;= 100|x|, and diagonal by the signs otherwise. Example: (10, 2)
	/// gives Right, (1, 50) gives TopRight, and (0, 0) gives Left.
	/// </summary>
	public static BattleCharacterAnimation.CharDirection GetMove(Vector3 huong)
	{
		int slide = 100;
		if(Mathf.Abs(huong.x) >= Mathf.Abs(huong.y)*3f){
			if(huong.x > 0) {
				return BattleCharacterAnimation.CharDirection.Right;
			} else {
				return BattleCharacterAnimation.CharDirection.Left;
			}
		}
		if(Mathf.Abs(huong.y) >= Mathf.Abs(huong.x)*slide) {
			if(huong.y > 0) {
				return BattleCharacterAnimation.CharDirection.Top;
			} else {
				return BattleCharacterAnimation.CharDirection.Bottom;
			}
		}
		if(huong.x > 0) {
			if(huong.y > 0) {
				return BattleCharacterAnimation.CharDirection.TopRight;
			} else {
				return BattleCharacterAnimation.CharDirection.BotRight;
			}
		} else {
			if(huong.y > 0) {
				return BattleCharacterAnimation.CharDirection.TopLeft;
			} else {
				return BattleCharacterAnimation.CharDirection.BotLeft;
			}
		}
	}
	#region Start Ket Thuc Trận Đánh
	/// <summary>
	/// Clears the reward display, disables every pooled character and removes their death
	/// callbacks.
	/// </summary>
	public void HiddenAllListChar(){
		LoadRewardOfBattle (new RewardScript (),new List<ItemScript>());
		for (int i = 0; i < listCharacter.Count; i++) {
			listCharacter[i].GetComponent<BattleCharacterManager>().DisableCharacter();
			listCharacter[i].GetComponent<BattleCharacterManager>().ResponWhenCharDie = null;
		}
	}

	// Tấn công Boss
	public bool AttackBoss(){
		return AttackBoss(100);
	}

	/// <summary>
	/// Starts a live BossHk fight. It requires an active boss, the BossHk type and endGame set.
	/// Combatants are the boss, the main character and, when the user has a follower, the follower;
	/// each gets a HUD entry and is started, and the method returns true.
	/// </summary>
	public bool AttackBoss(int concentrationCocain){
		if(ObjBossHK == null || !ObjBossHK.gameObject.activeSelf
			|| BattleMapManager._typeBattle != TypeBattle.BossHk)
						return false;
		if (!endGame)
			return false;
		Type = BattleType.RealTime;
		listPlayerInBattle.Clear ();

		listPlayerInBattle.Add (ObjBossHK.GetComponent<BattleCharacterManager>());
		
			
		listPlayerInBattle.Add (CharacterMain.GetComponent<BattleCharacterManager>());

		CharacterMain.GetComponent<BattleCharacterManager>().LoadInfoCard (GameManager.playerUser.mainChar, GameManager.playerUser.player.id);
		BattleCharacterManager asdk = CharacterMain.GetComponent<BattleCharacterManager> ();
		_listHudMyTeam.Clear ();
		// HP goes through ToString("0") and int.Parse, which rounds it. Example: 1234.6 gives
		// 1235.
		_listHudMyTeam.Add (new HudCharacterScript {
			code = asdk.cardScript.characterData.code,
			currHp = int.Parse(asdk.cardScript.TotalHealth.ToString("0")),
			maxHp = int.Parse(asdk.cardScript.TotalHealth.ToString("0")),
			currMana = (int)asdk.cardScript.TotalMana,
			maxMana = (int)asdk.cardScript.TotalMana,
			id = asdk.cardScript.id,
			level = asdk.cardScript.isOtherPlayer ? asdk.cardScript.level : GameManager.playerUser.mainChar.level,
			name = asdk.cardScript.isOtherPlayer ? asdk.cardScript.name : (!asdk.cardScript.main ? asdk.cardScript.characterData.characterName : GameManager.playerUser.player.name),
			strength = asdk.cardScript.numMetaPower
		});
		HudController.staticScript.SetHudAvatarPlayer (_listHudMyTeam[0]);
		// The follower is loaded first so that PlayerFollow exists before the check below uses it.
		LoadDataCharFollower(false);
		if(GameManager.playerUser.followerChar != null){
			listPlayerInBattle.Add (PlayerFollow.GetComponent<BattleCharacterManager>());
			PlayerFollow.GetComponent<BattleCharacterManager>().LoadInfoCard (GameManager.playerUser.followerChar, GameManager.playerUser.player.id);
			BattleCharacterManager bk2 = PlayerFollow.GetComponent<BattleCharacterManager>();
			_listHudMyTeam.Add (new HudCharacterScript {
				code = bk2.cardScript.characterData.code,
				currHp = int.Parse(bk2.cardScript.TotalHealth.ToString("0")),
				maxHp = int.Parse(bk2.cardScript.TotalHealth.ToString("0")),
				currMana = (int)bk2.cardScript.TotalMana,
				maxMana = (int)bk2.cardScript.TotalMana,
				id = bk2.cardScript.id,
				level = bk2.cardScript.isOtherPlayer ? bk2.cardScript.level : GameManager.playerUser.mainChar.level,
				name = bk2.cardScript.isOtherPlayer ? bk2.cardScript.name : (!bk2.cardScript.main ? bk2.cardScript.characterData.characterName : GameManager.playerUser.player.name),
				strength = bk2.cardScript.numMetaPower
			});
			HudController.staticScript.SetHudAvatarFollower(_listHudMyTeam[1]);
		}

		for (int i = 0; i < listPlayerInBattle.Count; i++) {
			listPlayerInBattle[i].StartBattleRealTime = 1;
			listPlayerInBattle[i].SttPlayer = StatusPlayer.Combat;
			listPlayerInBattle[i].CharObject.OnBeginBattle();
		}

		HudCharacterScript infoHud= new HudCharacterScript ();
		infoHud.maxHp = CharacterMain.GetComponent<BattleCharacterObject> ().FinalMaxHp;
		HudController.staticScript.RefreshHudAvatarFollower (infoHud);

		// Clearing endGame blocks another AttackBoss or a stale FindMob setup while this fight
		// runs.
		endGame = false;
		isChangeBattle = false;
		return true;
	}
	// Hiển thị kết quả
	public void AttackBoss(BattleFinishResult battle){
		// Shows a server result for the boss fight. The boss's coroutines are stopped, the enemy
		// list is narrowed to the boss, and the follower is kept when alive. The HUD is built from
		// the result, and the action replay runs as TRAIN.
		ObjBossHK.GetComponent<BattleCharacterManager>().StopAllCoroutines();
		listEnemyAttack = new List<GameObject>{ObjBossHK.gameObject};
		if (battle.battle.players [0].characters.Count > 1) {
			if(PlayerFollow != null && PlayerFollow.GetComponent<BattleCharacterManager>().Alive){
				listFriendAttack = new List<GameObject>{PlayerFollow};
			} else {
				listFriendAttack = new List<GameObject> ();
			}

		}
		
		UpdateHudBattle (battle.battle.players[0].characters,battle.battle.players[1].characters, false);
		
		ShowBattleResultNew(battle.battle, BattleResultType.TRAIN);
		
		isChangeBattle = false;
	}
	#endregion
	void OnCharMainDie(Transform sender, Transform data){
	}
	// Bat dau battle boss hk
	public void OnBtnNextBattleClick(OnBossHkRespon callBackWhenOk = null){
		// For an event battle type, this shows a confirm dialog and keeps the callback for when it
		// is accepted. Otherwise the callback runs at once, and without a callback nothing
		// happens.
		string eventName = GetStringDetailEvent (BattleMapManager._typeBattle, BattleBossHkController.StaticScript.isBossHk);
		if (!string.IsNullOrEmpty (eventName)) {
			CallBackWhenOkNextMap = callBackWhenOk;
			StartCoroutine (ShowMessageNextBattle (eventName));
		} else if (callBackWhenOk != null) {
			callBackWhenOk(null, null);
		}
	}

	// Hàm trả về sự kiện đang diễn ra
	public string GetStringDetailEvent(TypeBattle typeBattle, bool isBossHk = false){
		// Maps the battle type to its event title. BossHk picks between three titles by WsBossType
		// when isBossHk is set, and the guild boss title otherwise. Other types give an empty
		// string.
		string eventName = string.Empty;
		if(typeBattle == TypeBattle.PhongLangDo || typeBattle == TypeBattle.PhongLangDoBoss){
			eventName = GameText.Title_PhongLangDo;
		}
		if(typeBattle == TypeBattle.TongKim){
			eventName = GameText.Title_TongKim;
		}
		if(typeBattle == TypeBattle.BossHk) {
			if(isBossHk){
				if(BattleBossHkController.StaticScript != null && BattleBossHkController.StaticScript.WsBossType == BattleBossHkController.WebsocketBossType.BossSatThu){
					eventName = GameText.Title_BossSatThu;
				} else  if(BattleBossHkController.StaticScript != null && BattleBossHkController.StaticScript.WsBossType == BattleBossHkController.WebsocketBossType.ClanWar){
					eventName = GameText.Title_ClanWar;
				} else {
					eventName = GameText.Title_BossHK;
				}
				
			} else {
				eventName = GameText.MENUPU_GUILD_BOSS;
			}

		}
		if(typeBattle == TypeBattle.ToDoi){
			eventName = GameText.Title_GodTower;
		}
		if(typeBattle == TypeBattle.ThienTamThap){
			eventName = GameText.Title_ThienTamThap;
		}
		if(typeBattle == TypeBattle.SanHeo){
			eventName = GameText.Title_GoldenPig;
		}
		return eventName;
	}
	bool isShowBattleResult;
	#region Show Align Next battle
	IEnumerator ShowMessageNextBattle(string eventName){
		isRunShowMsSpecial = true;
		// The message is shown a frame after the flag is set.
		yield return null;
		SystemManager.staticScript.ConfirmMessage.ShowMessage (string.Format(GameText.ConfirmNextBattle,eventName)
		                                                      	,GameText.LBL_SYSTEM
		                                                      , new ConfirmMessageController.OnConfirm(OnBtnOkConfirmClick)
		                                                      , null
		                                                       ,true
		                                                      );
	}
	void OnBtnOkConfirmClick(){
		// The flag is cleared first, because ShowNextBattle would otherwise cancel this same
		// dialog.
		isRunShowMsSpecial = false;
		ShowNextBattle ();
		if (CallBackWhenOkNextMap != null) {
			CallBackWhenOkNextMap(null,null);
			CallBackWhenOkNextMap = null;
		}
	}

	/// <summary>
	/// Shows the end-of-battle log and adds the reward to the current map's info panel. The win is
	/// judged by comparing the display's winner with the player id.
	/// </summary>
	public void AddRewardFinishBattle(BattleFinishResult battle, BattleDetailScript battleDisplay, string monsterName, BattleLog.LogBattleType log){
		List<ItemScript> listItemSell = battle.equipment_sell;
		HudController.staticScript.ShowEndBattle(new BattleLog{
			isWin = battleDisplay.winner.Equals(GameManager.playerUser.player.id),
			reward = battle.reward,
			listItemAutoSell = listItemSell,
			monsterName = monsterName,
			logType = log
		});
		HudInfoCurrentMap.StaticScript.ShowRewardAdd(battle.reward);
	}
	#endregion
	#region Multi Battle Hud
	/// <summary>
	/// Takes the card scripts from the managers and delegates to the CharacterScript overload.
	/// </summary>
	void UpdateHudBattle(List<BattleCharacterManager> myTeam, List<BattleCharacterManager> enemys, bool showLogBattle = false){
		List<CharacterScript> listMyTeam = new List<CharacterScript>();
		List<CharacterScript> listEnemy = new List<CharacterScript>();
		for (int i = 0; i < myTeam.Count; i++) {
			listMyTeam.Add(myTeam[i].cardScript);
		}
		for (int i = 0; i < enemys.Count; i++) {
			listEnemy.Add(enemys[i].cardScript);
		}
		UpdateHudBattle(listMyTeam, listEnemy, showLogBattle);
	}

	public bool InTeamMain(string id){
		for (int i = 0; i < _listHudMyTeam.Count; i++) {
			if(_listHudMyTeam[i].id.Equals(id)){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Rebuilds both HUD lists from cards, with current and max values both starting at the card
	/// totals. The team's level and name come from other players' own data, otherwise from the main
	/// character's level and the player's or character's name. mobsAtk and lastLog are rebuilt from
	/// the enemy names.
	/// </summary>
	void UpdateHudBattle(List<CharacterScript> myTeam, List<CharacterScript> enemys, bool showLogBattle = false){
		_listHudMyTeam.Clear();
		_listHudEnemy.Clear();
		for (int i = 0; i < myTeam.Count; i++) {
			// Strength uses meta_power unless it is 0, in which case numMetaPower is used.
			_listHudMyTeam.Add(new HudCharacterScript {
				code = myTeam[i].characterData.code,
				currHp = int.Parse(myTeam[i].TotalHealth.ToString("0")),
				maxHp = int.Parse(myTeam[i].TotalHealth.ToString("0")),
				currMana = (int)myTeam[i].TotalMana,
				maxMana = (int)myTeam[i].TotalMana,
				id = myTeam[i].id,
				level = myTeam[i].isOtherPlayer ? myTeam[i].level : GameManager.playerUser.mainChar.level,
				name = myTeam[i].isOtherPlayer ? myTeam[i].name : (!myTeam[i].main ? myTeam[i].characterData.characterName : GameManager.playerUser.player.name),
				strength = myTeam[i].meta_power != 0 ? myTeam[i].meta_power : myTeam[i].numMetaPower
			});
		}
		mobsAtk = string.Empty;
		for (int i = 0; i < enemys.Count; i++) {
			// Outside PVP, an enemy shows its card name, or characterData.name when that is empty.
			// In PVP it shows the card name as it is.
			string nameEnemy = TypeBtResult != BattleResultType.PVP
				? (!string.IsNullOrEmpty(enemys[i].name) ? enemys[i].name : enemys[i].characterData.name)
				: enemys[i].name;
			_listHudEnemy.Add(new HudCharacterScript {
				code = enemys[i].characterData.code,
				currHp = int.Parse(enemys[i].TotalHealth.ToString("0")),
				maxHp = int.Parse(enemys[i].TotalHealth.ToString("0")),
				currMana = (int)enemys[i].TotalMana,
				maxMana = (int)enemys[i].TotalMana,
				id = enemys[i].id,
				level = enemys[i].level,
				name = nameEnemy,
				strength = enemys[i].meta_power != 0 ? enemys[i].meta_power : enemys[i].numMetaPower
			});
			if(string.IsNullOrEmpty(mobsAtk)){
				mobsAtk = nameEnemy;
			} else {
				mobsAtk += ", " + nameEnemy;
			}
		}
		lastLog = new BattleLog {
			logType = BattleLog.LogBattleType.Normal,
			monsterName = mobsAtk
		};
	}

	/// <summary>
	/// Stores the reward and forwards it to BattleCubeManager when one exists.
	/// </summary>
	public void LoadRewardOfBattle(RewardScript reward, List<ItemScript> listItemSelled){
		rewardOfBattleRealTime = reward;
		if(BattleCubeManager.staticScript != null){
			BattleCubeManager.staticScript.LoadInfoReward(rewardOfBattleRealTime,listItemSelled);
		}
	}
	RewardScript rewardOfBattleRealTime = new RewardScript();

	#region GetList Ally + Enemy
	/// <summary>
	/// Hands out a character object from the pool. Inactive objects qualify, except TongKim clones,
	/// the follower's object when no follower is requested, and the BossHk boss. One whose
	/// CharacterDisplay equals clientId is preferred, then the first free object. When none is
	/// free, a copy of the first pooled object or MobPrefab is created.
	/// </summary>
	public GameObject GetCharacterNew(string clientId,bool isFlowwer = false){
		List<GameObject> listObjUnActive = new List<GameObject>();
		for (int i = 0; i < listCharacter.Count; i++) {
			if(!listCharacter[i].activeSelf){
				if(BattleMapManager._typeBattle == TypeBattle.TongKim){
					if(!isInListCharClone(listCharacter[i].name)){
						listObjUnActive.Add(listCharacter[i]);
					}
				} else {
					listObjUnActive.Add(listCharacter[i]);
				}
			}
		}
		if(!isFlowwer && PlayerFollow != null){
			for (int i = 0; i < listObjUnActive.Count; i++) {
				if(listObjUnActive[i].name.Equals(PlayerFollow.name)){
					listObjUnActive.RemoveAt(i);
					break;
				}
			}
		}
		if(BattleMapManager._typeBattle == TypeBattle.BossHk && ObjBossHK != null){
			for (int i = 0; i < listObjUnActive.Count; i++) {
				if(listObjUnActive[i].name.Equals(ObjBossHK.name)){
					listObjUnActive.RemoveAt(i);
					break;
				}
			}
		}

		if (listObjUnActive.Count > 0) {
			for (int i = 0; i < listObjUnActive.Count; i++) {
				if(listObjUnActive[i].GetComponent<BattleCharacterManager>().CharacterDisplay.Equals(clientId)){
					return listObjUnActive[i];
				}
			}
			return listObjUnActive[0];
		}

		GameObject characterLoad = MobPrefab;
		if (listCharacter.Count > 0) {
			characterLoad = listCharacter[0];
		}

		var newObj = Instantiate(characterLoad) as GameObject;
		newObj.transform.parent = Main;
		newObj.transform.localScale = new Vector3(1, 1, 1);
		// New objects are named by their index, so with 5 pooled objects the next one is "5".
		// Lookups by name rely on these names being unique.
		newObj.name = listCharacter.Count.ToString();
		listCharacter.Add(newObj);
		return newObj;
	}

	/// <summary>
	/// True when the name appears on either side of any '-' pair in listNamePvPClone.
	/// </summary>
	bool isInListCharClone(string name){
		for (int i = 0; i < BattleMapManager.staticScript.listNamePvPClone.Count; i++) {
			string[] cut = BattleMapManager.staticScript.listNamePvPClone[i].Split('-');
			if(cut[0].Equals(name)){
				return true;
			}
			if(cut[1].Equals(name)){
				return true;
			}
		}
		return false;
	}
	#endregion
	#endregion
	#endregion

	/// <summary>
	/// Leaves the home screen if needed, starts the next battle, then sets the flag. ShowNextBattle
	/// clears the flag, so it must be set afterwards.
	/// </summary>
	public void ShowBattleImportant(){
		if (HudController.staticScript.InMain)
			HudController.staticScript.OnClickBtnBattleHome ();
		HomeMenuController.staticScript.DisableAllMenu ();
		ShowNextBattle ();
		IsShowBattleImportant = true;
	}

	/// <summary>
	/// Moves on to the next battle only when an important battle is showing.
	/// </summary>
	public void CloseBattleImportant(){
		if (IsShowBattleImportant) {
			ShowNextBattle();
		}
	}

	public MapData GetCurrentMap {
		get {
			return mapDisplay;
		}
	}

	/// <summary>
	/// Passes a per-hit damage report to the current battle's handler, if one is wired.
	/// </summary>
	public void OnResendDmgToBtManager(GameObject obj, int dmg){
		if (_ResendDmgPerHit != null) {
			_ResendDmgPerHit (obj, dmg);
		}
	}

	public static void StartBattle(){
		CanStartBattleNormal = true;
	}

	public static void PauseBattle(){
		CanStartBattleNormal = false;
	}

	void OnDestroy(){
		isLoadSuccess = false;
	}

	/// <summary>
	/// A search node for GetListWay. Two nodes are equal when their points have the same name, and
	/// a node's score is the straight-line distance to the start plus the distance to the end.
	/// </summary>
	public class AStarDetail
	{
		 public AStarDetail(Transform tran , Transform start, Transform end){
			point = tran;
			pointEnd = end;
			SetRange (start,end);
		}
		public double toStart;
		public double toEnd;
		public double rangeBetween{
			get{
				return (toStart + toEnd);
			}
		}
		public Transform point{ get; set; }
		private Transform pointEnd{ get; set; }

		public AStarDetail cameFrom { get; set; }

		/// <summary>
		/// Neighbours come from the point's BattlePositionMoveScript, ordered by GetListPointNeared
		/// relative to the end point. A node without a point or script has none.
		/// </summary>
		public List<Transform> ListCanGo {
			get {
				if (point == null || point.GetComponent<BattlePositionMoveScript> () == null) {
					return new List<Transform>();
				}
				return point.GetComponent<BattlePositionMoveScript>().GetListPointNeared(pointEnd);
			}
		}

		public override bool Equals(object obj) {
			return obj is AStarDetail && point.name.Equals(((AStarDetail)obj).point.name);
		}

		/// <summary>
		/// A null point leaves both distances at 0.
		/// </summary>
		void SetRange(Transform start, Transform end) {
			if(point != null){
				toStart = Vector3.Distance (point.localPosition, start.localPosition);
				toEnd = Vector3.Distance (point.localPosition, end.localPosition);
			}
		}

		/// <summary>
		/// Follows cameFrom back to the start node and reverses the result, so P3←P2←P1←P0 gives
		/// [P0, P1, P2, P3]. It reads cameFrom.cameFrom, so the node needs a parent; GetListWay
		/// only calls it on the end node after returning early when start and end are the same.
		/// </summary>
		public List<Transform> GetListWay {
			get {
				List<Transform> list11 = new List<Transform> ();
				list11.Add (point);
				List<Transform> list1 = list11;
				AStarDetail aaa = cameFrom;
				while (aaa.cameFrom != null) {
					list1.Add(aaa.point);
					aaa = aaa.cameFrom;
				}
				list1.Add(aaa.point);
				List<Transform> list2 = new List<Transform>(); 
				for (int i = list1.Count - 1; i >= 0; i--) {
					list2.Add(list1[i]);
				}
				return list2;
			}
		}
	}
}
