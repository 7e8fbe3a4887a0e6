using System;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Root of the kernel's objects: caches, connections and business objects. Serializable so
    /// that the business objects deriving from it can be serialized.
    /// </summary>
    [Serializable]
    public abstract class UbiObject
    {
    }
}
