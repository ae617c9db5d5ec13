using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Small helpers shared by the menus: list tests and picks, label colours, enum parsing, version
/// compare, Base64 and the local data files.
/// </summary>
public static class MzUtilities
{
    public static bool IsNullOrEmpty<T>(this ICollection<T> list)
    {
        return list == null || list.Count == 0;
    }

    /// <summary>
    /// NGUI colour tags around the text: ("abc", "999999") gives "[999999]abc[-]".
    /// </summary>
    public static string ColorLabel(string text, string color)
    {
        return "[" + (color ?? string.Empty).TrimStart('#') + "]" + text + "[-]";
    }

    /// <summary>
    /// Throws on a null, empty or unknown name, as the callers expect.
    /// </summary>
    public static T ToEnum<T>(string value, bool ignoreCase) where T : struct
    {
        if (string.IsNullOrEmpty(value))
        {
            throw new ArgumentException("Empty value for enum " + typeof(T).Name);
        }
        T result = (T)Enum.Parse(typeof(T), value.Trim(), ignoreCase);
        if (!Enum.IsDefined(typeof(T), result))
        {
            throw new ArgumentException(value + " is not a value of " + typeof(T).Name);
        }
        return result;
    }

    /// <summary>
    /// True when the current version is the latest one or newer, comparing the dotted parts as
    /// numbers ("1.10.0" is newer than "1.9.2"; a missing part counts as 0). An empty current
    /// version is never up to date.
    /// </summary>
    public static bool VersionIsUpToDate(string currentVersion, string latestVersion)
    {
        if (string.IsNullOrEmpty(currentVersion))
        {
            return false;
        }
        if (string.IsNullOrEmpty(latestVersion))
        {
            return true;
        }
        string[] current = currentVersion.Trim().Split('.');
        string[] latest = latestVersion.Trim().Split('.');
        int count = Math.Max(current.Length, latest.Length);
        for (int i = 0; i < count; i++)
        {
            long a = i < current.Length ? VersionPart(current[i]) : 0;
            long b = i < latest.Length ? VersionPart(latest[i]) : 0;
            if (a != b)
            {
                return a > b;
            }
        }
        return true;
    }

    // The leading digits of a part: "3b" counts as 3, "rc" as 0.
    static long VersionPart(string part)
    {
        long value = 0;
        foreach (char c in part.Trim())
        {
            if (c < '0' || c > '9' || value > long.MaxValue / 10 - 9)
            {
                break;
            }
            value = value * 10 + (c - '0');
        }
        return value;
    }

    public static string Base64Encode(string text)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
    }

    /// <summary>
    /// UTF-8 text of the Base64 data; padding may be missing. Data that is not Base64 gives an
    /// empty string.
    /// </summary>
    public static string Base64Decode(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            return string.Empty;
        }
        string clean = data.Trim().Replace("\r", string.Empty).Replace("\n", string.Empty).Replace('-', '+').Replace('_', '/');
        if (clean.Length % 4 != 0)
        {
            clean = clean.PadRight(clean.Length + 4 - clean.Length % 4, '=');
        }
        try
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(clean));
        }
        catch (FormatException)
        {
            if (DebugManager.staticScript != null)
            {
                DebugManager.staticScript.DebugLogError("Base64Decode: not Base64: " + data);
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Folder of the cached data files: the GAME_DATA_DIR environment variable, or by default a
    /// folder beside the PlayerPrefs folder (~/.local/share/game-client-data).
    /// </summary>
    public static string DataFolder
    {
        get
        {
            string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            if (!string.IsNullOrEmpty(dir))
            {
                return dir;
            }
            string prefs = PlayerPrefs.Folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string parent = Path.GetDirectoryName(prefs);
            return Path.Combine(string.IsNullOrEmpty(parent) ? prefs : parent, Path.GetFileName(prefs) + "-data");
        }
    }

    static string DataFilePath(string fileName)
    {
        return Path.Combine(DataFolder, Path.GetFileName(fileName));
    }

    public static void SaveDataFile(string content, string fileName)
    {
        try
        {
            Directory.CreateDirectory(DataFolder);
            File.WriteAllText(DataFilePath(fileName), content ?? string.Empty, new UTF8Encoding(false));
        }
        catch (Exception e)
        {
            Debug.LogError("SaveDataFile " + fileName + ": " + e.Message);
        }
    }

    /// <summary>
    /// The file's text; a missing or unreadable file gives an empty string.
    /// </summary>
    public static string LoadDataFile(string fileName)
    {
        try
        {
            string path = DataFilePath(fileName);
            return File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8) : string.Empty;
        }
        catch (Exception e)
        {
            Debug.LogError("LoadDataFile " + fileName + ": " + e.Message);
            return string.Empty;
        }
    }

    /// <summary>
    /// count different entries of the list, in random order; the list itself is left as it is.
    /// A count above the list's size gives all of them, shuffled.
    /// </summary>
    public static List<T> RandomList<T>(List<T> list, int count)
    {
        List<T> pool = list != null ? new List<T>(list) : new List<T>();
        List<T> result = new List<T>();
        while (result.Count < count && pool.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, pool.Count);
            result.Add(pool[index]);
            pool.RemoveAt(index);
        }
        return result;
    }

    /// <summary>
    /// Swaps two entries; an index outside the list does nothing.
    /// </summary>
    public static void SwapValue<T>(List<T> list, int index1, int index2)
    {
        if (list == null || index1 < 0 || index2 < 0 || index1 >= list.Count || index2 >= list.Count)
        {
            return;
        }
        T temp = list[index1];
        list[index1] = list[index2];
        list[index2] = temp;
    }

    /// <summary>
    /// Removes the tweens on the object, so a label moved back to its pool stops moving.
    /// </summary>
    public static void ClearAllTween(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        foreach (UITweener tween in go.GetComponents<UITweener>())
        {
            tween.enabled = false;
            UnityEngine.Object.Destroy(tween);
        }
    }
}
