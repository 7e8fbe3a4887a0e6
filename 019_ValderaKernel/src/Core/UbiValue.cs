using System;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Base of the kernel's immutable values (dates, times, durations...), compared by value.
    /// </summary>
    [Serializable]
    public abstract class UbiValue
    {
    }

    /// <summary>
    /// Marks the types whose instances scripts may read.
    /// </summary>
    public interface UbiScriptable
    {
    }
}
