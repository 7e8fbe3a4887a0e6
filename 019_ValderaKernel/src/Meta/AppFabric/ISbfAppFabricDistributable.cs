namespace Valdera.Kernel.Meta.AppFabric
{
    /// <summary>
    /// An object whose state can be shared through the distributed cache, under a key in a region.
    /// </summary>
    public interface ISbfAppFabricDistributable
    {
        string DistributedKey { get; }

        string DistributedRegionName { get; }

        bool ShouldBeDistributed { get; }
    }
}
