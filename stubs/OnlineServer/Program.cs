// Stand-in for the game's web server, started by hand: listens on 127.0.0.1 at the port given as
// the first argument (default 8470, the port the game's ServiceURLs uses) until Ctrl+C.
using System;
using System.Threading;

namespace OnlineServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8470;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: OnlineServer [port]");
                return 1;
            }
            using (ManualResetEventSlim stop = new ManualResetEventSlim())
            using (WebServer server = new WebServer(port, true))
            {
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                Console.WriteLine("OnlineServer: listening on " + server.BaseAddress + " (Ctrl+C stops it).");
                stop.Wait();
            }
            return 0;
        }
    }
}
