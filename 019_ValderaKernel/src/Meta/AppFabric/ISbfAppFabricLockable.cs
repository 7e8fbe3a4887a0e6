namespace Valdera.Kernel.Meta.AppFabric
{
    /// <summary>
    /// An object that can be locked across servers through the distributed cache.
    /// </summary>
    public interface ISbfAppFabricLockable : ISbfAppFabricDistributable
    {
        string LockCacheName { get; }

        string LockDistributedKey { get; }

        bool ShouldSetDistributedLock { get; }

        /// <summary>
        /// False when the object's cache is not distributed: it is then only locked locally.
        /// </summary>
        bool UseDistributedCache { get; }

        void OnDistributedLockAcquired();
    }
}
