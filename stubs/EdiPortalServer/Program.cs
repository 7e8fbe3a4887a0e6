// Stand-in for the outside servers Sage.EdiPostFront (021) talks to: the EDI front (send rights,
// upload locations, declaration registry), Azure blob storage, the EDI portal and Edi Online
// (OAuthClient API, OpenID sign-in provider), PAS, FPOC and the authentication API.
// Usage: mono EdiPortalServer.exe [port]   (default 58443; listens on http://127.0.0.1:port/)
using System;
using System.Threading;

namespace EdiPortalServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 58443;
            using (var server = new EdiServer(port))
            {
                server.Start();
                Console.WriteLine("EDI stand-in on " + server.Root);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
