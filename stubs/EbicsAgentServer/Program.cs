// Stand-in for the Bratania application's EBICS agent, which the EBICS adaptor (003) starts through
// BrataniaAdaptorManager.LaunchBrataniaApplication and calls over .NET Remoting, and for the EBICS banks
// behind it. It publishes IEbicsAdaptorAgent as "EbicsAdaptorAgent" on tcp://127.0.0.1:{port} (the
// "Bratania.Remoting.Port" setting, 58611 by default), keeps in memory the banks and sessions the bank
// wizard is given and records each order as a transfer in its history.
// Usage: mono EbicsAgentServer.exe [launch arguments]   (the adaptor passes its "launchArgs" option)
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using Bratania.Services.BankEbics.Adaptor;
using Bratania.Shell.Kernel;

namespace EbicsAgentServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Hashtable properties = new Hashtable();
            properties["name"] = "EbicsAgent";
            properties["port"] = BrataniaRemoting.Port;
            properties["bindTo"] = BrataniaRemoting.Host;
            TcpServerChannel channel = new TcpServerChannel(properties, null);
            ChannelServices.RegisterChannel(channel, false);
            EbicsAgent agent = new EbicsAgent(channel);
            RemotingServices.Marshal(agent, IEbicsAdaptorAgentRegistration.Uri, typeof(IEbicsAdaptorAgent));
            Console.WriteLine("EBICS agent stand-in (" + String.Join(" ", args) + ") on tcp://" + BrataniaRemoting.Host + ":" + BrataniaRemoting.Port + "/" + IEbicsAdaptorAgentRegistration.Uri);
            agent.Closed.WaitOne();
            // Leaves the reply to CloseApplication the time to go out, then ends at once: the
            // channel's threads would keep the program going, and a slow shutdown would still
            // answer on the connections its clients hold.
            Thread.Sleep(200);
            Process.GetCurrentProcess().Kill();
        }
    }
}
