// Stand-in for Unity's runtime services: Time (a simulated clock), Random, Debug (to standard
// error), PlayerPrefs (kept in a file), Application, Screen, SystemInfo, Input, LayerMask, GUI.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Simulated seconds a frame lasts.</summary>
        public const float FrameSeconds = 0.05f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// unscaledDeltaTime and realtimeSinceStartup follow the scaled simulated clock: with
        /// timeScale 0.5, unscaledDeltaTime reads 0.025 and realtimeSinceStartup grows by 0.025 a
        /// frame, while in Unity both ignore timeScale and follow real time.
        /// </summary>
        public static float unscaledDeltaTime { get { return deltaTime; } }
        public static float realtimeSinceStartup { get { return time; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get { return Scene.frame; } }

        internal static void Advance()
        {
            deltaTime = FrameSeconds * timeScale;
            time += deltaTime;
        }

        internal static void Reset() { time = 0f; deltaTime = 0f; }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        /// <summary>An int from min (included) to max (excluded), as Unity's int overload.</summary>
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }

        public static float value { get { return (float)rng.NextDouble(); } }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = rng.NextDouble() * Math.PI * 2, r = Math.Sqrt(rng.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r));
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.magnitude > 1f);
                return v;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }

    /// <summary>Kept as one JSON file in the folder that the setting PLAYERPREFS_DIR names (default:
    /// a folder under the user's home), so a second start sees what the first one saved.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        public static string Folder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("PLAYERPREFS_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-client");
                return dir;
            }
        }

        static string FilePath { get { return Path.Combine(Folder, "playerprefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        /// <summary>Forgets what was read, so the next read loads the file of the folder now set.</summary>
        public static void Reload() { values = null; }

        static void Save()
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(FilePath, Newtonsoft.Json.JsonConvert.SerializeObject(Values));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return Values.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetString(string key, string value) { Values[key] = value; Save(); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int v;
            // Values are stored untyped, so after SetString("k", "5") GetInt("k") gives 5; Unity
            // keeps int and string entries apart and would return the default.
            return int.TryParse(GetString(key, null), out v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }

        public static void DeleteKey(string key) { Values.Remove(key); Save(); }

        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get { return true; } }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }

        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>No browser here: the address is recorded and printed.</summary>
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Console.WriteLine("open url: " + url);
        }

        public static AsyncOperation LoadLevelAsync(int index)
        {
            // Only prints the index and returns an operation already done; no level is loaded,
            // unlike Unity.
            Console.WriteLine("load level: " + index);
            return new AsyncOperation();
        }

        public static void Quit() { EngineLoop.QuitRequested = true; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static int sleepTimeout { get; set; }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static string deviceModel { get { return Environment.MachineName; } }
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// Never pressed here; Unity reads the device.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButton(int button) { return false; }
    }

    public struct LayerMask
    {
        /// <summary>
        /// Always 0, whatever the name; Unity gives the named layer's index, or -1 for an unknown
        /// name.
        /// </summary>
        public static int NameToLayer(string layerName) { return 0; }
    }

    public static class GUI
    {
        public static bool Button(Rect position, string text) { return false; }
    }
}
