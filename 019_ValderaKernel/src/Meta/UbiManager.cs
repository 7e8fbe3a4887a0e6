namespace Valdera.Kernel.Meta
{
    public interface UbiManager
    {
    }
}
