namespace Valdera.Kernel.Http
{
    /// <summary>
    /// A second-level cache of computed order items, registered with the page server so that its
    /// administration console can show its statistics, recompute them and empty it.
    /// </summary>
    public interface ISecondaryCache
    {
        long OrderItemComputeCount { get; }
        long OrderItemQueryCount { get; }
        long OrderItemHitCount { get; }
        long OrderItemInternedCount { get; }
        long CacheSize { get; }

        void Invalidate();
        void ForceStatRecalc();
    }
}
