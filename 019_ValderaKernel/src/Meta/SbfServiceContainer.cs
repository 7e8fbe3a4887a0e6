using System;
using System.Collections.Generic;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// The services the host registers for the kernel, one per type.
    /// </summary>
    public sealed class SbfServiceContainer
    {
        public static readonly SbfServiceContainer Instance = new SbfServiceContainer();

        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        private SbfServiceContainer()
        {
        }

        /// <summary>
        /// Registers the service under T, replacing any service registered before.
        /// </summary>
        public void AddService<T>(T service) where T : class
        {
            lock (_services)
            {
                _services[typeof(T)] = service;
            }
        }

        /// <summary>
        /// The service registered under T; null when none is.
        /// </summary>
        public T GetService<T>() where T : class
        {
            lock (_services)
            {
                object service;
                return _services.TryGetValue(typeof(T), out service) ? (T)service : null;
            }
        }
    }
}
