using System;
using Sage.Common.Tools.Configuration;

namespace Bratania.Shell.Kernel
{
    /// <summary>
    /// Where the Bratania application publishes its agents: tcp://Host:Port/uri on this machine,
    /// the port from the "Bratania.Remoting.Port" setting (58611 by default).
    /// </summary>
    public static class BrataniaRemoting
    {
        public const int DefaultPort = 58611;

        public const string PortSetting = "Bratania.Remoting.Port";

        /// <summary>
        /// The agents serve the applications of this machine only.
        /// </summary>
        public const string Host = "127.0.0.1";

        public static int Port
        {
            get { return SctConfiguration.GetIntValue(PortSetting, DefaultPort); }
        }

        /// <summary>
        /// A proxy on the agent published under the uri, typed by its interface. A client channel
        /// must be registered.
        /// </summary>
        public static object CreateClientAgent(Type agentInterface, string uri)
        {
            return Activator.GetObject(agentInterface, "tcp://" + Host + ":" + Port + "/" + uri);
        }
    }
}
