namespace Valdera.Kernel.Meta
{
    public static class SbfCacheConfigContainer
    {
    }
}
