/*
 * Keeps the page engine's counters in one dictionary of running sums, changed through Add or
 * replaced through Set, both of which do nothing until Initialize has been called. Add changes the
 * overall counter and, when a site is given, a second entry named counter/site, so the per-site
 * and overall figures grow together. The paired increment and decrement methods, and EnterProcess
 * with LeaveProcess, keep counts of what is in progress now. Readers get a copy through Counters,
 * taken under the same lock as the writes.
 */
using System.Collections.Generic;

namespace Valdera.Kernel.Diagnostics
{
    /// <summary>
    /// The performance counters of the page engine: resource locks, compilations, loads, state
    /// checks, sites and sessions in memory, processes running, in all and by site ("counter"
    /// and "counter/site"). They count once Initialize was called (performance monitoring on).
    /// </summary>
    public static class UbiValdazaPerfMonitor
    {
        /// <summary>
        /// The processes whose running instances are counted.
        /// </summary>
        public enum ProcessId
        {
            RenderProcess
        }

        /// <summary>
        /// Keys are counter names or counter/site names; every read and write of the dictionary
        /// holds a lock on it.
        /// </summary>
        private static readonly Dictionary<string, long> _counters = new Dictionary<string, long>();
        /// <summary>
        /// Set only by Initialize, and nothing here sets it back to false; it is read outside the
        /// lock.
        /// </summary>
        private static bool _enabled;

        /// <summary>
        /// Starts counting.
        /// </summary>
        public static void Initialize()
        {
            _enabled = true;
        }

        /// <summary>
        /// The value of each counter.
        /// </summary>
        public static IDictionary<string, long> Counters
        {
            get
            {
                lock (_counters)
                {
                    // A copy, so callers can enumerate it while other threads keep counting.
                    return new Dictionary<string, long>(_counters);
                }
            }
        }

        private static void Add(string counter, string site, long delta)
        {
            if (!_enabled)
            {
                return;
            }
            lock (_counters)
            {
                long value;
                // A missing key leaves value at 0, so the first delta creates the entry. For
                // example, LoadXmlFile for site shop twice and then for news once gives
                // LoadXmlFile 3, LoadXmlFile/shop 2 and LoadXmlFile/news 1.
                _counters.TryGetValue(counter, out value);
                _counters[counter] = value + delta;
                if (site != null)
                {
                    _counters.TryGetValue(counter + "/" + site, out value);
                    _counters[counter + "/" + site] = value + delta;
                }
            }
        }

        private static void Set(string counter, long value)
        {
            if (!_enabled)
            {
                return;
            }
            lock (_counters)
            {
                // Replaces the value instead of adding to it, and keeps no per-site entry.
                _counters[counter] = value;
            }
        }

        public static void IncrementResLockQueue()
        {
            Add("ResLockQueue", null, 1);
        }

        public static void DecrementResLockQueue()
        {
            Add("ResLockQueue", null, -1);
        }

        public static void IncrementResLockTotalCount()
        {
            Add("ResLockTotalCount", null, 1);
        }

        public static void IncrementCompileExpCacheHit(string site)
        {
            Add("CompileExpCacheHit", site, 1);
        }

        public static void IncrementCompileExpCacheMiss(string site)
        {
            Add("CompileExpCacheMiss", site, 1);
        }

        public static void IncrementCompileElement(string site)
        {
            Add("CompileElement", site, 1);
        }

        public static void IncrementCompileResource(string site)
        {
            Add("CompileResource", site, 1);
        }

        public static void IncrementLoadXmlFile(string site)
        {
            Add("LoadXmlFile", site, 1);
        }

        public static void IncrementCheckDynimage(string site)
        {
            Add("CheckDynimage", site, 1);
        }

        public static void IncrementCreateDynimage(string site)
        {
            Add("CreateDynimage", site, 1);
        }

        public static void IncrementOnFileSystemChange()
        {
            Add("OnFileSystemChange", null, 1);
        }

        public static void IncrementCheckState()
        {
            Add("CheckState", null, 1);
        }

        public static void IncrementCheckStateChangeDetect()
        {
            Add("CheckStateChangeDetect", null, 1);
        }

        public static void SetSiteInMemoryCount(int count)
        {
            Set("SiteInMemoryCount", count);
        }

        public static void IncrementSessionInMemoryCount(string site)
        {
            Add("SessionInMemoryCount", site, 1);
        }

        public static void DecrementSessionInMemoryCount(string site)
        {
            Add("SessionInMemoryCount", site, -1);
        }

        /// <summary>
        /// A process starts for the site: it counts among the running ones.
        /// </summary>
        public static void EnterProcess(ProcessId process, string site)
        {
            // The counter is named after the enum member, as RenderProcess and RenderProcess/site.
            Add(process.ToString(), site, 1);
        }

        public static void LeaveProcess(ProcessId process, string site)
        {
            Add(process.ToString(), site, -1);
        }
    }
}
