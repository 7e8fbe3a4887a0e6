namespace Valdera.Kernel.Meta.AppFabric
{
    /// <summary>
    /// Access to the distributed cache shared by the servers: versioned entries in regions, and
    /// locks. Every call names its caller, for the logs.
    /// </summary>
    public interface ISbfAppFabricDriver
    {
        /// <summary>
        /// Prepares the regions of a cache; true when this is the first process to use them.
        /// </summary>
        bool InitCache(UbiCache cache);

        string GetRegionName(UbiCache cache, SbfAppFabricObjectTypeEnum objectType);

        /// <summary>
        /// Stores the value under the key; returns its new version.
        /// </summary>
        object Put(string regionName, string key, object value, string caller);

        /// <summary>
        /// The value under the key, null when there is none, with its version.
        /// </summary>
        T Get<T>(string regionName, string key, out object version, string caller) where T : class;

        /// <summary>
        /// The value when its version is newer than the given one, which is then updated; else null.
        /// </summary>
        T GetIfNewer<T>(string regionName, string key, ref object version, string caller) where T : class;

        /// <summary>
        /// Waits for and takes the lock of the object (or only the intent to take it, which
        /// serializes the threads of this process); returns the handle to unlock with.
        /// </summary>
        object Lock(ISbfAppFabricLockable lockable, bool intent, string caller);

        void Unlock(ISbfAppFabricLockable lockable, object handle, bool intent, string caller);

        /// <summary>
        /// Within this period a cache trusts its last read of the shared state.
        /// </summary>
        long CacheResynchronizationPeriodInMillis { get; }

        /// <summary>
        /// Within this period after a distributed lock, a cache does not lock again.
        /// </summary>
        long CacheLocksMinIntervalInMillis { get; }

        System.DateTime? GetServerLastHeartbeatUTCDateTime();

        System.DateTime? GetCacheLastHeartbeatUTCDateTime(UbiCache cache);
    }
}
