// Stand-in for the game's server: the console program (args --port --data --res) that runs it
// until it is stopped.
using System;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 8988;
            string data = "./data/server", res = "./res";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = args[i + 1];
                else if (args[i] == "--res") res = args[i + 1];
            }
            GameServer server = GameServer.Start(port, data, res);
            Console.WriteLine("server: listening on port " + port + ", data " + data + ", res " + res);
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.WaitOne();
            server.Stop();
        }
    }
}
