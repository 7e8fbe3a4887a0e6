using System;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// An object identified by a Guid, its InstanceId.
    /// </summary>
    public interface IUbiInstanceIdHolder
    {
        Guid InstanceId { get; }
    }
}
