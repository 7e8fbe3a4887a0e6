namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Marks the factories of the kernel's own tables, whose missing columns are added whenever
    /// SbfCacheConfigContainer.FixSystemTables is set.
    /// </summary>
    public interface ISbfSystemFactory
    {
    }
}
