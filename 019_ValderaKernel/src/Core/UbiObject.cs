namespace Valdera.Kernel.Core
{
    public abstract class UbiObject
    {
    }
}
