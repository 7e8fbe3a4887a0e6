using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Remoting;

namespace Valdera.Proxy.Main
{
    /// <summary>
    /// The client side of a world served by a remote agent over .NET Remoting (TCP): it holds the
    /// main manager of the proxy layer, hands out the remote service, and turns remote keys into
    /// proxy objects and back. The relays of the worlds a world imports are its sub relays.
    /// </summary>
    public abstract class SbfRelay
    {
        private static readonly object ChannelLock = new object();
        private static bool _channelRegistered;

        private readonly UbiBaseWorld _world;
        private readonly string _name;
        private readonly List<SbfRelay> _subRelays = new List<SbfRelay>();
        private string _host;
        private int _port;
        private string _serviceName;

        protected SbfRelay(UbiBaseWorld world, string name)
        {
            _world = world;
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// The main manager of the proxy layer whose objects this relay serves.
        /// </summary>
        public UbiMainManager UbiMainManager { get; set; }

        /// <summary>
        /// The interface the remote agent serves.
        /// </summary>
        public abstract Type RemoteInterface { get; }

        /// <summary>
        /// The sub relay of type T already registered, or the one create makes, then registered.
        /// </summary>
        protected T RegisterSubRelay<T>(Func<T> create) where T : SbfRelay
        {
            T existing = GetSubRelay<T>();
            if (existing != null)
            {
                return existing;
            }
            T result = create();
            _subRelays.Add(result);
            return result;
        }

        /// <summary>
        /// This relay or one of its sub relays, at any depth, of type T; null when none is.
        /// </summary>
        public T GetSubRelay<T>() where T : SbfRelay
        {
            if (this is T)
            {
                return (T)this;
            }
            foreach (SbfRelay subRelay in _subRelays)
            {
                T result = subRelay.GetSubRelay<T>();
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// The host of the agent; by default, on the port the relay has, under its name.
        /// </summary>
        public virtual void SetConnectionInfo(string host)
        {
            SetConnectionInfo(host, _port, _serviceName ?? _name);
        }

        /// <summary>
        /// Where the agent listens. The agents of the sub relays are its sub agents, on the same
        /// host and port, each under its relay's name.
        /// </summary>
        public void SetConnectionInfo(string host, int port, string serviceName)
        {
            _host = host;
            _port = port;
            _serviceName = serviceName;
            foreach (SbfRelay subRelay in _subRelays)
            {
                subRelay.SetConnectionInfo(host, port, subRelay._name);
            }
        }

        /// <summary>
        /// Makes the TCP client channel ready; the connection info must be set.
        /// </summary>
        public void Connect()
        {
            if (_host == null)
            {
                throw new UbiException("The relay " + _name + " has no connection info");
            }
            lock (ChannelLock)
            {
                if (!_channelRegistered && ChannelServices.GetChannel("tcp") == null)
                {
                    ChannelServices.RegisterChannel(new TcpClientChannel(), false);
                }
                _channelRegistered = true;
            }
        }

        /// <summary>
        /// The context sent with each call.
        /// </summary>
        protected UbiRemotingContext GetContext()
        {
            return new UbiRemotingContext();
        }

        /// <summary>
        /// A reference to the agent's service.
        /// </summary>
        protected object AllocService()
        {
            return Activator.GetObject(RemoteInterface, "tcp://" + _host + ":" + _port + "/" + _serviceName);
        }

        /// <summary>
        /// Gives the service back; a reference to a well-known agent holds nothing to release.
        /// </summary>
        protected void FreeService(UbiRemoteService service)
        {
        }

        /// <summary>
        /// The proxy object the key designates: an object of its class in the main manager of
        /// the proxy layer, holding the values the agent has for it; null when it has none.
        /// </summary>
        protected UbiBaseObject GetProxy(UbiRemoteKey key)
        {
            if (key == null)
            {
                return null;
            }
            UbiBaseObject.Factory factory = _world.FindFactory(key.InterfaceName);
            object[] values = Agent.GetValues(GetContext(), key);
            return values == null ? null : NewProxy(factory, values);
        }

        /// <summary>
        /// The objects of the class the agent finds (see UbiManagerObject.GetAllInstances), as
        /// proxy objects.
        /// </summary>
        public UbiCollection QueryInstances(UbiBaseObject.Factory factory, string suchThat, string distinctOn, string sortedBy)
        {
            return NewProxies(factory, Agent.QueryInstances(GetContext(), factory.Name, suchThat, distinctOn, sortedBy));
        }

        /// <summary>
        /// The objects whose first values of the index are values, as the agent's cache finds them
        /// (see UbiCache.BizlogLookupObjects), as proxy objects.
        /// </summary>
        public UbiCollection LookupInstances(UbiIndex index, object[] values)
        {
            return NewProxies(index.DeclaringClass, Agent.LookupInstances(GetContext(), index.DeclaringClass.Name, index.Name, values));
        }

        private UbiCollection NewProxies(UbiBaseObject.Factory factory, object[][] rows)
        {
            object[] objects = new object[rows.Length];
            for (int i = 0; i < rows.Length; i++)
            {
                objects[i] = NewProxy(factory, rows[i]);
            }
            return factory.NewCollection(objects, null, 0, null, true);
        }

        /// <summary>
        /// The generic service of the agent, at the address of its own.
        /// </summary>
        private ISbfRemoteAgent Agent
        {
            get { return (ISbfRemoteAgent)Activator.GetObject(typeof(ISbfRemoteAgent), "tcp://" + _host + ":" + _port + "/" + _serviceName); }
        }

        private UbiBaseObject NewProxy(UbiBaseObject.Factory factory, object[] values)
        {
            UbiBaseObject proxy = factory.NewInstance(UbiMainManager);
            UbiProperty[] columns = factory.ColumnProperties;
            for (int i = 0; i < columns.Length; i++)
            {
                proxy.LoadPropertyValue(columns[i], values[i]);
            }
            return proxy;
        }

        protected UbiRemoteKey GetRemoteKey(UbiTransactable obj)
        {
            return obj == null ? null : ((UbiBaseObject)obj).RemoteKey;
        }
    }
}
