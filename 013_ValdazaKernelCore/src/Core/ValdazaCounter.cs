/*
 * Counts object allocations by runtime class name and named events, and accumulates page-request
 * durations with running averages, for a diagnostic report. A counter can have a parent:
 * CreateObject, RemoveObject, DoGlobalEvent and AddPageRequest update this instance under a lock,
 * then repeat the call on the parent, so a chain of counters aggregates upward. The allocation and
 * event tables are created lazily on first use, and both are constructed with the instance's lock
 * object. CounterReport and Raz reset the per-period event counts, while cumulative event counts
 * and allocation balances keep running.
 */
namespace Valdaza.Kernel.Core.Core
{
    using System;
    using System.Collections;
    using System.Text;

    using Valdera.Kernel.Collections;
    using Valdera.Kernel.Core;

    using Valdaza.Kernel.Core.Resource;
    using Valdaza.Kernel.Core.CoreElements;


    [Serializable]
    public class ValdazaCounter
    {
        /// <summary>
        /// Keyed by the runtime class name (GetType().Name) of tracked objects, each value an
        /// ObjectCount; null until the first CreateObject.
        /// </summary>
        private UbiHashtable _allocObject;
        /// <summary>
        /// Keyed by event name, each value an EventCount; null until the first DoGlobalEvent.
        /// </summary>
        private UbiHashtable _eventCount;



        /// <summary>
        /// Sum of all request durations; the 10 and 100 variants hold sums for the current window
        /// of 10 or 100 requests, and AddPageRequest clears them when _requestCount reaches a
        /// multiple of the window size.
        /// </summary>
        private long _requestDuration = 0;
        private long _requestDuration10 = 0;
        private long _requestDuration100 = 0;
        private long _requestCount = 0;

        /// <summary>
        /// Returned by GetEventCount while no event has been recorded, so callers get zeros instead
        /// of null in that case.
        /// </summary>
        readonly private EventCount _emptyEventCount = new EventCount();

        /// <summary>
        /// Receives every create, remove, event and request call after this counter has handled it;
        /// null ends the chain.
        /// </summary>
        private ValdazaCounter _parentCounter = null;


        /// <summary>
        /// Locked by AddPageRequest and the request properties, and passed to both tables'
        /// constructors.
        /// </summary>
        private readonly UbiLock _lock = new UbiLock();

        public ValdazaCounter(ValdazaCounter counters)
        {
            _parentCounter = counters;
        }

        public void setParentCounter(ValdazaCounter counters)
        {
            _parentCounter = counters;
        }


        /// <summary>
        /// Per-event counter with two values: EventCountAcc counts since the last Raz, and
        /// EventCountCumul counts since creation and is never reset.
        /// </summary>
        [Serializable]
        public class EventCount
        {
            public EventCount()
            {
                this.EventCountAcc = 0;
                this.EventCountCumul = 0;
            }

            public void Inc()
            {
                this.EventCountAcc++;
                this.EventCountCumul++;
            }

            public void Raz()
            {
                this.EventCountAcc = 0;
            }

            public int EventCountAcc { get; private set; }
            public int EventCountCumul { get; private set; }
        }

        /// <summary>
        /// Current allocation balance for one class name; MajCount applies a signed delta, so the
        /// +1 and -1 from create and remove calls net out. Category is fixed at construction.
        /// </summary>
        [Serializable]
        public class ObjectCount
        {
            public ObjectCount(string category)
            {
                this.Category = category;
            }

            public void Inc()
            {
                this.ObjectCountAcc++;
            }
            public void Dec()
            {
                this.ObjectCountAcc--;
            }
            public void Raz()
            {
                this.ObjectCountAcc = 0;
            }

            public int ObjectCountAcc { get; private set; }
            public void MajCount(int val)
            {
                this.ObjectCountAcc += val;
            }
            public string Category { get; }
        }

        /// <summary>
        /// Appends the allocation table and then the event table, locking each while it is
        /// enumerated; a table that was never created is skipped.
        /// </summary>
        public void CounterReport(StringBuilder builder)
        {
            builder.Append("\n");

            if (_allocObject != null)
            {
                lock (_allocObject.SyncRoot)
                {
                    builder.Append("\n");
                    builder.Append("Element Allocation:\n");
                    builder.Append("-------------------\n");

                    builder.Append("\n");

                    foreach (string key in _allocObject.Keys)
                    {
                        ObjectCount o = (ObjectCount)_allocObject[key];
                        builder.Append("Element of type " + key + " ( " + o.Category + " ) : nb alloc : " + o.ObjectCountAcc + "\n");
                    }

                    builder.Append("\n");
                }
            }
            if (_eventCount != null)
            {
                lock (_eventCount.SyncRoot)
                {
                    builder.Append("\n");
                    builder.Append("Global Event count:\n");
                    builder.Append("--------------------\n");

                    builder.Append("\n");
                    foreach (string key in _eventCount.Keys)
                    {
                        EventCount e = (EventCount)_eventCount[key];

                        builder.Append("Event " + key + " : " + e.EventCountAcc + " / " + e.EventCountCumul + "\n");
                        // Printing is destructive: each event's period count is reset after it is
                        // written. Example: three events then a report prints 3 / 3; one more
                        // event then another report prints 1 / 4.
                        e.Raz();
                    }

                    builder.Append("\n");
                }
            }
        }

        /// <summary>
        /// Creates the entry on the first call for a class name, so the category recorded is the
        /// one from that call; later calls with another category only change the count. Callers
        /// already hold this lock, and the nested lock is re-entrant.
        /// </summary>
        private void _majCount(string category, string key, int val)
        {
            lock (_allocObject.SyncRoot)
            {
                ObjectCount o = (ObjectCount)_allocObject[key];
                if (o == null)
                {
                    o = new ObjectCount(category);
                    _allocObject[key] = o;
                }
                o.MajCount(val);
            }
        }

        /// <summary>
        /// Keeps an explicit category; for null it picks one from the object's type, testing
        /// ValdazaResource before ValdazaElement, so an object that is both is counted as a
        /// resource.
        /// </summary>
        private string _fillCategory(string category, object obj)
        {
            if (category == null)
            {
                // find category 
                if (obj is ValdazaResource)
                {
                    category = "ValdazaResource";
                }
                else if (obj is ValdazaElement)
                {
                    category = "ValdazaElement";
                }
                else
                {
                    category = "GlobalObject";
                }
            }

            return category;
        }

        public void CreateObject(object obj)
        {
            CreateObject(null, obj);
        }

        /// <summary>
        /// Adds one to the entry for obj's class name. The parent receives only obj, so it derives
        /// its own category through _fillCategory and does not see an explicit category passed
        /// here.
        /// </summary>
        public void CreateObject(string category, object obj)
        {
            if (_allocObject == null)
            {
                _allocObject = new UbiHashtable(_lock);
            }
            lock (_allocObject.SyncRoot)
            {
                string className = obj.GetType().Name;

                category = _fillCategory(category, obj);
                _majCount(category, className, +1);
            }

            if (_parentCounter != null)
                _parentCounter.CreateObject(obj);
        }

        public void RemoveObject(object obj)
        {
            RemoveObject(null, obj);
        }

        /// <summary>
        /// Precondition: CreateObject must have run on this counter, or the allocation table is
        /// null and an UbiException is thrown. Removing a class name that was never created leaves
        /// its entry at -1.
        /// </summary>
        public void RemoveObject(string category, object obj)
        {
            if (_allocObject == null)
            {
                throw (new UbiException("internal error"));
            }
            lock (_allocObject.SyncRoot)
            {
                string className = obj.GetType().Name;

                category = _fillCategory(category, obj);
                _majCount(category, className, -1);
            }
            if (_parentCounter != null)
            {
                _parentCounter.RemoveObject(obj);
            }
        }

        /// <summary>
        /// Every table access locks on SyncRoot, and locking on null throws, so this restores the
        /// sync object of any existing table whose SyncRoot is null.
        /// </summary>
        public void FixSyncRoot()
        {
            if (_eventCount != null && _eventCount.SyncRoot == null)
            {
                _eventCount.FixSyncRoot();
            }
            if (_allocObject != null && _allocObject.SyncRoot == null)
            {
                _allocObject.FixSyncRoot();
            }
        }

        /// <summary>
        /// Returns a clone of the allocation table taken under its lock, so callers can enumerate
        /// without holding the lock. Requires a prior CreateObject, since the table is created
        /// there.
        /// </summary>
        public Hashtable GetAllocation()
        {
            lock (_allocObject.SyncRoot)
            {
                Hashtable clonedTable = (Hashtable)_allocObject.Clone();
                return clonedTable;
            }
        }

        /// <summary>
        /// Same snapshot as GetAllocation, returned as an enumerator over class-name and
        /// ObjectCount pairs.
        /// </summary>
        public IDictionaryEnumerator GetAllocationEnumerator()
        {
            lock (_allocObject.SyncRoot)
            {
                Hashtable clonedTable = (Hashtable)_allocObject.Clone();
                return clonedTable.GetEnumerator();
            }
        }

        /// <summary>
        /// Snapshot enumerator over the ObjectCount values only.
        /// </summary>
        public IEnumerator GetAllocationValueEnumerator()
        {
            lock (_allocObject.SyncRoot)
            {
                Hashtable clonedTable = (Hashtable)_allocObject.Clone();
                return clonedTable.Values.GetEnumerator();
            }
        }


        //--------------------------------
        public static string EVT_LOAD_XML_FILE = "EVT_LOAD_XML_FILE";
        public static string EVT_LOAD_TEXT_FILE = "EVT_LOAD_TEXT_FILE";
        public static string EVT_PAGE_GENERATION = "EVT_PAGE_GENERATION";
        public static string EVT_REQUEST_PROCESSING = "EVT_REQUEST_PROCESSING";
        public static string EVT_CHECK_DYNIMAGE = "EVT_CHECK_DYNIMAGE";
        public static string EVT_CREATE_DYNIMAGE = "EVT_CREATE_DYNIMAGE";
        /// <summary>
        /// Each MASTER and SITE pair below holds the same string, so events raised under either
        /// name share one entry in the event table.
        /// </summary>
        public static string EVT_DO_COMPILE_ELEMENT_MASTER = "EVT_DO_COMPILE_ELEMENT";
        public static string EVT_DO_COMPILE_RESOURCE_MASTER = "EVT_DO_COMPILE_RESOURCE";
        public static string EVT_DO_COMPILE_EXP_CACHE_HIT_MASTER = "EVT_COMPILE_EXP_CACHE_HIT";
        public static string EVT_DO_COMPILE_EXP_CACHE_MISS_MASTER = "EVT_COMPILE_EXP_CACHE_MISS";
        public static string EVT_DO_COMPILE_ELEMENT_SITE = "EVT_DO_COMPILE_ELEMENT";
        public static string EVT_DO_COMPILE_RESOURCE_SITE = "EVT_DO_COMPILE_RESOURCE";
        public static string EVT_DO_COMPILE_EXP_CACHE_HIT_SITE = "EVT_COMPILE_EXP_CACHE_HIT";
        public static string EVT_DO_COMPILE_EXP_CACHE_MISS_SITE = "EVT_COMPILE_EXP_CACHE_MISS";

        /// <summary>
        /// Increments both counts for the named event, creating the entry on first use, then
        /// forwards the call to the parent.
        /// </summary>
        public void DoGlobalEvent(string eventName)
        {
            if (_eventCount == null)
            {
                _eventCount = new UbiHashtable(_lock);
            }
            lock (_eventCount.SyncRoot)
            {
                EventCount e = (EventCount)_eventCount[eventName];
                if (e == null)
                {
                    e = new EventCount();
                    _eventCount[eventName] = e;
                }
                e.Inc();
            }
            if (_parentCounter != null)
                _parentCounter.DoGlobalEvent(eventName);
        }

        /// <summary>
        /// Returns _emptyEventCount only when no event was ever recorded; once the table exists, an
        /// unknown name gives null.
        /// </summary>
        public EventCount GetEventCount(string keyName)
        {
            if (_eventCount == null)
            {
                return _emptyEventCount;
            }
            lock (_eventCount.SyncRoot)
            {
                return (EventCount)_eventCount[keyName];
            }
        }

        /// <summary>
        /// The window sums are cleared before adding whenever the count is a multiple of the window
        /// size. Example: after 10 requests, the 11th call clears _requestDuration10, adds its
        /// duration and makes the count 11, so the 10-window holds one request.
        /// </summary>
        public void AddPageRequest(long duration)
        {
            lock (this._lock)
            {

                if ((_requestCount % 10) == 0)
                {
                    _requestDuration10 = 0;
                }
                if ((_requestCount % 100) == 0)
                {
                    _requestDuration100 = 0;
                }
                _requestDuration += duration;
                _requestDuration10 += duration;
                _requestDuration100 += duration;
                _requestCount++;
            }
            if (_parentCounter != null)
                _parentCounter.AddPageRequest(duration);
        }

        public long NumberOfRequest
        {
            get { lock (_lock) return (_requestCount); }
        }

        public int AverageRequestDuration
        {
            get
            {
                lock (_lock)
                {
                    if (_requestCount == 0)
                    {
                        return (0);
                    }
                    // Integer division of the long total, truncated to int.
                    return ((int)(_requestDuration / _requestCount));
                }
            }
        }
        public int AverageLast10RequestDuration
        {
            get
            {
                lock (_lock)
                {
                    // The divisor is the number of requests in the current window; at an exact
                    // multiple of 10 the window counts as empty and 0 is returned. Example: count
                    // 13 with a window sum of 300 gives 300 / 3 = 100.
                    if ((_requestCount % 10) == 0)
                    {
                        return (0);
                    }
                    return ((int)(_requestDuration10 / (_requestCount % 10)));
                }
            }
        }
        public int AverageLast100RequestDuration
        {
            get
            {
                lock (_lock)
                {
                    // Same window rule with size 100: at count 250, _requestDuration100 is divided
                    // by 50.
                    if ((_requestCount % 100) == 0)
                    {
                        return (0);
                    }
                    return ((int)(_requestDuration100 / (_requestCount % 100)));
                }
            }
        }
        /// <summary>
        /// The clone keeps the same parent, so calls made on it also reach the original's parent
        /// chain. Both tables are copied through their Clone method, and the request totals are
        /// copied as values.
        /// </summary>
        public virtual Object Clone()
        {
            ValdazaCounter clone = new ValdazaCounter(_parentCounter);

            if (_eventCount != null)
            {
                clone._eventCount = (UbiHashtable)_eventCount.Clone();
            }
            if (_allocObject != null)
            {
                clone._allocObject = (UbiHashtable)_allocObject.Clone();
            }
            clone._requestCount = _requestCount;
            clone._requestDuration = _requestDuration;
            clone._requestDuration10 = _requestDuration10;
            clone._requestDuration100 = _requestDuration100;

            return (clone);
        }

        // call in the global sync 
        public void Raz()
        {
            // Clears only the period count of each event; cumulative event counts, allocation
            // balances and request totals stay unchanged.
            if (_eventCount == null)
                return;

            lock (_eventCount.SyncRoot)
            {
                foreach (Object o in _eventCount.Values)
                {
                    ((EventCount)o).Raz();
                }
            }
        }
    } // ValdazaCounter

} // Valdaza.Kernel.Core.Core
