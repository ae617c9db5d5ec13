/*
 * Runs a timed group-battle screen. It fetches the group configs and their daily time windows from
 * the server. It then either shows the groups as ready or counts down to the next window. Update
 * advances that countdown, and when it runs out the Stt setter calls EnableMenu, which fetches
 * again, so EnableMenu, OnRequestGetPldSuccess and the Stt setter form a cycle. JoinGroup posts
 * the chosen group, and its success handler starts the battle and records the fight window that
 * InTimeFighting checks. KillEnemy counts kills against the group's quota to decide when the boss
 * may be attacked.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PhongLangDoManager : MzMenuController {
	public enum StatusAttack{
		None,
		Attacked,
	}
	public GameObject LblTimeStart;
	public GameObject LblTimeCountDown;
	public GameObject GroupWaitng;
	public GameObject GroupReady;
	public GameObject LblDetail;
	public List<PhongLangDoGroupDetail> ListGroup;
	
	/// <summary>
	/// Ready and Fighting both show GroupReady, and every status change is pushed to each group in
	/// ListGroup.
	/// </summary>
	public PldStatus Stt{
		get{return _stt;}
		set{ 
			_stt = value;
			GroupReady.SetActive (_stt == PldStatus.Ready || _stt == PldStatus.Fighting);
			GroupWaitng.SetActive (_stt == PldStatus.Waiting);
			if(_stt == PldStatus.Ready){
				LblDetail.GetComponent<UILabel>().text = GameText.PldReady;
				// Update only switches to Ready once _timeCount has passed _timeWait, so this
				// branch refetches the schedule. For example, with a 10 s wait, at 10.02 s the
				// setter runs before Update resets the counters and triggers EnableMenu.
				if(_timeWait <= _timeCount){
					EnableMenu(0);
				}
				else{
					LblTimeCountDown.GetComponent<UILabel>().text = string.Empty;
				}
				_timeCount = 0;
			}
			if(_stt == PldStatus.Fighting){
				LblDetail.GetComponent<UILabel>().text = GameText.PldFighting;
			}
			for (int i= 0; i < ListGroup.Count; i++) {
				ListGroup[i].Stt = value;
			}
		}
	}
	/// <summary>
	/// Setting None clears the attack timer and the kill count, which starts a fresh attack.
	/// </summary>
	public StatusAttack SttAttack{
		get{ return _sttAttack;}
		set{ _sttAttack = value;
			if(_sttAttack == StatusAttack.None){
				countTime = 0;
				countMobKilled = 0;
			}
		}
	}
	float _timeCount = 0;
	float _timeWait = 10;
	PldStatus _stt = PldStatus.Waiting;
	PldResultScript _pldResult;
	int _groupJoin = 0;
	
	DateTime timeEndFighting = DateTime.Now;
	DateTime timeStartFighting = DateTime.Now;
	/// <summary>
	/// Set in Awake so other scripts can reach the live instance without holding a reference.
	/// </summary>
	public static PhongLangDoManager StaticScript;
	int maxJoin = 3;
	
	int countJoin = 0;
	
	float countTime = 0;
	public int countMobKilled = 0;
	/// <summary>
	/// Upper bound on the mobs per wave: it is reset from the group criteria on join and after each
	/// kill, and is never above _maxMob.
	/// </summary>
	public static int MaxMobKill = 2;
	static int _maxMob = 2;
	int timeAtkMax = 1200;
	
	public bool AttackBoss = false;
	PhongLangDoManager.StatusAttack _sttAttack = StatusAttack.None;
	
	void Awake()
	{
		StaticScript = this;
	}
	
	// Update is called once per frame
	void Update () { 
		// The countdown label shows whatever time remains. Stt becomes Ready only when the elapsed
		// time strictly exceeds the wait.
		if (Stt == PldStatus.Waiting) {
			if(_timeWait < _timeCount){
				Stt = PldStatus.Ready;
				_timeWait = 10;
				_timeCount = 0;
			}
			else{
				TimeSpan ts = TimeSpan.FromSeconds(_timeWait - _timeCount);
				LblTimeCountDown.GetComponent<UILabel>().text = MzConverter.TimeSpanToStringRemain2(ts);
			}
			_timeCount += Time.deltaTime;
		}
		if (Stt == PldStatus.Ready) {
			// countTime only grows while the screen is Ready and an attack is under way.
			if(SttAttack == StatusAttack.Attacked){	
				countTime+=Time.deltaTime;
			}
		}
	}
	
	public override void EnableMenu (int subMenu = 0)
	{		
		base.EnableMenu (0);
		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlGetPld,OnRequestGetPldSuccess,OnRequestGetPldFail));
	}
	
	public void JoinGroup(int group){
		// group is 1-based, while _groupJoin indexes the config list sorted by index.
		_groupJoin = group-1;
		JSONObject json = new JSONObject();
		json.AddField ("phonglangdo_id", _pldResult.config [_groupJoin].id);
		StartCoroutine (RequestManager.staticScript.RequestPost (GameAPI.UrlJoinPld, json.ToString (), OnRequestJoinGroupSuccess, OnRequestJoinGroupFail));
		
	}
	
	int ComparePldGroupDetailScript(PldGroupDetailScript a1,PldGroupDetailScript a2)
	{
		return a1.index.CompareTo(a2.index);
	}
	void OnRequestGetPldSuccess(string result)
	{
		_pldResult = result.JsonToObject<PldResultScript>();
		Comparison<PldGroupDetailScript> comparison = new System.Comparison<PldGroupDetailScript> (ComparePldGroupDetailScript);
		// Sorting by index lines up config positions with ListGroup slots and with the group
		// numbers passed to JoinGroup.
		_pldResult.config.Sort( comparison );
		
		// When already fighting and the server log places the join time inside its fight window,
		// the groups are only reloaded and the schedule is left as it is.
		if(Stt == PldStatus.Fighting){
			bool isFight = false;
			if(_pldResult.log != null){
				double timeStart = double.Parse( _pldResult.log.time_join);
				DateTime now = TimeServerController.StaticScript.Now;
				DateTime start = timeStart.TimeStampMillisecondsToDateTimeLocalTime();
				// time_join is a millisecond timestamp and TimeFighting is in milliseconds. For
				// example, "15m" adds 900000 ms to give the window's end.
				DateTime fin = (timeStart + _pldResult.config[0].TimeFighting).TimeStampMillisecondsToDateTimeLocalTime();
				timeStartFighting = start;
				timeEndFighting = fin;
				if(now > start && now < fin){
					isFight = true;
				}
			}
			if(isFight){
				for (int i= 0; i < ListGroup.Count; i++) {
					ListGroup[i].GetComponent<PhongLangDoGroupDetail>().Reload();
				}
				return;
			}
		}		
		List<string> listTimeStart = new List<string>();
		for (int i= 0; i < _pldResult.config.Count; i++) {
			for (int j= 0; j < _pldResult.config[i].time_start.Count; j++) {
				string time = _pldResult.config[i].time_start[j];
				// Drops start times repeated across groups, keeping the order in which they are
				// first seen.
				if(listTimeStart.Find(x=> x.Equals(time))==null){
					listTimeStart.Add(_pldResult.config[i].time_start[j]);
				}
			}
		}		
		string timeStarts = string.Empty;
		for (int i= 0; i < listTimeStart.Count; i++) {
			if(i == 0){
				timeStarts = GetTimeStart(listTimeStart[i]);
			}
			else{
				timeStarts = string.Format("{0}, {1}", timeStarts,GetTimeStart(listTimeStart[i]));
			}
		}
		timeStarts += GameText.KhaiChienPld;
		LblTimeStart.GetComponent<UILabel> ().text = timeStarts;
		// find index min in stage open
		int minIndex = -1;
		for (int i= 0; i < _pldResult.config.Count; i++) {
			if(_pldResult.config[i].criteria.Level <= GameManager.playerUser.mainChar.level){
				minIndex = i;
			}
		}
		minIndex = _pldResult.config.Count-1;
		bool isOpenEvent = false;
		if(minIndex >-1){
			// Because minIndex ends as the last index, a window that is open now in any config
			// makes the screen Ready.
			for (int i= 0; i <= minIndex; i++) {
				List<PldEventTimeDetail> listTimeEvent = _pldResult.config[i].ListTime;
				foreach(PldEventTimeDetail item in listTimeEvent){
					if(item.isOpen){
						isOpenEvent = true;break;
					}
				}
			}
		}
		{
			DateTime timeMin = new DateTime(1970,1,1);
			if(!isOpenEvent)
			{
				DateTime timeMax = new DateTime(1970,1,1);
				
				// Starts at 1, so windows of config[0] are never considered for the next opening;
				// timeMax ends as the earliest window later than now, and timeMin as the earliest
				// start of all scanned windows.
				for (int i= 1; i < _pldResult.config.Count; i++) {
					List<PldEventTimeDetail> listTimeEvent = _pldResult.config[i].ListTime;
					foreach(PldEventTimeDetail item in listTimeEvent){
						// 1970-01-01 marks "not set yet" for both timeMax and timeMin.
						if(timeMax == new DateTime(1970,1,1)){//Nhỏ Nhất
							if(item.start > TimeServerController.StaticScript.Now){
								timeMax = item.start;
							}
						}
						else if(timeMax > item.start && item.start > TimeServerController.StaticScript.Now){
								timeMax = item.start;	
						}
						if(timeMin == new DateTime(1970,1,1) || timeMin > item.start){//Bé Nhất
							timeMin = item.start;						
						}
					}
				}
				
				double totalSecond = 0;
				if(timeMax > TimeServerController.StaticScript.Now){
					TimeSpan ts = timeMax - TimeServerController.StaticScript.Now;
					totalSecond = ts.TotalSeconds;
					// The seconds until the next window are rounded to a whole number, e.g. 125.6
					// becomes 126.
					_timeWait = int.Parse(totalSecond.ToString("0"));
				}
				else {
					// With no later window today, the wait runs to the earliest start tomorrow.
					// For example, with windows at 08:00 and 20:00 and the time now 21:00, the
					// wait is 11 hours.
					timeMin = timeMin.AddDays(1);
					totalSecond = (timeMin - TimeServerController.StaticScript.Now).TotalSeconds;
					_timeWait = int.Parse(totalSecond.ToString("0"));
				}
				_timeCount = 0;
				Stt = PldStatus.Waiting;
			}
			else{
				Stt = PldStatus.Ready;
			}
			// ListGroup needs at least as many entries as there are configs, because it is indexed
			// by config position.
			for (int i= 0; i < _pldResult.config.Count; i++) {
				ListGroup[i].GetComponent<PhongLangDoGroupDetail>().LoadInfoGroup(_pldResult.config[i]);
			}
		}
	}
	string GetTimeStart(string time){
		string[] detail = time.Split (':');
		int hour = int.Parse (detail [0]);
		int min = int.Parse (detail [1]);
		// "09:30" gives "09h30", and "20:00" gives "20h" because a zero minute is left off.
		return string.Format ("{0}h{1}",hour.ToString("00"),min<=0?string.Empty:min.ToString("00"));
	}
	void OnRequestGetPldFail(RequestResult result)
	{
		
	}
	
	public void OnBtnCloseClick(){
		HomeMenuController.staticScript.OnClickCloseMenu ();
	}
	
	
	
	void OnRequestJoinGroupSuccess(string result){
		List<ItemScript> listItem = GameManager.playerUser.listItem;
		// The item whose id matches the configured token id is used, in the quantity the group
		// criteria require.
		ItemScript itemUsed = listItem.Find (x => x.itemData.id.Equals (GameManager.gameData.smithy_config.lenhbai_phonglangdo_id));
		GameManager.playerUser.UsingItem (itemUsed, _pldResult.config [_groupJoin].criteria.LenhBai);
		for (int i= 0; i < ListGroup.Count; i++) {
			ListGroup[i].GetComponent<PhongLangDoGroupDetail>().Reload();
		}		
		BattlePldController.StaticScript.ShowBattlePld (_pldResult.config [_groupJoin].mob_ids,_pldResult.config [_groupJoin].boss_ids);
		Stt = PldStatus.Fighting;
		// The wave size is capped at _maxMob. For example, a quota of 5 gives 2, and a quota of 1
		// gives 1.
		MaxMobKill = _pldResult.config [_groupJoin].criteria.MobKill <= _maxMob ? _pldResult.config [_groupJoin].criteria.MobKill : _maxMob;
		countMobKilled = 0;
		timeStartFighting = TimeServerController.StaticScript.Now;
		timeEndFighting = TimeServerController.StaticScript.Now.AddMilliseconds(_pldResult.config[_groupJoin].TimeFighting);
	}
	void OnRequestJoinGroupFail(RequestResult result)
	{
		
	}
	
	public void KillEnemy(int num){
		countMobKilled += num;
		// With a quota of 5 and 4 kills, one mob remains, so MaxMobKill becomes 1. At 5 kills,
		// AttackBoss turns true.
		int countMob = _pldResult.config [_groupJoin].criteria.MobKill - countMobKilled;
		MaxMobKill = countMob <= _maxMob ? countMob : _maxMob;
		if(countMobKilled >= _pldResult.config [_groupJoin].criteria.MobKill){
			AttackBoss = true;
		}
		else{
			AttackBoss = false;
		}
	}
	
	public void OnStopBattlePhongLangDo () {
		if(gameObject.activeSelf){			
			EnableMenu(0);
		}
	}
	
	public bool InTimeFighting{
		get{ 
			bool result = false;
			// Both bounds are strict, so the exact start and end instants count as outside the
			// fight.
			result = TimeServerController.StaticScript.Now < timeEndFighting && timeStartFighting < TimeServerController.StaticScript.Now;
			if(result){ 
				return true;
			} 
			return false;}
		
	}
	
	public void OnClickBtnHelper(){
		PopupMenuController.staticScript.PopupHelper.ShowPopup (GameHelper.GetDesHelperByType (HelpsDetail.TypeHelp.PHONGLANGDO));	
	}
}
public class PldResultScript{
	public PldLogDetail log{get;set;}
	public List<PldGroupDetailScript> config{get;set;}
}
public class PldGroupDetailScript{
	public string id{get;set;}
	public int index{get;set;}
	public string name{get;set;}
	public PldGroupCriteriaDetail criteria{get;set;}
	public int mobQuantity{get;set;}
	public List<string> mob_ids{get;set;}
	public List<string> boss_ids{get;set;}
	public string time_fighting{get;set;}
	public List<string> time_start{get;set;}
	public List<string> time_end{get;set;}	
	/// <summary>
	/// Each call builds new windows placed on today's server date. time_end needs at least as many
	/// entries as time_start.
	/// </summary>
	public List<PldEventTimeDetail> ListTime{
		get{
			List<PldEventTimeDetail> list = new List<PldEventTimeDetail>();
			for (int i= 0; i < time_start.Count; i++) {
				PldEventTimeDetail model = new PldEventTimeDetail();
				model.start = ConvertStringToTime(time_start[i]);
				model.finish = ConvertStringToTime(time_end[i]);
				list.Add(model);
			}
			return list;
		}
	}
	DateTime ConvertStringToTime(string str){
		string[]detail = str.Split (':');
		DateTime now = TimeServerController.StaticScript.Now;
		return new DateTime(now.Year,now.Month,now.Day,int.Parse(detail[0]),int.Parse(detail[1]),0);
	}
	/// <summary>
	/// Strips "m" and converts minutes to milliseconds.
	/// </summary>
	public double TimeFighting{
		get{
			//"15m"
			string str = time_fighting.Replace("m",string.Empty);
			int minus = int.Parse(str);
			return minus*60*1000;
		}
	}
}
public class PldEventTimeDetail{
	public DateTime start{get;set;}
	public DateTime finish{get;set;}
	/// <summary>
	/// Open only strictly between start and finish.
	/// </summary>
	public bool isOpen{
		get{return TimeServerController.StaticScript.Now < finish && TimeServerController.StaticScript.Now > start;}
	}
}
public class PldGroupCriteriaDetail{
	public string lenhbai_phonglangdo{get;set;}
	public string level{get;set;}
	public string mob_kill{get;set;}
	/// <summary>
	/// The criteria arrive as strings and are parsed on every read.
	/// </summary>
	public int LenhBai{get{return int.Parse(lenhbai_phonglangdo);}}
	public int Level{get{return int.Parse(level);}}
	public int MobKill{get{return int.Parse(mob_kill);}}
	
}

public class PldLogDetail{
	public string last_kill{get;set;}
	public string time_join{get;set;}
	public int total_killed{get;set;}	
}
