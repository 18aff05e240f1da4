// Stand-in for the game's real server: `dotnet run --project stubs/GameServer -- PORT` serves until killed.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: GameServer [PORT]");
                return 2;
            }
            using (var server = Server.Start(port))
            {
                Console.WriteLine("listening on " + server.Url);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
