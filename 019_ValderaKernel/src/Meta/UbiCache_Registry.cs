/*
 * Reports whether the cache is active and purges dead references: the purge locks every class map
 * in sorted order, then the memory lock, lets each map drop its dead entries, and finally removes
 * the queued collection references from the registration table.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Diagnostics.MonitorService;
using Valdera.Kernel.Xml;
using Valdera.Kernel.Remoting;
using Valdera.Kernel.Meta.AppFabric;

namespace Valdera.Kernel.Meta
{
    /// <see cref="UbiCache"/>: partial class defintion
    public partial class UbiCache
    {
        #region Domain registry
        /// <summary>
        /// True from the first GetClassMap until a full invalidation clears the last access date.
        /// </summary>
        public bool IsActive
        {
            get { return _lastAccessDate.HasValue; }
        }

        /// <summary>
        /// Nested locking as in invalidation: one DbSyncRoot per recursion level; the purge itself
        /// runs when lockIndex reaches the count, under the memory lock as well.
        /// </summary>
        int SyncPurgeDeadReferences(List<UbiClassMap> classMaps, int lockIndex)
        {
            int purgedCount = 0;
            if (lockIndex < classMaps.Count)
            {
                // Lock one .. Recurse
                using (new SbfLocker(classMaps[lockIndex].DbSyncRoot, false))
                {
                    purgedCount = SyncPurgeDeadReferences(classMaps, lockIndex + 1);
                }
                return purgedCount;
            }


            using (new SbfLocker(MemorySyncRoot, true))
            {
                if (SbfCacheConfigContainer.CachePurgeReport)
                {
                    UbiLog.Info(UbiLog.LogDomains.Memory, "CACHE_PURGE", "Purge cache process prefix=" + this.ConnectionInfo.TablePrefix);
                }

                foreach (UbiClassMap map in _classMaps.Values)
                {
                    purgedCount += map.PurgeDeadReferences();
                }
                // Counted before the queue lock is taken, so the logs show the size seen at that
                // moment.
                int colRefToUnregisterCount = _collectionReferencesToUnregister.Count;

                System.DateTime start = System.DateTime.Now;
                if (SbfCacheConfigContainer.CachePurgeReport)
                {
                    UbiLog.Info(UbiLog.LogDomains.Memory, "CACHE_PURGE", "Purge cache start prefix=" + this.ConnectionInfo.TablePrefix + ", purged=" + purgedCount + ", colRefToUnregister=" + colRefToUnregisterCount);
                }

                // nobody will reenter this lock outside this method,
                // because we know all classmaps are lock there.
                // So, there is not race condition or deadlock.
                lock (_collectionReferencesToUnregister)
                {
                    if (SbfCacheConfigContainer.CachePurgeReport)
                    {
                        UbiLog.Info(UbiLog.LogDomains.Memory, "CACHE_PURGE", "Purge cache after lock prefix=" + this.ConnectionInfo.TablePrefix + ", purged=" + purgedCount + ", colRefToUnregister=" + colRefToUnregisterCount);
                    }
                    // Each queued reference is removed from the registration table, then the queue
                    // is emptied.
                    if (_collectionReferencesToUnregister.Count > 0)
                    {
                        foreach (UbiCollectionReference collectionReference in _collectionReferencesToUnregister)
                        {
                            _collectionReferences.Remove(collectionReference);
                        }
                        _collectionReferencesToUnregister.Clear();
                    }
                }
                System.DateTime end = System.DateTime.Now;
                if (SbfCacheConfigContainer.CachePurgeReport)
                {
                    UbiLog.Info(UbiLog.LogDomains.Memory, "CACHE_PURGE", "Purge cache end prefix=" + this.ConnectionInfo.TablePrefix + ", purged=" + purgedCount + ", colRefToUnregister=" + colRefToUnregisterCount + ",delay=" + (end - start));
                }
            }
            return purgedCount;
        }

        /// <summary>
        /// Sorts a copy of the maps so locks are taken in the same order as
        /// InitializeChangeTracker; the purged count is added to this cache's total.
        /// </summary>
        internal int PurgeDeadReferences()
        {
            List<UbiClassMap> classMaps = new List<UbiClassMap>(_classMaps.Values);
            classMaps.Sort();
            int count = SyncPurgeDeadReferences(classMaps, 0);
            _purgedObjectsCount += count;
            return count;
        }

	    #endregion

        #region Cache registry
    	#endregion

        #region Statistics

    	#endregion
    }
}
