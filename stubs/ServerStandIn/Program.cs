// Starts the server stand-in: ServerStandIn.exe <port> <data folder>, until Enter is pressed.
using System;
using System.Threading;

namespace ServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            var dataFolder = args.Length > 1 ? args[1] : "data";
            using (var server = new StandInServer(dataFolder))
            {
                server.Start(port);
                Console.WriteLine($"Listening on {server.BaseUri}, data in {dataFolder}");
                if (Console.IsInputRedirected)
                {
                    Thread.Sleep(Timeout.Infinite);
                }

                Console.ReadLine();
            }
        }
    }
}
