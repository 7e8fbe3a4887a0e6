namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Manager of the descriptors of polymorphic domains (UbiCache.EnablePolymorphicDomainsSupport).
    /// </summary>
    public interface IUbiDomainDescriptorManager
    {
    }
}
