// The stand-in game server (not the real one): the console start. Settings are environment
// variables: GAME_SERVER_PORT, GAME_SERVER_DATA (data folder), GAME_SERVER_STATE (accounts folder).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

public static class Program
{
    public static void Main()
    {
        string portText = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
        int port = string.IsNullOrEmpty(portText) ? GameServerHost.DefaultPort : int.Parse(portText);
        string dataDir = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
        if (string.IsNullOrEmpty(dataDir))
        {
            dataDir = Path.Combine(AppContext.BaseDirectory, "data");
        }
        string stateDir = Environment.GetEnvironmentVariable("GAME_SERVER_STATE");
        if (string.IsNullOrEmpty(stateDir))
        {
            stateDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-standin");
        }

        using GameServerHost host = GameServerHost.Start(port, dataDir, stateDir);
        Console.WriteLine(host.BaseUrl);
        Console.Out.Flush();

        // Runs until SIGTERM or Ctrl-C.
        ManualResetEventSlim stop = new ManualResetEventSlim();
        using PosixSignalRegistration term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });
        using PosixSignalRegistration interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); });
        stop.Wait();
    }
}
