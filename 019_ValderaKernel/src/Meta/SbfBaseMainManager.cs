using System;
using System.Collections.Generic;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Main manager of a world: the cache binds its root one (Init, InitMainManager), and it may
    /// reference the main managers of other worlds it works with.
    /// </summary>
    public abstract class SbfBaseMainManager : UbiMainManager
    {
        /// <summary>
        /// Factory of a main manager class; main managers have no table.
        /// </summary>
        public abstract new class Factory : UbiBaseObject.Factory
        {
            protected Factory(UbiBaseWorld world, Type type, string name)
                : base(world, type, name)
            {
                SetIsManager();
            }

            /// <summary>
            /// A main manager of the proxy layer, working through the relay, its managers created.
            /// </summary>
            public UbiBaseObject NewInstance(Valdera.Proxy.Main.SbfRelay relay, UbiMainManager mainManager)
            {
                SbfBaseMainManager result = (SbfBaseMainManager)NewInstance(mainManager);
                result.Relay = relay;
                result.InitMainManager();
                return result;
            }
        }

        private readonly List<SbfBaseMainManager> _subMainManagers = new List<SbfBaseMainManager>();

        protected SbfBaseMainManager(Factory factory, UbiMainManager mainManager)
            : base(factory, mainManager)
        {
        }

        /// <summary>
        /// The world of the main manager's class.
        /// </summary>
        public UbiBaseWorld World
        {
            get { return GetFactory().WorldObject; }
        }

        /// <summary>
        /// Binds the main manager to the cache it works on.
        /// </summary>
        public void Init(UbiCache cache)
        {
            Cache = cache;
        }

        /// <summary>
        /// Creates what the main manager holds; derived main managers create their managers and
        /// register their sub main managers, then call the base.
        /// </summary>
        public virtual void InitMainManager()
        {
        }

        /// <summary>
        /// True once the main manager works on a cache of the data layer (not through a proxy).
        /// </summary>
        public bool IsBoundToDataLayer { get; set; }

        /// <summary>
        /// True keeps the cache of this main manager out of the invalidation strategies.
        /// </summary>
        public virtual bool SkipCacheInvalidationFromStrategy
        {
            get { return false; }
        }

        /// <summary>
        /// Called before the cache says it is initialized; nothing to do by default.
        /// </summary>
        public virtual void BeforeCacheInitialized()
        {
        }

        /// <summary>
        /// Called once the cache is initialized; nothing to do by default.
        /// </summary>
        public virtual void CacheInitialized()
        {
        }

        /// <summary>
        /// A new context of this main manager that belongs to no scope.
        /// </summary>
        public SbfContext ContextWithNullScope
        {
            get { return SbfContext.FromMainManager(this); }
        }

        /// <summary>
        /// The sub main manager of type T already registered, or the one create makes, which is
        /// then initialized and registered.
        /// </summary>
        protected T RegisterSubMainManager<T>(Func<T> create) where T : SbfBaseMainManager
        {
            foreach (SbfBaseMainManager subMainManager in _subMainManagers)
            {
                T existing = subMainManager as T;
                if (existing != null)
                {
                    return existing;
                }
            }
            T result = create();
            result.InitMainManager();
            _subMainManagers.Add(result);
            return result;
        }

        /// <summary>
        /// This main manager and all those it references, directly or not, each once.
        /// </summary>
        public IList<SbfBaseMainManager> GetAllReferencedMainManagers()
        {
            List<SbfBaseMainManager> result = new List<SbfBaseMainManager>();
            result.Add(this);
            for (int i = 0; i < result.Count; i++)
            {
                foreach (SbfBaseMainManager subMainManager in result[i]._subMainManagers)
                {
                    if (!result.Contains(subMainManager))
                    {
                        result.Add(subMainManager);
                    }
                }
            }
            return result;
        }
    }
}
