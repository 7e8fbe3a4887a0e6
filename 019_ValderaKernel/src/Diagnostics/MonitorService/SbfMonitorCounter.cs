using System.Threading;

namespace Valdera.Kernel.Diagnostics.MonitorService
{
    /// <summary>Number of monitored items and total time spent on them.</summary>
    public sealed class SbfMonitorCounter
    {
        private long _count;
        private long _totalMicroseconds;

        /// <summary>Adds count items that took the given time.</summary>
        public void AddStep(double milliseconds, int count = 1)
        {
            Interlocked.Add(ref _count, count);
            Interlocked.Add(ref _totalMicroseconds, (long)(milliseconds * 1000));
        }
    }
}
