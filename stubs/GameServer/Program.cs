// The stand-in game server (not the real one): the console start, on its own (the player hosts
// it in-process in the README's start). Settings are environment variables: GAME_SERVER_PORT,
// GAME_SERVER_DATA (data folder), GAME_SERVER_STATE (accounts folder).
using System;
using System.Runtime.InteropServices;
using System.Threading;

public static class Program
{
    public static void Main()
    {
        using GameServerHost host = GameServerHost.FromSettings();
        Console.WriteLine(host.BaseUrl);
        Console.Out.Flush();

        // Runs until SIGTERM or Ctrl-C, sending the sockets' follow-ups as real time passes.
        ManualResetEventSlim stop = new ManualResetEventSlim();
        using PosixSignalRegistration term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });
        using PosixSignalRegistration interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); });
        while (!stop.Wait(100))
        {
            host.SendDue();
        }
    }
}
