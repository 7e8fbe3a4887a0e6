using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Bratania.Shell.Kernel;
using Valdera.Kernel.Core;

namespace Bratania.Shell.Adaptor
{
    /// <summary>
    /// Gives an application its adaptors, found by the Guid of their interface, with the
    /// application and portal info they hand to their services, and starts the Bratania
    /// application whose agents serve them.
    /// </summary>
    public class BrataniaAdaptorManager : IBrataniaOptionSet
    {
        /// <summary>
        /// Environment variable holding the path of the Bratania application (relative to the
        /// installation folder, or absolute). An environment variable, because Mono's System.Web
        /// hides the application settings from a process that loads it.
        /// </summary>
        public const string ApplicationPathSetting = "BRATANIA_APPLICATION_PATH";

        private const int LaunchTimeoutMilliseconds = 30000;

        private static Dictionary<Guid, Type> _adaptorTypes;

        private readonly Dictionary<Guid, IBrataniaAdaptor> _adaptors = new Dictionary<Guid, IBrataniaAdaptor>();
        private readonly Dictionary<string, string> _options = new Dictionary<string, string>();
        private readonly BrataniaApplicationInfo _applicationInfo = new BrataniaApplicationInfo();
        private readonly BrataniaPortalInfo _portalInfo = new BrataniaPortalInfo();

        public BrataniaApplicationInfo ApplicationInfo
        {
            get { return _applicationInfo; }
        }

        public BrataniaPortalInfo PortalInfo
        {
            get { return _portalInfo; }
        }

        void IBrataniaOptionSet.SetOption(string name, string value)
        {
            _options[name] = value;
        }

        /// <summary>
        /// The adaptor implementing the interface of this Guid, created once per manager; null when
        /// no adaptor implements it.
        /// </summary>
        public IBrataniaAdaptor GetAdaptor(Guid interfaceGuid)
        {
            lock (_adaptors)
            {
                IBrataniaAdaptor adaptor;
                if (!_adaptors.TryGetValue(interfaceGuid, out adaptor))
                {
                    Type type;
                    if (!AdaptorTypes.TryGetValue(interfaceGuid, out type))
                    {
                        return null;
                    }
                    adaptor = (IBrataniaAdaptor)Activator.CreateInstance(type, this);
                    _adaptors[interfaceGuid] = adaptor;
                }
                return adaptor;
            }
        }

        /// <summary>
        /// Starts the Bratania application, with the "launchArgs" option as its arguments, unless
        /// its agents already listen; then waits until they do.
        /// </summary>
        public void LaunchBrataniaApplication()
        {
            if (IsApplicationListening())
            {
                return;
            }
            string path = Path.Combine(UbiApplicationData.InstallationFolder, Environment.GetEnvironmentVariable(ApplicationPathSetting));
            string arguments;
            _options.TryGetValue("launchArgs", out arguments);
            Process.Start(new ProcessStartInfo(path, arguments ?? "") { UseShellExecute = false });
            Stopwatch watch = Stopwatch.StartNew();
            while (!IsApplicationListening())
            {
                if (watch.ElapsedMilliseconds > LaunchTimeoutMilliseconds)
                {
                    throw new UbiException("The Bratania application " + path + " does not answer on port " + BrataniaRemoting.Port + ".");
                }
                Thread.Sleep(100);
            }
        }

        private static bool IsApplicationListening()
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(BrataniaRemoting.Host, BrataniaRemoting.Port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// The adaptor types of the loaded assemblies, by the Guid of each adaptor interface they
        /// implement.
        /// </summary>
        private static Dictionary<Guid, Type> AdaptorTypes
        {
            get
            {
                lock (typeof(BrataniaAdaptorManager))
                {
                    if (_adaptorTypes == null)
                    {
                        Dictionary<Guid, Type> types = new Dictionary<Guid, Type>();
                        string ownName = typeof(BrataniaAdaptor).Assembly.GetName().Name;
                        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            if (assembly != typeof(BrataniaAdaptor).Assembly
                                && !Array.Exists(assembly.GetReferencedAssemblies(), a => a.Name == ownName))
                            {
                                continue;
                            }
                            foreach (Type type in GetLoadableTypes(assembly))
                            {
                                if (type == null || type.IsAbstract || !IsAdaptorType(type))
                                {
                                    continue;
                                }
                                foreach (Type iface in type.GetInterfaces())
                                {
                                    if (iface != typeof(IBrataniaAdaptor) && typeof(IBrataniaAdaptor).IsAssignableFrom(iface))
                                    {
                                        types[iface.GUID] = type;
                                    }
                                }
                            }
                        }
                        _adaptorTypes = types;
                    }
                    return _adaptorTypes;
                }
            }
        }

        /// <summary>
        /// Whether the type derives from BrataniaAdaptor, found through its base types alone: a cast
        /// check would lay out every type scanned, and Mono keeps a type whose fields it can't load
        /// here (e.g. a window of a library this platform lacks) unusable afterwards.
        /// </summary>
        private static bool IsAdaptorType(Type type)
        {
            for (Type baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
            {
                if (baseType == typeof(BrataniaAdaptor))
                {
                    return true;
                }
            }
            return false;
        }

        private static Type[] GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types;
            }
        }
    }
}
