/*
 * Fourteen readonly counters, one for each lock operation and its outcome. Each counter adds up
 * how many steps were recorded, their total milliseconds and the longest step. A timing is
 * recorded by calling AddStep on the matching field.
 */
namespace Valdera.Kernel.Core.MonitorService
{
    /// <summary>
    /// Counters of the lockers' local and distributed locks, in milliseconds. SbfLocker uses the
    /// instance registered in SbfServiceContainer when Cache.MonitorLockRequests is set.
    /// </summary>
    public sealed class SbfLockerMonitorService
    {
        /// <summary>
        /// The number, total and longest of the steps added.
        /// </summary>
        public sealed class Counter
        {
            public long Count { get; private set; }

            public double Total { get; private set; }

            public double Max { get; private set; }

            public void AddStep(double millis)
            {
                // Locking the counter itself keeps the three updates together, so steps added at
                // the same time neither lose a count nor leave Max below a step already added to
                // Total.
                lock (this)
                {
                    Count++;
                    Total += millis;
                    // Max starts at 0, so a negative step never raises it; e.g. steps 3 and 5 give
                    // Count 2, Total 8, Max 5.
                    if (millis > Max)
                    {
                        Max = millis;
                    }
                }
            }
        }

        public readonly Counter LocalLock = new Counter();
        public readonly Counter SuccessfullLocalLock = new Counter();
        public readonly Counter FailedLocalLock = new Counter();
        public readonly Counter LocalUnlock = new Counter();
        public readonly Counter SuccessfullLocalUnlock = new Counter();
        public readonly Counter FailedLocalUnlock = new Counter();
        public readonly Counter LocalCriticalSectionDuration = new Counter();
        public readonly Counter DistributedLock = new Counter();
        public readonly Counter SuccessfullDistributedLock = new Counter();
        public readonly Counter FailedDistributedLock = new Counter();
        public readonly Counter DistributedUnlock = new Counter();
        public readonly Counter SuccessfullDistributedUnlock = new Counter();
        public readonly Counter FailedDistributedUnlock = new Counter();
        public readonly Counter DistributedCriticalSectionDuration = new Counter();
    }
}
