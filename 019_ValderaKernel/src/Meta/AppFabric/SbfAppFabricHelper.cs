namespace Valdera.Kernel.Meta.AppFabric
{
    public static class SbfAppFabricHelper
    {
        /// <summary>
        /// The driver of the distributed cache, set by the host that has one. Only caches and
        /// locks with UseDistributedCache use it; none does unless the cache is configured so.
        /// </summary>
        public static ISbfAppFabricDriver Driver { get; set; }
    }
}
