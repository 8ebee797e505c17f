// Runs the stand-in for the game's servers from the command line:
//   Server [--port <port>] [--data <file or folder>]   (defaults: 18080 and the data folder beside the program)
using System;
using System.Threading;

namespace Brirezo.ServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = Server.DefaultPort;
            string data = Server.DefaultDataFile;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
                else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else
                {
                    Console.Error.WriteLine("usage: Server [--port <port>] [--data <file or folder>]");
                    return 2;
                }
            }

            using (var server = new Server())
            {
                server.Start(port, data);
                Console.WriteLine("Server stand-in listening on " + server.BaseUrl + " with " + data);
                var quit = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
                AppDomain.CurrentDomain.ProcessExit += (s, e) => quit.Set();
                quit.Wait();
            }
            return 0;
        }
    }
}
