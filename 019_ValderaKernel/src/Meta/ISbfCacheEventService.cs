namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Service an application registers to take part in the cache's life, e.g. to supply
    /// privileged database credentials when creating the schema fails with the normal ones.
    /// </summary>
    public interface ISbfCacheEventService
    {
        void NeedPrivilegedDbCredentials(out string login, out string password);
    }
}
