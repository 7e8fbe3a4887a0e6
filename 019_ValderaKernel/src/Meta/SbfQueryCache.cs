namespace Valdera.Kernel.Meta
{
    public class SbfQueryCache
    {
    }
}
