// Stand-in for the game's server (and VK's API): starts it and waits until the process is killed.
// Usage: GameServer [port, default 8080] [state file, optional]
using System;
using System.Threading;

namespace GameServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            var server = new GameServer(port, args.Length > 1 ? args[1] : null) { Log = Console.Error };
            server.Start();
            Console.WriteLine("Game server stand-in listening on " + server.Url);
            // Not reading stdin: it keeps running in the background (`&`) until killed.
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
