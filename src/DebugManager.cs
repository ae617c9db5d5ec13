using UnityEngine;

/// <summary>
/// Developer switches and the log wrapper. Every switch is off unless set on the scene object.
/// </summary>
public class DebugManager : MonoBehaviour
{
    public static DebugManager staticScript;

    /// <summary>
    /// Verbose logging: DebugLog, DebugLogWarning and DebugLogLoadingScreen print only when it is
    /// on; errors always print.
    /// </summary>
    public bool DebugModeEnabled;

    public bool DebugBossSendMessage;

    public bool DebugBossUpdate;

    public bool DebugChat;

    /// <summary>
    /// Downloads check-in and battle data even when the cached versions are current.
    /// </summary>
    public bool HardUpdateData;

    public bool SkipNewTutorial;

    /// <summary>
    /// With LocalDataBattle set, the battle data is read from it instead of the cache or server.
    /// </summary>
    public bool DebugLocalDataBattle;

    public TextAsset LocalDataBattle;

    void Awake()
    {
        staticScript = this;
    }

    public void DebugLog(object message)
    {
        if (DebugModeEnabled)
        {
            Debug.Log(message);
        }
    }

    public void DebugLogWarning(object message)
    {
        if (DebugModeEnabled)
        {
            Debug.LogWarning(message);
        }
    }

    public void DebugLogError(object message)
    {
        Debug.LogError(message);
    }

    public void DebugLogLoadingScreen(string url)
    {
        if (DebugModeEnabled && !string.IsNullOrEmpty(url))
        {
            Debug.Log("Loading: " + url);
        }
    }
}
