using System;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Base of the managers: objects that own the instances of some classes for a main manager,
    /// and that the cache tells when it has been set up.
    /// </summary>
    public abstract class UbiManagerObject : UbiBaseObject, UbiManager
    {
        /// <summary>
        /// Factory of a manager class; managers have no table.
        /// </summary>
        public abstract new class Factory : UbiBaseObject.Factory
        {
            protected Factory(UbiBaseWorld world, Type type, string name)
                : base(world, type, name)
            {
                SetIsManager();
            }
        }

        /// <summary>
        /// The factory may be any class's: generated managers are built from their model.
        /// </summary>
        protected UbiManagerObject(UbiBaseObject.Factory factory, UbiMainManager mainManager)
            : base(factory, mainManager)
        {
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
    }
}
