namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// A manager an application registers with its cache (UbiCache.RegisterManager). Only
    /// UbiManagerObject implements it, since the cache treats every registered manager as one.
    /// </summary>
    public interface UbiManager
    {
    }
}
