using Valdera.Kernel.Diagnostics.MonitorService;

namespace Valdera.Kernel.Sql.MonitorService
{
    /// <summary>Times the SQL reads of the data layer.</summary>
    public sealed class SbfSqlMonitorService
    {
        public static readonly SbfSqlMonitorService Instance = new SbfSqlMonitorService();

        /// <summary>Queries whose rows were read.</summary>
        public readonly SbfMonitorCounter Get = new SbfMonitorCounter();

        public SbfMonitorCk StartMonitorSection()
        {
            return new SbfMonitorCk();
        }

        /// <summary>Adds count items to the counter, with the time elapsed since the checkpoint.</summary>
        public void EndMonitorSection(SbfMonitorCk checkpoint, SbfMonitorCounter counter, int count)
        {
            counter.AddStep(checkpoint.ElapsedMilliseconds, count);
        }
    }
}
