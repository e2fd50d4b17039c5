// Stand-in for the game's hosted back end (lobby, game server, cross-promotion service): starts them on 127.0.0.1
// and runs until killed.
using System;
using System.Threading;

internal static class Program
{
    private static int Main(string[] args)
    {
        int lobbyPort = 9000, promoPort = 9080;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            int value;
            if (!int.TryParse(args[i + 1], out value))
            {
                Console.Error.WriteLine("not a number: " + args[i + 1]);
                return 2;
            }
            if (args[i] == "--lobby-port") lobbyPort = value;
            else if (args[i] == "--promo-port") promoPort = value;
            else if (args[i] == "--area-size") StandInServer.AreaSize = value;
            else if (args[i] == "--max-players") StandInServer.MaxPlayers = value;
            else
            {
                Console.Error.WriteLine("usage: Server [--lobby-port 9000] [--promo-port 9080] [--area-size 100] [--max-players 20]");
                return 2;
            }
        }

        StandInServer.Start(lobbyPort, promoPort);
        Console.WriteLine("Landix stand-in server listening on 127.0.0.1:" + lobbyPort + " and 127.0.0.1:" + promoPort);

        ManualResetEvent quit = new ManualResetEvent(false);
        Console.CancelKeyPress += (sender, e) => { e.Cancel = true; quit.Set(); };
        quit.WaitOne();
        StandInServer.Stop();
        return 0;
    }
}
