/*
 * Keeps a client-side clock in step with the server and runs per-second timers and a periodic
 * online-reward check from it. Start fetches the server timestamp in milliseconds, and Update then
 * advances both that count and its local DateTime by each frame's delta. Once per elapsed second,
 * Update walks the registered TimerInfo entries, calling each per-second callback until the
 * entry's end time, then removing the entry and firing its end callback. On resume the clock is
 * refetched and a map entrust report is requested.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TimeServerController : MonoBehaviour
{
    public static TimeServerController StaticScript;
    public GameObject LblTime;
    /// <summary>
    /// Server time as a millisecond timestamp; TimestampNow and the timers read this value.
    /// </summary>
    private double _timeServer = 0;
    /// <summary>
    /// Milliseconds gathered since the last timer tick; Update subtracts 1000 per tick so the
    /// remainder carries over, e.g. 1016 leaves 16.
    /// </summary>
    private float countPerSec = 0;
    private int countResend = 0;

    private DateTime serverTime;

    private float timeCheckRewardOnline = 15;
    private float countTimeCheckReward = 0;


    private List<RewardOnlineData> _listRewardOnline;

    /// <summary>
    /// Prefers the reward menu's list, then the local cache; when neither has data it starts a
    /// fetch and returns null, so the current check is skipped and a later one sees the result.
    /// </summary>
    private List<RewardOnlineData> ListRewardOnline
    {
        get
        {
            if (RewardOnlineMenuController.StaticScript != null &&
                RewardOnlineMenuController.StaticScript.listReward != null)
            {

                return RewardOnlineMenuController.StaticScript.listReward;
            }
            else if (_listRewardOnline != null && _listRewardOnline.Count > 0)
            {
                return _listRewardOnline;
            }
            else
            {
                StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlRewardOnline, GetListRewardSuccess, null));
                return null;

            }
        }
    }

    private void GetListRewardSuccess(string result)
    {
        JSONObject response = new JSONObject(result);
        // The fetched list goes to the reward menu when it exists so both read the same data, else
        // into the local cache.
        List<RewardOnlineData> list = MzConverter.JsonToObject<List<RewardOnlineData>>(response.GetField("list_reward_online").ToString());
        if (RewardOnlineMenuController.StaticScript != null)
        {
            RewardOnlineMenuController.StaticScript.listReward = list;
        }
        else
        {
            _listRewardOnline = list;
        }

    }

    // Use this for initialization
    void Awake()
    {
        StaticScript = this;
        listTimerInfo = new List<TimerInfo>();
    }

    // Update is called once per frame
    void Update()
    {
        countTimeCheckReward += Time.deltaTime;
        serverTime = serverTime.AddMilliseconds(Time.deltaTime * 1000);
        if (LblTime != null)
        {
            LblTime.GetComponent<UILabel>().text = GameText.TIME_Server + ": " + serverTime.Hour.ToString("00") + ":" + serverTime.Minute.ToString("00") + ":" + serverTime.Second.ToString("00");
        }
        CheckNotificationRewardOnline();
        _timeServer += Time.deltaTime * 1000;
        countPerSec += Time.deltaTime * 1000;
        // Timers are serviced at most once per frame, even when a frame spans more than a second;
        // the surplus waits in countPerSec.
        if (countPerSec > 1000)
        {
            countPerSec -= 1000;
            for (int i = 0; i < listTimerInfo.Count; i++)
            {
                if (_timeServer < listTimerInfo[i].timeEnd && listTimerInfo[i].CallbackEverySecond != null)
                {
                    listTimerInfo[i].CallbackEverySecond((long)_timeServer);
                }
                if (_timeServer > listTimerInfo[i].timeEnd)
                {
                    // The entry is copied before RemoveTimer so its end callback can still run
                    // after it leaves the list.
                    TimerInfo timerTemp = listTimerInfo[i];
                    RemoveTimer(listTimerInfo[i].timerId);
                    if (timerTemp.CallbackWhenTimerEnds != null)
                    {
                        timerTemp.CallbackWhenTimerEnds();
                    }
                }
            }
        }
    }

    private void CheckNotificationRewardOnline()
    {
        if (countTimeCheckReward >= timeCheckRewardOnline)
        {
            countTimeCheckReward = 0;
            if (ListRewardOnline == null)
            {
                return;
            }
            for (int i = 0; i < ListRewardOnline.Count; i++)
            {
                if (CheckCanReward(ListRewardOnline[i]))
                {
                    // One claimable reward is enough to raise the notification; the value 0 is
                    // sent only after every entry fails the check.
                    NotificationController.staticScript.SetNotif(VLNotificationType.REWARD_ONLINE, -1);
                    return;
                }
            }
            NotificationController.staticScript.SetNotif(VLNotificationType.REWARD_ONLINE, 0);
        }
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(RequestManager.staticScript.RequestGetWithoutLoadingScreen(GameAPI.UrlGetTimeServer, OnGetTimeSuccess, OnGetTimeFail, false));
    }

    void OnGetTimeFail(RequestResult result)
    {

    }
    void OnGetTimeSuccess(string result)
    {
        countResend = 0;
        JSONObject _response = new JSONObject(result);
        _response.GetField(ref _timeServer, "time");
        serverTime = MzConverter.TimeStampMillisecondsToDateTimeLocalTime(_timeServer);
    }
    void OnApplicationPause(bool isPause)
    {

        if (isPause == false)
        {
            // Resuming refetches server time so the clock catches up on the time that passed while
            // Update was not running.
            Start();
            StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlMapEntrust, OnRequestMapEntrustSuccess, OnRequestMapEntrustFail, -1));

        }
    }

    void OnRequestMapEntrustSuccess(string result)
    {
        BattleReport data = MzConverter.JsonToObject<BattleReport>(result);
        GameManager.playerUser.AddReward(data.reward);
        // The report popup appears only when at least one battle was counted; the reward is added
        // either way.
        if (data.battle_total > 0)
        {
            PopupMenuController.staticScript.PopupDetailMessage.ShowBattleReport(data, true);
        }
    }


    void OnRequestMapEntrustFail(RequestResult result)
    {


    }



    public DateTime Now
    {
        get { return serverTime; }
    }

    public double TimestampNow
    {
        get
        {
            return _timeServer;
        }
    }

    public void SetTimeServer(long _now)
    {
        _timeServer = _now;
        serverTime = MzConverter.TimeStampMillisecondsToDateTimeLocalTime(_now);
    }


    /// <summary>
    /// Only LOCK or CAN_RECEIVE rewards can qualify. The time is read as hours and minutes split on
    /// 'h', and the window runs one hour from that time today, with both ends excluded. Example:
    /// "8h30" gives 08:30, so 08:45 passes and 09:30 does not.
    /// </summary>
    private bool CheckCanReward(RewardOnlineData reward)
    {
        if (reward.rewardStatus == RewardOnlineData.RewardOnlineStatus.LOCK ||
                reward.rewardStatus == RewardOnlineData.RewardOnlineStatus.CAN_RECEIVE)
        {
            string[] sTime = reward.time.Split(new char[] { 'h' });
            int hour = int.Parse(sTime[0]);
            int minute = int.Parse(sTime[1]);
            DateTime timeCanReceive = new DateTime(Now.Year, Now.Month, Now.Day, hour, minute, 0);
            if (Now > timeCanReceive && Now < timeCanReceive.AddHours(1))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        return false;

    }
    private List<TimerInfo> listTimerInfo;

    public class TimerInfo
    {
        public string timerId { get; set; }
        public long timeEnd { get; set; }
        public CallBackEverySecond CallbackEverySecond { get; set; }
        public EventDelegate.Callback CallbackWhenTimerEnds { get; set; }
    }

    public delegate void CallBackEverySecond(long timeNow);

    /// <summary>
    /// A timer already past its end fires its end callback at once and is never listed. Otherwise
    /// any timer with the same id is replaced, and the per-second callback runs immediately so the
    /// display updates before the first tick. Both callbacks are called here directly, so a timer
    /// added through this method needs both set.
    /// </summary>
    public void AddTimer(TimerInfo info)
    {
        if (_timeServer > info.timeEnd)
        {
            info.CallbackWhenTimerEnds();
            return;
        }
        TimerInfo timerInArray = listTimerInfo.Find((x) => { return x.timerId.Equals(info.timerId); });
        if (timerInArray != null)
        {
            listTimerInfo.Remove(timerInArray);
        }
        listTimerInfo.Add(info);
        info.CallbackEverySecond((long)_timeServer);
    }

    public void RemoveTimer(string id)
    {
        TimerInfo timerInArray = listTimerInfo.Find((x) => { return x.timerId.Equals(id); });
        if (timerInArray != null)
        {
            listTimerInfo.Remove(timerInArray);
        }
    }
}
