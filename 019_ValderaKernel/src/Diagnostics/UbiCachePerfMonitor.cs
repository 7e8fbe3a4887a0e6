namespace Valdera.Kernel.Diagnostics
{
    public static class UbiCachePerfMonitor
    {
    }
}
