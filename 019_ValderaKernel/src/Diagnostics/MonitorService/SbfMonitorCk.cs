namespace Valdera.Kernel.Diagnostics.MonitorService
{
    public sealed class SbfMonitorCk
    {
    }
}
