/*
 * Drives the activities menu by fetching activity timing from the server each time the menu is
 * enabled and counting it down locally. A successful response replaces _result, works out the
 * countdown to the next Pld window, zeroes timeCount and sets readyToUse. Update then adds the
 * frame time to timeCount and redraws each activity group. SetTimeToGroup shows each group's
 * countdown minus timeCount. _result, timeCount and readyToUse are shared by the request callbacks
 * and Update, so the groups only tick after the first successful response.
 */
using UnityEngine;

public class ActivityMenuController : MzMenuController {
	public Transform groupPvp, groupBossHk, groupTongKim, groupPld, groupParty, groupVanTieu;
	/// <summary>
	/// Starts from the default result, so its four countdowns are -1 (group hidden) before any
	/// response arrives.
	/// </summary>
	ActivityResult _result = new ActivityResult ();
	private bool readyToUse;
	/// <summary>
	/// Milliseconds elapsed since the last successful response. Every countdown in _result is
	/// measured from that moment.
	/// </summary>
	private float timeCount;

	public override void InitMenu ()
	{
		MenuName = GameText.Title_Activities;
		base.InitMenu ();
	}

	public override void EnableMenu (int subMenu = 0)
	{
		base.EnableMenu (0);
		// Stops Update from ticking against old data until the new response arrives.
		readyToUse = false;
		StartCoroutine (RequestManager.staticScript.RequestGet (GameAPI.UrlUpdateTimeHoatDong, UpdateTimeActivitySuccess, UpdateTimeActivityFailure));
	}

	void Update ()
	{
		if (readyToUse) {
			// deltaTime is in seconds, so it is scaled to milliseconds to match the countdown
			// fields; a 0.016 s frame adds 16.
			timeCount += Time.deltaTime * 1000;
			UpdateGroupPld ();
			UpdateGroupBossHk ();
			UpdateGroupTongKim ();
			UpdateGroupParty ();
			UpdateGroupVanTieu ();
		}
	}

	/// <summary>
	/// Called once per successful response rather than every frame. The PvP group shows no
	/// countdown, only the remaining fight turns.
	/// </summary>
	private void UpdateGroupHoaSon ()
	{
		groupPvp.Find ("Blur/LblTimeCountDown").GetComponent<UILabel> ().text = string.Empty;
		groupPvp.Find ("Blur/LblTimeDetail").GetComponent<UILabel> ().text =
			string.Format ("{0}: {1}", GameText.ACT_PVPREMAIN, _result.turn_fighting);
	}

	private void UpdateGroupPld ()
	{
		SetTimeToGroup (_result.countdown_pld, groupPld);
	}

	private void UpdateGroupBossHk ()
	{
		SetTimeToGroup (_result.countdown_boss, groupBossHk);
	}

	private void UpdateGroupTongKim ()
	{
		SetTimeToGroup (_result.countdown_tongkim, groupTongKim);
	}

	private void UpdateGroupParty ()
	{
		// Once elapsed time reaches the party countdown it is set to -1, which makes
		// SetTimeToGroup hide the group's Blur. For example, 5000 - 5000 = 0 gives -1. The other
		// groups instead stay visible and show the ongoing text.
		double countdown = _result.countdown_party - timeCount;
		if (countdown <= 0) {
			_result.countdown_party = -1;
		}
		SetTimeToGroup (_result.countdown_party, groupParty);
	}
	
	private void UpdateGroupVanTieu ()
	{
		SetTimeToGroup (_result.countdown_vantieu, groupVanTieu, GameText.ACT_COUNTDOWNEND);
	}

	/// <summary>
	/// Remaining time is clamped at zero. A positive remainder fills both labels, with hours left
	/// out under one hour: 3,723,000 ms shows "01 h 02 min", and 150,000 ms shows only "02 min". At
	/// zero the group shows the ongoing text.
	/// </summary>
	private void SetTimeToGroup (double countdown, Transform group, string format = "")
	{
		if (string.IsNullOrEmpty (format)) {
			format = GameText.ACT_COUNTDOWNBEGIN;
		}

		double temp = countdown - timeCount;
		System.TimeSpan time = System.TimeSpan.FromMilliseconds (temp < 0 ? 0 : temp);
		string lblTimeCountDown = string.Empty;
		string lblTimeDetail = GameText.LBL_ONGOING;

		if (time.TotalSeconds > 0) {
			lblTimeCountDown = MzConverter.TimeSpanToStringRemain2 (time);
			lblTimeDetail = string.Format (format, (time.Hours < 1 ? string.Empty : time.Hours.ToString ("00") + " " + GameText.TIME_HOUR + " ") + time.Minutes.ToString ("00") + " " + GameText.TIME_MINUTE);
		}
		// Only the exact value -1 hides the Blur. A countdown of 0 keeps it shown with the ongoing
		// text.
		group.Find ("Blur").gameObject.SetActive (countdown != -1);
		group.Find ("Blur/LblTimeCountDown").GetComponent<UILabel> ().text = lblTimeCountDown;
		group.Find ("Blur/LblTimeDetail").GetComponent<UILabel> ().text = lblTimeDetail;
	}

	#region task

	private void UpdateTimeActivitySuccess (string result)
	{
		// New countdowns are relative to now, so the elapsed counter starts over.
		timeCount = 0;
		_result = MzConverter.JsonToObject<ActivityResult> (result);
		// Must run before readyToUse is set, because the next Update reads countdown_pld.
		_result.UpdateCountDownPld ();
		readyToUse = true;
		UpdateGroupHoaSon ();
	}

	/// <summary>
	/// Nothing happens on failure. readyToUse stays false, so the groups are not refreshed.
	/// </summary>
	private void UpdateTimeActivityFailure (RequestResult result)
	{
	}

	#endregion

	public override void DisableMenu ()
	{
		base.DisableMenu ();
	}
	
	/// <summary>
	/// Server response shape; all times are in milliseconds. The constructor defaults four
	/// countdowns to -1, while countdown_pld is always computed by UpdateCountDownPld.
	/// </summary>
	public class ActivityResult
	{
		public ActivityResult ()
		{
			countdown_boss = -1;
			countdown_party = -1;
			countdown_tongkim = -1;
			countdown_vantieu = -1;
		}

		public double countdown_boss { get; set; }

		public double countdown_party { get; set; }

		public double countdown_tongkim { get; set; }

		public double countdown_vantieu { get; set;	}

		public PldResult phonglangdo { get; set; }

		public int turn_fighting { get; set; }

		public double countdown_pld { get; set; }

		/// <summary>
		/// Sorts the Pld windows by start. An open window gives 0. Otherwise it takes the first
		/// start after server time, or the earliest start plus one day when none is left today. For
		/// example, with windows at 12:00 and 20:00 and the time now 21:00, it targets 12:00
		/// tomorrow, which is 15 hours or 54,000,000 ms.
		/// </summary>
		public void UpdateCountDownPld ()
		{
			// thuc hien tinh toan thoi gian pld luon
			PldGroupDetailScript PldGroupDetailScript = new PldGroupDetailScript ();
			PldGroupDetailScript.time_start = phonglangdo.start_time;
			PldGroupDetailScript.time_end = phonglangdo.end_time;
			var timeList = PldGroupDetailScript.ListTime;
			System.Comparison<PldEventTimeDetail> comparePldEventTimeDetail = new System.Comparison<PldEventTimeDetail> (ComparePldEventTimeDetail);
			timeList.Sort (comparePldEventTimeDetail);

			if (timeList.Find (x => x.isOpen) != null) {
				// dang mo, countdownpld == 0
				countdown_pld = 0;
				return;
			}
			// The 1970 date marks "no later start found" and is tested by its year below.
			var minTime = new System.DateTime (1970, 1, 1);
			for (int i = 0; i < timeList.Count; i++) {
				if (timeList [i].start > TimeServerController.StaticScript.Now) {
					minTime = timeList [i].start;
					break;
				}
			}
			if (minTime.Year == 1970) {
				// khong chon duoc min time, lay moc dau tien cua ngay hom sau
				minTime = timeList [0].start;
				minTime = minTime.AddDays (1);
			}
			countdown_pld = (minTime - TimeServerController.StaticScript.Now).TotalMilliseconds;
		}

		/// <summary>
		/// Orders windows by ascending start time.
		/// </summary>
		int ComparePldEventTimeDetail (PldEventTimeDetail p1, PldEventTimeDetail p2)
		{
			return p1.start.CompareTo (p2.start);
		}
	}

	/// <summary>
	/// Start and end time strings for the Pld windows, handed to PldGroupDetailScript as parallel
	/// lists.
	/// </summary>
	public class PldResult
	{
		public PldResult ()
		{
		}

		public System.Collections.Generic.List<string> start_time { get; set; }

		public System.Collections.Generic.List<string> end_time { get; set; }
	}
}
