// Stand-in for the AppsFlyer analytics plug-in (AppsFlyer): tracked events are recorded, not sent.
using System.Collections.Generic;

public static class AppsFlyer
{
    public class TrackedEvent
    {
        public string name;
        public Dictionary<string, string> values;
    }

    public static readonly List<TrackedEvent> Events = new List<TrackedEvent>();

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Events.Add(new TrackedEvent { name = eventName, values = eventValues });
    }
}
