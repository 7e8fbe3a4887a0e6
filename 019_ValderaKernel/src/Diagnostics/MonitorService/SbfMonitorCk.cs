using System.Diagnostics;

namespace Valdera.Kernel.Diagnostics.MonitorService
{
    /// <summary>
    /// Checkpoint taken when a monitored section starts; the same checkpoint may close several
    /// counters.
    /// </summary>
    public sealed class SbfMonitorCk
    {
        private readonly Stopwatch _watch = Stopwatch.StartNew();

        /// <summary>Time since the checkpoint was taken.</summary>
        public double ElapsedMilliseconds
        {
            get { return _watch.Elapsed.TotalMilliseconds; }
        }
    }
}
