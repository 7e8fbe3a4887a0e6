namespace Valdera.Kernel.Meta
{
    public interface IUbiDomainParameterValueManager
    {
    }
}
