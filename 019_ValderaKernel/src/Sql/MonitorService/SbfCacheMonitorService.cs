namespace Valdera.Kernel.Sql.MonitorService
{
    public sealed class SbfCacheMonitorService
    {
    }
}
