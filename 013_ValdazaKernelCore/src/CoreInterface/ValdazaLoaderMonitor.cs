namespace Valdaza.Kernel.Core.CoreInterface
{
    /// <summary>
    /// Extender ("LoaderMonitor") told of each step of the loading of a master.
    /// </summary>
    public interface ValdazaLoaderMonitor
    {
        /// <summary>A directory of the master is registered.</summary>
        void RegisterDirectory(string directoryName);

        /// <summary>A resource is loaded.</summary>
        void LoadResource(string resourceName);

        /// <summary>A resource whose load was delayed is loaded.</summary>
        void DelayLoadResource(string resourceName);

        /// <summary>A resource is compiled.</summary>
        void CompileResource(string resourceName);
    }
}
