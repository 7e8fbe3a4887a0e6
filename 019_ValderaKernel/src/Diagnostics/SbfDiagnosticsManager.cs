using System;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Diagnostics
{
    /// <summary>
    /// Base of the diagnostics managers; a world that has one gives its factory
    /// (UbiBaseWorld.SbfDiagnosticsManagerFactory).
    /// </summary>
    public abstract class SbfDiagnosticsManager : UbiManagerObject
    {
        public abstract new class Factory : UbiManagerObject.Factory
        {
            protected Factory(UbiBaseWorld world, Type type, string name)
                : base(world, type, name)
            {
            }
        }

        protected SbfDiagnosticsManager(Factory factory, UbiMainManager mainManager)
            : base(factory, mainManager)
        {
        }
    }
}
