/*
 * Schedules daily local reminders while the app is in the background and cancels them when it
 * comes back. Reminder times come from GameManager.gameData.activity_time, where each entry holds
 * hour:minute strings that PushNotiData turns into times on the current date, dropping entries it
 * cannot parse. Start also asks the notification plugin for the device push id and stores it in
 * RegId when the request succeeds. Now uses the server clock when a TimeServerController instance
 * exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

public class PushNotificationManager : MonoBehaviour
{
	public static PushNotificationManager StaticScript;
	private string _regId = string.Empty;
	public string RegId 
	{ 
		get{ return _regId; }
		set{ _regId = value; }
	}

	public DateTime Now
	{
		get{
			if (TimeServerController.StaticScript != null)
				return TimeServerController.StaticScript.Now;
			return DateTime.Now;
		}
	}
	void Awake()
	{
		StaticScript = this;
	}
	public void CancelAllNotification()
	{
		SA_Singleton<UM_NotificationController>.Instance.CancelAllLocalNotifications ();
	}

	/// <summary>
	/// Cancels first so that repeated calls replace the earlier reminders instead of adding a
	/// second copy of each.
	/// </summary>
	public void RePushAllNotification()
	{
		CancelAllNotification ();
		if (GameManager.gameData != null && GameManager.gameData.activity_time != null) {
			for (int i = 0; i < GameManager.gameData.activity_time.Count; i++) {
				PushNotiData pushData = GameManager.gameData.activity_time [i];
				for (int j = 0; j < pushData.Time.Count; j++) {
					PushLocalNotification (pushData.Time [j], pushData.description);
				}

			}
		}
	}
	private int dayPush = 5;//unit=day
	/// <summary>
	/// Moves time forward one day per pass, covering the given day and the next four. Only slots
	/// still in the future are scheduled, with the delay rounded to whole seconds. Example: a 20:00
	/// entry read at 21:00 skips today and schedules the following four days.
	/// </summary>
	void PushLocalNotification(DateTime time, string description)
	{
		for (int i = 0; i < dayPush; i++) {
			time = time.AddDays (i == 0 ? 0 : 1);
			if (time > Now)
				SA_Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification ("Tình Nghĩa Giang Hồ", description, int.Parse((time - Now).TotalSeconds.ToString("0")));
		}
	}

	void OnApplicationPause(bool isPause)
	{
		if (!isPause) {
			CancelAllNotification ();
		} else {
			RePushAllNotification ();
		}
	}

	void Start()
	{
		CancelAllNotification ();
		DebugManager.staticScript.DebugLog ("Start notification");
		//get push id
		UM_NotificationController.OnPushIdLoadResult += OnPushIdLoaded;
		SA_Singleton<UM_NotificationController>.Instance.RetrieveDevicePushId ();
	}
	void OnPushIdLoaded (UM_PushRegistrationResult res) {
		if(res.IsSucceeded) {
			string regid = res.deviceId;
			DebugManager.staticScript.DebugLog ("Notification: " +regid);
			RegId = regid;
		} else {
			DebugManager.staticScript.DebugLog ("Notification reg fail");
		}
	}

}

public class PushNotiData
{
	public List<string> time {get;set;}
	public string description {get;set;}

	public List<DateTime> Time 
	{
		get
		{
			List<DateTime> listResult = new List<DateTime> ();
			for (int i = 0; i < time.Count; i++) {
				DateTime dt = ConvertStringToTime (time [i]);
				if(dt.Year != 1970)
					listResult.Add (dt);
			}

			return listResult;
		}
	}

	DateTime ConvertStringToTime(string str)
	{
		string[] sarr = str.Split (':');
		DateTime dtNow = PushNotificationManager.StaticScript.Now;
		int year = dtNow.Year;
		int hour = 0;
		// A non-numeric hour or minute sets the year to 1970, which the Time getter treats as a
		// marker and filters out.
		if (!int.TryParse (sarr [0], out hour))
			year = 1970;
		int minute = 0;
		if (!int.TryParse (sarr [1], out minute))
			year = 1970;
		
		return new DateTime (year, dtNow.Month, dtNow.Day, hour, minute, 0);
	}
}
