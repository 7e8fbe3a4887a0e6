using System;
using System.Collections.Generic;

namespace Valdera.Kernel.Remoting
{
    /// <summary>
    /// Resolvers of remote keys, by id. They are held weakly, so registering does not keep a
    /// resolver (e.g. a cache) alive.
    /// </summary>
    public static class UbiRemotingRegistry
    {
        private static readonly Dictionary<string, WeakReference> _resolvers = new Dictionary<string, WeakReference>();

        public static void RegisterResolver(string id, IUbiRemotingResolver resolver)
        {
            lock (_resolvers)
            {
                _resolvers[id] = new WeakReference(resolver);
            }
        }

        /// <summary>
        /// The object designated by the key, through the resolver registered under the id; null
        /// when no live resolver has that id.
        /// </summary>
        public static object Resolve(string id, UbiRemoteKey key)
        {
            WeakReference reference;
            lock (_resolvers)
            {
                _resolvers.TryGetValue(id, out reference);
            }
            IUbiRemotingResolver resolver = reference == null ? null : (IUbiRemotingResolver)reference.Target;
            return resolver == null ? null : resolver.Resolve(key);
        }
    }
}
