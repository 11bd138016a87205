// Stand-in for the game's cloud server, started by hand: dotnet run --project stubs/CloudServer [-- port]
using System;

namespace CloudServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : Server.PortFromSetting();
            using (Server server = new Server(port))
            {
                server.Start();
                Console.WriteLine("Cloud server stand-in listening on " + server.Address + " (Ctrl+C to stop)");
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
