using Valdera.Proxy.Main;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Root of a tree of objects bound to a cache. A main manager created under another one works
    /// on its parent's cache.
    /// </summary>
    public abstract class UbiMainManager : UbiBaseObject
    {
        private readonly UbiMainManager _parent;
        private UbiCache _cache;

        protected UbiMainManager(Factory factory, UbiMainManager mainManager)
            : base(factory, mainManager)
        {
            _parent = mainManager;
        }

        /// <summary>
        /// The relay a main manager of the proxy layer works through; null in the data layer.
        /// </summary>
        public SbfRelay Relay { get; internal set; }

        public UbiCache Cache
        {
            get { return _cache ?? (_parent == null ? null : _parent.Cache); }
            internal set { _cache = value; }
        }

        /// <summary>
        /// The first main manager of type T among those of the live caches, or null.
        /// </summary>
        public static T GetMainManager<T>() where T : class
        {
            foreach (UbiCache cache in UbiCache.GetValidCaches())
            {
                foreach (SbfBaseMainManager mainManager in cache.RootObject.GetAllReferencedMainManagers())
                {
                    T result = mainManager as T;
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            return null;
        }
    }
}
