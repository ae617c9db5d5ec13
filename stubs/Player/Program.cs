// Stand-in for Unity's player: starts the stand-in game server in-process (on its settings, see
// GameServerHost.FromSettings), builds the start scene out of the project's own classes, runs
// frames of simulated time, and takes commands on standard input, one a line:
//   click PATH | call Type.Method [args] | type PATH TEXT | wait SECONDS | show [PATH] | quit
// After each command it prints each active label whose text changed, as "path: text".
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        using GameServerHost server = GameServerHost.FromSettings();
        Player.KeepClock(server);
        var player = new Player(Console.Out);
        player.Start();
        string line;
        while (!player.Quit && (line = Console.In.ReadLine()) != null)
            player.Command(line);
        player.Stop();
        return 0;
    }
}
