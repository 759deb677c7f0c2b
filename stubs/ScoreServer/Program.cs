// Stand-in for Scoreoid and the studio's Facebook page: starts ScoreServer on the prefix given
// (default http://127.0.0.1:5080/) and serves until the process is stopped (Ctrl+C).
using System;
using System.Threading;

namespace Collapsticks.Stubs
{
    internal static class Program
    {
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[args.Length - 1] : "http://127.0.0.1:5080/";
            ScoreServer server = new ScoreServer();
            Console.WriteLine("ScoreServer (Scoreoid / Facebook page stand-in) listening on " + server.Start(prefix));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
