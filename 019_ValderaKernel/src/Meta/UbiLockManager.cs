namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Manager of the application locks of a cache whose world uses them (UbiBaseWorld.UseLockManager).
    /// </summary>
    public class UbiLockManager
    {
        public UbiLockManager(UbiCache cache)
        {
            Cache = cache;
        }

        public UbiCache Cache { get; private set; }
    }
}
