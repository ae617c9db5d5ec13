// Test helper: the stand-in game server started in-process on a free loopback port, fresh
// folders for the client's saved data, and the player's start scene built from the project's
// classes. The engine is one per process, so the tests run one at a time.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Harness : IDisposable
{
    public readonly GameServerHost Server;
    public Player Player;
    public readonly StringWriter Output = new StringWriter();
    readonly string folder;

    /// <summary>Where the server keeps its accounts and the text messages it "sends".</summary>
    public string StateDir { get { return Path.Combine(folder, "server"); } }

    /// <summary>Starts the server with the data files it ships (or <paramref name="dataDir"/>) and
    /// the player; <paramref name="start"/> false leaves the scene to the test.</summary>
    public Harness(string dataDir = null, bool start = true)
    {
        folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        Server = GameServerHost.Start(0, dataDir ?? Path.Combine(AppContext.BaseDirectory, "data"), StateDir);
        Player.KeepClock(Server);
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.BaseUrl);
        Environment.SetEnvironmentVariable("WWW_SERVER_URL", Server.BaseUrl);
        Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", Path.Combine(folder, "prefs"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(folder, "data"));
        PlayerPrefs.Reload();
        EngineLoop.Reset();
        // The assassin boss that a last test's stage or chat notice gave is not known to a new start.
        GameManager.AssassinId = GameManager.AssassinMapId = null;
        Player = new Player(Output);
        if (start) Player.Start();
    }

    /// <summary>Starts the program again on the same server and saved data, as a second start does.</summary>
    public void Restart()
    {
        EngineLoop.Reset();
        PlayerPrefs.Reload();
        Player = new Player(Output);
        Player.Start();
    }

    /// <summary>Runs player commands and returns what they printed.</summary>
    public string Run(params string[] commands)
    {
        var before = Output.ToString().Length;
        foreach (string command in commands) Player.Command(command);
        return Output.ToString().Substring(before);
    }

    /// <summary>Registers an account from the login form and enters the game; what it printed.</summary>
    public string EnterHome()
    {
        const string login = "SdkControls/obLogin(Clone)/";
        return Run("wait 3", "type " + login + "lblId tieudao", "type " + login + "lblPass matkhau9",
            "call LoginControls.regAcount", "wait 1", "call TaiKhoanControls.vaogame", "wait 3");
    }

    /// <summary>A harness on the given server data (or the shipped data), signed in at the home screen.</summary>
    public static Harness AtHome(string dataDir = null)
    {
        var h = new Harness(dataDir);
        h.EnterHome();
        return h;
    }

    /// <summary>Whether the object at a scene path exists and is active.</summary>
    public static bool Shown(string path)
    {
        GameObject go = EngineLoop.Find(path);
        return go != null && go.activeInHierarchy;
    }

    /// <summary>Runs one-second frames until the output holds the text (at most the given seconds).</summary>
    public string WaitFor(string text, int seconds)
    {
        string output = string.Empty;
        for (int i = 0; i < seconds && !output.Contains(text); i++)
        {
            output += Run("wait 1");
        }
        return output;
    }

    /// <summary>A copy of the server data that the server ships, for a test to change, with the
    /// tests' variants of its files beside them (such as a/b.fail.json, for a/b.json).</summary>
    public static string CopyData()
    {
        string copy = Path.Combine(Path.GetTempPath(), "game-tests-data-" + Guid.NewGuid().ToString("N"));
        foreach (string source in new[] { "data", "testdata" })
        {
            string folder = Path.Combine(AppContext.BaseDirectory, source);
            foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(copy, Path.GetRelativePath(folder, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }
        return copy;
    }

    /// <summary>Replaces a text in a file of a copy of the server data; the text must be there.</summary>
    public static void Replace(string data, string file, string from, string to)
    {
        string path = Path.Combine(data, file);
        string text = File.ReadAllText(path);
        Assert.Contains(from, text);
        File.WriteAllText(path, text.Replace(from, to));
    }

    /// <summary>A copy of the server data with one text of one file replaced.</summary>
    public static string DataWith(string file, string from, string to)
    {
        string data = CopyData();
        Replace(data, file, from, to);
        return data;
    }

    /// <summary>Runs a test on its own copy of the server data, which it may change.</summary>
    public static void WithData(Action<string> test)
    {
        string data = CopyData();
        try { test(data); }
        finally { Directory.Delete(data, true); }
    }

    /// <summary>Answers a path of a data copy with another of its files (a failure, another branch).</summary>
    public static void Use(string data, string folder, string file, string instead)
    {
        File.Copy(Path.Combine(data, folder, instead), Path.Combine(data, folder, file), true);
    }

    /// <summary>Drops from a data copy the follow-ups that a socket sends unasked after one of its
    /// files (open.1.json, open.2.json, ... after open.json).</summary>
    public static void NoFollowUps(string data, string folder, string file)
    {
        foreach (string followUp in Directory.GetFiles(Path.Combine(data, folder), Path.GetFileNameWithoutExtension(file) + ".*.json"))
            File.Delete(followUp);
    }

    /// <summary>Runs commands; what the server logged of its requests meanwhile.</summary>
    public string ServerLog(out string shown, params string[] commands)
    {
        TextWriter before = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        try { shown = Run(commands); }
        finally { Console.SetError(before); }
        return log.ToString();
    }

    /// <summary>Stops the server first, so that what its sockets' closing posts is dropped with
    /// the scene instead of reaching the next test.</summary>
    public void Dispose()
    {
        Server.Dispose();
        EngineLoop.Reset();
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }
}
