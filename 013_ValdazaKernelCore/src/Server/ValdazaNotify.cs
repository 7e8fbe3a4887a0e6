namespace Valdaza.Kernel.Core.Server
{
    /// <summary>
    /// Told by the server when resources were reloaded, so that caches built on them are dropped.
    /// </summary>
    public interface ValdazaNotify
    {
        /// <summary>
        /// The resources changed; source is what changed, null for everything.
        /// </summary>
        void NotifyChange(object source);
    }
}
