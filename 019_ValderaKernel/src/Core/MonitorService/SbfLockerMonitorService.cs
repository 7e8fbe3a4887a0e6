namespace Valdera.Kernel.Core.MonitorService
{
    public sealed class SbfLockerMonitorService
    {
    }
}
