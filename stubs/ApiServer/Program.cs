// Stand-in for the platform web API: command-line host. Usage: ApiServer.exe <port> [seed.json]
using System;
using System.Threading;

namespace ApiServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: ApiServer <port> [seed.json]");
                return 2;
            }
            var server = new Server(args.Length > 1 ? args[1] : null) { Log = Console.Out };
            server.Start(port);
            Console.WriteLine("API stand-in listening on " + server.BaseUrl + " (Ctrl+C to stop)");
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
