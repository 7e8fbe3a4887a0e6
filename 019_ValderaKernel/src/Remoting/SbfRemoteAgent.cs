using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Remoting
{
    /// <summary>
    /// The server side of a world served over .NET Remoting (TCP, on this machine only): an agent
    /// published under a name, which works on its main manager and turns remote keys into its
    /// objects and back. The agents of the worlds it imports are its sub agents. Its relay
    /// (Valdera.Proxy.Main.SbfRelay) is the client side.
    /// </summary>
    public abstract class SbfRemoteAgent : MarshalByRefObject, ISbfRemoteAgent
    {
        private static readonly object ChannelLock = new object();

        private readonly List<SbfRemoteAgent> _subRemoteAgents = new List<SbfRemoteAgent>();

        internal readonly object SyncRoot = new object();

        /// <summary>
        /// Publishes the agent type under the service name on the TCP port of 127.0.0.1: one agent
        /// serves every call.
        /// </summary>
        public static void Register(Type agentType, int port, string serviceName)
        {
            lock (ChannelLock)
            {
                string channelName = "tcp-server-" + port;
                if (ChannelServices.GetChannel(channelName) == null)
                {
                    Hashtable properties = new Hashtable();
                    properties["name"] = channelName;
                    properties["port"] = port;
                    properties["bindTo"] = "127.0.0.1";
                    BinaryServerFormatterSinkProvider formatter = new BinaryServerFormatterSinkProvider();
                    formatter.TypeFilterLevel = TypeFilterLevel.Full;
                    ChannelServices.RegisterChannel(new TcpServerChannel(properties, formatter), false);
                }
            }
            RemotingConfiguration.RegisterWellKnownServiceType(agentType, serviceName, WellKnownObjectMode.Singleton);
            UbiLog.Info("Remoting", agentType.Name + " on tcp://127.0.0.1:" + port + "/" + serviceName);
        }

        /// <summary>
        /// The main manager whose objects the agent serves.
        /// </summary>
        public UbiMainManager MainManager { get; set; }

        /// <summary>
        /// The context of the call being served.
        /// </summary>
        protected UbiRemotingContext Context { get; private set; }

        /// <summary>
        /// The agent lives as long as the process: its lease never ends.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        protected void RegisterSubRemoteAgent(SbfRemoteAgent subRemoteAgent)
        {
            _subRemoteAgents.Add(subRemoteAgent);
        }

        /// <summary>
        /// Takes the caller's context, and hands it to the sub agents.
        /// </summary>
        protected virtual void SetContext(UbiRemotingContext context)
        {
            Context = context;
            foreach (SbfRemoteAgent subRemoteAgent in _subRemoteAgents)
            {
                subRemoteAgent.SetContext(context);
            }
        }

        internal void SetCallContext(UbiRemotingContext context)
        {
            SetContext(context);
        }

        /// <summary>
        /// The object of the main manager's cache the key designates.
        /// </summary>
        protected object ResolveRemoteKey(UbiRemoteKey key)
        {
            return key == null ? null : MainManager.Cache.Resolve(key);
        }

        protected UbiRemoteKey GetRemoteKey(UbiTransactable obj)
        {
            return obj == null ? null : ((UbiBaseObject)obj).RemoteKey;
        }

        /// <summary>
        /// The exception a failed call throws to its caller: the one it failed with, logged, or
        /// its message when it cannot cross to another process.
        /// </summary>
        protected Exception RemotingException(UbiRemotingContext context, Exception exc)
        {
            UbiLog.Exception(exc);
            return exc.GetType().IsSerializable ? exc : new UbiException(exc.Message);
        }

        public object[][] QueryInstances(UbiRemotingContext context, string className, string suchThat, string distinctOn, string sortedBy)
        {
            using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Get))
            {
                try
                {
                    UbiBaseObject.Factory factory = ((SbfBaseMainManager)MainManager).World.FindFactory(className);
                    return GetRows(UbiManagerObject.QueryInstances(MainManager, null, factory, suchThat, distinctOn, sortedBy));
                }
                catch (Exception exc)
                {
                    call.Exception = exc;
                    throw RemotingException(context, exc);
                }
            }
        }

        public object[][] LookupInstances(UbiRemotingContext context, string className, string indexName, object[] values)
        {
            using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Get))
            {
                try
                {
                    UbiIndex index = ((SbfBaseMainManager)MainManager).World.FindFactory(className).GetIndexByName(indexName);
                    return GetRows(MainManager.Cache.BizlogLookupObjects(index, UbiBaseObject.PositionEnum.Equal, values, -1));
                }
                catch (Exception exc)
                {
                    call.Exception = exc;
                    throw RemotingException(context, exc);
                }
            }
        }

        public object[] GetValues(UbiRemotingContext context, UbiRemoteKey key)
        {
            using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Get))
            {
                try
                {
                    UbiBaseObject obj = (UbiBaseObject)ResolveRemoteKey(key);
                    return obj == null ? null : GetColumnValues(obj);
                }
                catch (Exception exc)
                {
                    call.Exception = exc;
                    throw RemotingException(context, exc);
                }
            }
        }

        private static object[][] GetRows(UbiCollection objects)
        {
            object[][] rows = new object[objects.Count][];
            for (int i = 0; i < rows.Length; i++)
            {
                rows[i] = GetColumnValues((UbiBaseObject)objects[i]);
            }
            return rows;
        }

        private static object[] GetColumnValues(UbiBaseObject obj)
        {
            UbiProperty[] columns = obj.GetFactory().ColumnProperties;
            object[] values = new object[columns.Length];
            for (int i = 0; i < columns.Length; i++)
            {
                values[i] = obj.GetPropertyValue(columns[i]);
            }
            return values;
        }
    }
}
