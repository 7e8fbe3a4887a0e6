using System;

namespace Valdera.Kernel.Meta
{
    [Serializable]
    public abstract class UbiGenericDomain<T> : UbiDomain
    {
    }
}
