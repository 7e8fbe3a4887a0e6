namespace Valdera.Kernel.Collections
{
    public abstract class UbiIterator
    {
    }
}
