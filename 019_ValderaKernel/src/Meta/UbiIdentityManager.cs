namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Manager of the identities of the objects of a cache.
    /// </summary>
    public class UbiIdentityManager
    {
        public UbiIdentityManager(UbiCache cache)
        {
            Cache = cache;
        }

        public UbiCache Cache { get; private set; }
    }
}
