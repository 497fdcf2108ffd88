// Stand-in for the IoT platform: starts the server on the port given on the command line and waits.
using System;
using System.IO;
using System.Threading;

namespace IoTPlatform
{
    public static class Program
    {
        // IoTPlatform.exe <port> [data file, default platform.json beside the program]
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port) || port <= 0 || port > 65535)
            {
                Console.Error.WriteLine("usage: IoTPlatform.exe <port> [data file]");
                return 2;
            }
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "platform.json");

            var stop = new ManualResetEvent(false);
            using (var server = new PlatformServer(dataFile))
            {
                server.Start(port);
                Console.WriteLine($"IoT platform stand-in listening on {server.Url} (data {dataFile}, client id {server.ClientId}, organization {server.OrganizationId})");
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
