/*
 * Holds process-wide timing counters for the cache, and a set of the factories and indices it
 * watches. A caller takes a checkpoint from StartMonitorSection and does the work. It then passes
 * the checkpoint, a counter and an item count to EndMonitorSection, which records the checkpoint's
 * elapsed milliseconds and the count on that counter.
 */
using System.Collections.Generic;
using Valdera.Kernel.Diagnostics.MonitorService;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Sql.MonitorService
{
    /// <summary>Times the cache's start and loads, and lists the factories and indices it watches.</summary>
    public sealed class SbfCacheMonitorService
    {
        public static readonly SbfCacheMonitorService Instance = new SbfCacheMonitorService();

        public readonly SbfMonitorCounter CacheInit = new SbfMonitorCounter();
        public readonly SbfMonitorCounter QueryMarkers = new SbfMonitorCounter();
        public readonly SbfMonitorCounter ResolveMarkers = new SbfMonitorCounter();
        public readonly SbfMonitorCounter SqlObjectLoad = new SbfMonitorCounter();

        /// <summary>
        /// A set, so registering the same factory or index twice keeps one entry; each add is done
        /// under a lock on it.
        /// </summary>
        private readonly HashSet<object> _registered = new HashSet<object>();

        public SbfMonitorCk StartMonitorSection()
        {
            return new SbfMonitorCk();
        }

        /// <summary>Adds count items to the counter, with the time elapsed since the checkpoint.</summary>
        public void EndMonitorSection(SbfMonitorCk checkpoint, SbfMonitorCounter counter, int count)
        {
            counter.AddStep(checkpoint.ElapsedMilliseconds, count);
        }

        public void RegisterFactory(UbiBaseObject.Factory factory)
        {
            lock (_registered)
            {
                _registered.Add(factory);
            }
        }

        public void RegisterIndex(UbiIndex index)
        {
            lock (_registered)
            {
                _registered.Add(index);
            }
        }
    }
}
