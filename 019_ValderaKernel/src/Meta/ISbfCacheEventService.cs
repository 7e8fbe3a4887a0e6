namespace Valdera.Kernel.Meta
{
    public interface ISbfCacheEventService
    {
    }
}
