namespace Valdera.Kernel.Meta
{
    public class UbiCacheParameter
    {
    }
}
