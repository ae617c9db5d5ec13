/*
 * Holds version records: each VersionData pairs a version string with a URL, a mandatory flag and
 * a config type, and CheckingVersionData groups several such records by purpose.
 */
using System.Collections.Generic;

public class VersionData
{
    public bool mandatory { get; set; }
    public string version { get; set; }
    public string url { get; set; }
    public string config_type { get; set; }
}

public class CheckingVersionData
{
    public System.Collections.Generic.List<VersionData> static_data;

    public VersionData asset { get; set; }

    public VersionData data { get; set; }

    public VersionData app { get; set; }

    public VersionData checkin { get; set; }

    public VersionData data_battle { get; set; }
}

public class StaticDataSplitedVersion
{
    public KeyValuePair<string,string> listVersion;
}
