// Stand-in for Ultimate Mobile's notifications (UM_NotificationController, UM_PushRegistrationResult):
// local notifications are recorded and printed; no push id is available.
using System;
using System.Collections.Generic;

public class UM_NotificationController : SA_Singleton<UM_NotificationController>
{
    public class ScheduledNotification
    {
        public string title;
        public string message;
        public int seconds;
    }

    public static event Action<UM_PushRegistrationResult> OnPushIdLoadResult;

    /// <summary>What is scheduled, in the order it was scheduled.</summary>
    public List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

    public void ScheduleLocalNotification(string title, string message, int seconds)
    {
        Scheduled.Add(new ScheduledNotification { title = title, message = message, seconds = seconds });
        Console.WriteLine("notification in " + seconds + "s: " + title + ": " + message);
    }

    public void CancelAllLocalNotifications()
    {
        Scheduled.Clear();
    }

    public void RetrieveDevicePushId()
    {
        OnPushIdLoadResult?.Invoke(new UM_PushRegistrationResult());
    }
}

public class UM_PushRegistrationResult
{
    public bool IsSucceeded;
    public string deviceId;
}
