namespace Valdera.Kernel.Collections
{
    public class UbiCollection
    {
    }
}
