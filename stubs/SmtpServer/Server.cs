// Stand-in for the SMTP server the mails go to (the page engine's mailed pages, the archives' notifications), for
// runs by hand: netDumbster's SMTP server on 127.0.0.1:{port} (default 2525, the web.config's mailSettings) that
// writes each message it receives, as it came (headers and body), to {folder}/{yyyyMMdd-HHmmss}-{n}.eml
// (default folder "mails").
// Usage: mono SmtpServer.exe [port] [folder]
using System;
using System.IO;
using System.Net;
using System.Threading;
using netDumbster.smtp;

namespace SmtpServer
{
    public static class Server
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 2525;
            string folder = Directory.CreateDirectory(args.Length > 1 ? args[1] : "mails").FullName;
            int count = 0;
            using (SimpleSmtpServer smtp = Configuration.Configure().WithAddress(IPAddress.Loopback).WithPort(port).Build())
            {
                smtp.MessageReceived += (sender, e) =>
                {
                    string file = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd-HHmmss") + "-" + Interlocked.Increment(ref count) + ".eml");
                    File.WriteAllText(file, e.Message.Data);
                    Console.WriteLine(e.Message.FromAddress + " -> " + string.Join(", ", (object[])e.Message.ToAddresses) + ": " + file);
                };
                Console.WriteLine("SMTP stand-in on 127.0.0.1:" + port + ", mails written to " + folder);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
