namespace Valdera.Kernel.Meta
{
    public abstract class UbiInterface
    {
    }
}
