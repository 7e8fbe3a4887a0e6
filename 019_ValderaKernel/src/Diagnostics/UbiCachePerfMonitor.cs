using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Valdera.Kernel.Diagnostics.MonitorService;

namespace Valdera.Kernel.Diagnostics
{
    /// <summary>
    /// Process-wide performance counters of the caches: counts of caches, collection loads and
    /// connection switches, and the time spent in each named process ("Cache.SqlQueries.SqlCommit"...).
    /// </summary>
    public static class UbiCachePerfMonitor
    {
        private static int _numberOfCaches;
        private static int _collectionDbLoadCount;
        private static int _collectionDbReloadCount;
        private static int _collectionCacheHitCount;
        private static int _sqlConnectionsContextSwitchCount;
        private static readonly ConcurrentDictionary<string, SbfMonitorCounter> _processes = new ConcurrentDictionary<string, SbfMonitorCounter>();

        /// <summary>Start times of the processes entered on this thread and not yet left, by name.</summary>
        [ThreadStatic]
        private static Dictionary<string, Stack<long>> _enteredProcesses;

        /// <summary>Starts the counts again from zero.</summary>
        public static void Initialize()
        {
            _collectionDbLoadCount = 0;
            _collectionDbReloadCount = 0;
            _collectionCacheHitCount = 0;
            _sqlConnectionsContextSwitchCount = 0;
            _processes.Clear();
        }

        public static void EnterProcess(string name)
        {
            if (_enteredProcesses == null)
            {
                _enteredProcesses = new Dictionary<string, Stack<long>>();
            }
            Stack<long> starts;
            if (!_enteredProcesses.TryGetValue(name, out starts))
            {
                starts = _enteredProcesses[name] = new Stack<long>();
            }
            starts.Push(Stopwatch.GetTimestamp());
        }

        /// <summary>Adds the time since the matching EnterProcess on this thread; a leave without enter is ignored.</summary>
        public static void LeaveProcess(string name)
        {
            Stack<long> starts;
            if (_enteredProcesses == null || !_enteredProcesses.TryGetValue(name, out starts) || starts.Count == 0)
            {
                return;
            }
            double milliseconds = (Stopwatch.GetTimestamp() - starts.Pop()) * 1000.0 / Stopwatch.Frequency;
            _processes.GetOrAdd(name, n => new SbfMonitorCounter()).AddStep(milliseconds);
        }

        public static void IncrementNumberOfCachesCount()
        {
            Interlocked.Increment(ref _numberOfCaches);
        }

        public static void DecrementNumberOfCachesCount()
        {
            Interlocked.Decrement(ref _numberOfCaches);
        }

        public static void IncrementCollectionDbLoadCount()
        {
            Interlocked.Increment(ref _collectionDbLoadCount);
        }

        public static void IncrementCollectionDbReloadCount()
        {
            Interlocked.Increment(ref _collectionDbReloadCount);
        }

        public static void IncrementCollectionCacheHitCount()
        {
            Interlocked.Increment(ref _collectionCacheHitCount);
        }

        public static void IncrementNumberOfSqlConnectionsContextSwitchCount()
        {
            Interlocked.Increment(ref _sqlConnectionsContextSwitchCount);
        }
    }
}
