using System;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Base of the export managers, whose export configurations are stored in a table; a world
    /// that has one gives its factory (UbiBaseWorld.ExportManagerFactory).
    /// </summary>
    public abstract class UbiExportManagerObject : UbiManagerObject
    {
        public abstract new class Factory : UbiManagerObject.Factory
        {
            protected Factory(UbiBaseWorld world, Type type, string name)
                : base(world, type, name)
            {
            }

            /// <summary>
            /// Factory of the stored export configurations.
            /// </summary>
            public abstract UbiBaseObject.Factory ExportConfigurationFactory { get; }
        }

        protected UbiExportManagerObject(Factory factory, UbiMainManager mainManager)
            : base(factory, mainManager)
        {
        }
    }
}
