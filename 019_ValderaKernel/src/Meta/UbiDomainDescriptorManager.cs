using System;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Base of the managers of polymorphic domain descriptors; a world that supports them gives
    /// its factory (UbiBaseWorld.DomainDescriptorManagerFactory).
    /// </summary>
    public abstract class UbiDomainDescriptorManager : UbiManagerObject, IUbiDomainDescriptorManager
    {
        public abstract new class Factory : UbiManagerObject.Factory
        {
            protected Factory(UbiBaseWorld world, Type type, string name)
                : base(world, type, name)
            {
            }
        }

        protected UbiDomainDescriptorManager(Factory factory, UbiMainManager mainManager)
            : base(factory, mainManager)
        {
        }
    }
}
