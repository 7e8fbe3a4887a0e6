namespace Valdera.Kernel.Meta
{
    public interface IUbiDomainDescriptorManager
    {
    }
}
