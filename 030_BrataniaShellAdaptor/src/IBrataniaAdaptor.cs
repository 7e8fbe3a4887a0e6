using System;

namespace Bratania.Shell.Adaptor
{
    /// <summary>
    /// An adaptor through which an application hands work to a Bratania service. Each adaptor
    /// interface derives from this one and carries the Guid under which the manager finds it.
    /// </summary>
    public interface IBrataniaAdaptor
    {
        string Name { get; }

        string LocalizedName { get; }

        string Description { get; }

        Version Version { get; }
    }
}
