using System;
using System.Collections.Generic;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta.AppFabric;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// A cache's memory of one class: its instances by primary key (held weakly, so unused ones
    /// are collected and purged), the maps of its indices, the results kept for it and, for a
    /// small class, its whole table. DbSyncRoot is the class's lock; with a distributed cache it is
    /// also taken across servers, and changes are published there so that other servers drop their
    /// memory of the class. Class maps sort by class name, the order in which they are locked.
    /// </summary>
    public class UbiClassMap : IComparable, ISbfAppFabricLockable
    {
        private readonly UbiCache _cache;
        private readonly UbiBaseObject.Factory _factory;
        private readonly UbiLock _dbSyncRoot;
        private readonly Dictionary<string, WeakReference> _instances = new Dictionary<string, WeakReference>();
        private readonly Dictionary<UbiIndex, UbiIndexMap> _indexMaps = new Dictionary<UbiIndex, UbiIndexMap>();
        private readonly Dictionary<string, UbiBaseObject> _deletedObjects = new Dictionary<string, UbiBaseObject>();
        private readonly List<UbiCollectionReference> _collectionReferences = new List<UbiCollectionReference>();
        private readonly List<UbiSequenceObject> _sequences = new List<UbiSequenceObject>();
        private UbiCollection _allInstances;
        private int _rowCount = -1;
        private long _generation;
        private UbiClassChangeTracker _changeTracker;
        private object _distributedVersion;
        private long _distributedTick;
        private System.DateTime _lastDistributedRead;

        public UbiClassMap(UbiCache cache, UbiBaseObject.Factory factory)
        {
            _cache = cache;
            _factory = factory;
            _dbSyncRoot = new UbiLock(this, "ClassMap(" + cache.Name + "." + factory.Name + ")");
        }

        public UbiBaseObject.Factory Factory
        {
            get { return _factory; }
        }

        internal UbiCache Cache
        {
            get { return _cache; }
        }

        public UbiLock DbSyncRoot
        {
            get { return _dbSyncRoot; }
        }

        /// <summary>
        /// Changes at each invalidation: a load started before one must not be kept.
        /// </summary>
        internal long Generation
        {
            get { return _generation; }
        }

        public int CompareTo(object obj)
        {
            return String.CompareOrdinal(_factory.Name, ((UbiClassMap)obj)._factory.Name);
        }

        #region Contents

        public int CachedInstanceCount
        {
            get { return _instances.Count; }
        }

        /// <summary>
        /// The number of rows of the class; counted in the database once, then kept until the
        /// class changes or the statistics are reset.
        /// </summary>
        public int RowCount
        {
            get
            {
                if (_rowCount < 0)
                {
                    _rowCount = _cache.GetSelectCount(_factory, null);
                }
                return _rowCount;
            }
        }

        /// <summary>
        /// True while the whole table is in memory, so that queries on the class can be answered
        /// without the database.
        /// </summary>
        public bool UseFactoryPatcher
        {
            get { return _allInstances != null; }
        }

        /// <summary>
        /// All the instances when the whole table is in memory, else null.
        /// </summary>
        internal UbiCollection AllInstances
        {
            get { return _allInstances; }
        }

        public UbiIndexMap GetIndexMap(UbiIndex index)
        {
            using (new SbfLocker(_dbSyncRoot, false))
            {
                UbiIndexMap indexMap;
                if (!_indexMaps.TryGetValue(index, out indexMap))
                {
                    indexMap = new UbiIndexMap(this, index);
                    _indexMaps[index] = indexMap;
                }
                return indexMap;
            }
        }

        public void AddSequence(UbiSequenceObject seq)
        {
            using (new SbfLocker(_dbSyncRoot, false))
            {
                _sequences.Add(seq);
            }
        }

        /// <summary>
        /// The sequences that number the class's instances.
        /// </summary>
        internal IList<UbiSequenceObject> Sequences
        {
            get { return _sequences; }
        }

        /// <summary>
        /// The instance deleted under the primary key (one value, or an array for a compound key),
        /// while the class has not changed since; else null.
        /// </summary>
        public UbiBaseObject BizlogGetDeletedObj(object key)
        {
            object[] values = key as object[] ?? new object[] { key };
            using (new SbfLocker(_dbSyncRoot, false))
            {
                UbiBaseObject deleted;
                _deletedObjects.TryGetValue(UbiIndexMap.MakeKey(values), out deleted);
                return deleted;
            }
        }

        /// <summary>
        /// Keeps a deleted instance for BizlogGetDeletedObj and forgets it as a live one.
        /// </summary>
        internal void AddDeletedObject(UbiBaseObject obj)
        {
            string key = GetPrimaryKey(obj);
            using (new SbfLocker(_dbSyncRoot, false))
            {
                _instances.Remove(key);
                _deletedObjects[key] = obj;
            }
        }

        /// <summary>
        /// Reads the whole table into memory, unless the class changes meanwhile.
        /// </summary>
        internal void LoadAll()
        {
            long generation = _generation;
            UbiCollection all;
            using (SbfContext context = SbfContext.FromMainManager(_cache.MainManager))
            {
                all = SbfSqlBuilder.QueryDatabase(context.QueryContext.SetMainFactory(_factory)
                    .SetQueryTarget(SbfQueryContext.QueryTargetEnum.Database).SetUseDistributedCache(_cache.UseDistributedCache));
            }
            UbiCache.IncrementCollectionDbLoadCount();
            all = PatchCollection(all, generation);
            using (new SbfLocker(_dbSyncRoot, false))
            {
                if (generation == _generation)
                {
                    _allInstances = all;
                    _rowCount = all.Count;
                }
            }
        }

        /// <summary>
        /// The loaded objects with each replaced by the instance of the same primary key already
        /// in memory, the others being kept as the instances of their rows; nothing is kept when
        /// the class changed since the load began (generation).
        /// </summary>
        internal UbiCollection PatchCollection(UbiCollection loaded, long generation)
        {
            object[] contents = new object[loaded.Count];
            using (new SbfLocker(_dbSyncRoot, false))
            {
                for (int i = 0; i < contents.Length; i++)
                {
                    UbiBaseObject obj = (UbiBaseObject)loaded[i];
                    contents[i] = obj;
                    if (generation != _generation)
                    {
                        continue;
                    }
                    string key = GetPrimaryKey(obj);
                    WeakReference reference;
                    object existing = _instances.TryGetValue(key, out reference) ? reference.Target : null;
                    if (existing != null)
                    {
                        contents[i] = existing;
                    }
                    else
                    {
                        _instances[key] = new WeakReference(obj);
                    }
                }
            }
            return loaded.Derive(contents, null, 0);
        }

        private string GetPrimaryKey(UbiBaseObject obj)
        {
            UbiProperty[] properties = _factory.PrimaryKey.Properties;
            object[] values = new object[properties.Length];
            for (int i = 0; i < properties.Length; i++)
            {
                values[i] = obj.GetPropertyValue(properties[i]);
            }
            return UbiIndexMap.MakeKey(values);
        }

        internal void AddCollectionReference(UbiCollectionReference reference)
        {
            using (new SbfLocker(_dbSyncRoot, false))
            {
                _collectionReferences.Add(reference);
            }
        }

        #endregion

        #region Invalidation

        /// <summary>
        /// Forgets everything held for the class, records the change at the tick and, with a
        /// distributed cache, publishes it to the other servers.
        /// </summary>
        public void InvalidateAll(long tick)
        {
            using (new SbfLocker(_dbSyncRoot, false))
            {
                Clear();
                if (_changeTracker != null)
                {
                    using (new SbfLocker(_cache.MemorySyncRoot, false))
                    {
                        _changeTracker.Changed(_cache.ChangeTrackerHead, tick);
                    }
                }
                if (_cache.UseDistributedCache)
                {
                    _distributedTick = tick;
                    _distributedVersion = SbfAppFabricHelper.Driver.Put(DistributedRegionName, DistributedKey,
                        new DistributedInfo(tick), "UbiClassMap.InvalidateAll");
                }
            }
        }

        private void Clear()
        {
            _generation++;
            _instances.Clear();
            _deletedObjects.Clear();
            _allInstances = null;
            _rowCount = -1;
            foreach (UbiIndexMap indexMap in _indexMaps.Values)
            {
                indexMap.Clear();
            }
            foreach (UbiCollectionReference reference in _collectionReferences)
            {
                reference.Invalidate();
                _cache.UnregisterCollectionReference(reference);
            }
            _collectionReferences.Clear();
        }

        /// <summary>
        /// Forgets the instances, results and references that are no longer used; returns the
        /// number of instances forgotten.
        /// </summary>
        public int PurgeDeadReferences()
        {
            using (new SbfLocker(_dbSyncRoot, false))
            {
                List<string> deadKeys = new List<string>();
                foreach (KeyValuePair<string, WeakReference> entry in _instances)
                {
                    if (!entry.Value.IsAlive)
                    {
                        deadKeys.Add(entry.Key);
                    }
                }
                foreach (string key in deadKeys)
                {
                    _instances.Remove(key);
                }
                foreach (UbiIndexMap indexMap in _indexMaps.Values)
                {
                    indexMap.PurgeDeadReferences();
                }
                List<UbiCollectionReference> deadReferences = _collectionReferences.FindAll(reference => reference.Collection == null);
                foreach (UbiCollectionReference reference in deadReferences)
                {
                    _collectionReferences.Remove(reference);
                    _cache.UnregisterCollectionReference(reference);
                }
                return deadKeys.Count;
            }
        }

        /// <summary>
        /// Forgets the row count, which is counted again when next needed.
        /// </summary>
        public void ResetStats()
        {
            _rowCount = -1;
        }

        /// <summary>
        /// Joins the cache's change tracking; called once, with the cache's tracker list made.
        /// </summary>
        public void InitializeChangeTracker()
        {
            using (new SbfLocker(_cache.MemorySyncRoot, false))
            {
                _changeTracker = new UbiClassChangeTracker(_factory.Name);
                _changeTracker.AppendTo(_cache.ChangeTrackerHead);
            }
        }

        #endregion

        #region Distributed cache

        /// <summary>
        /// What the distributed cache holds for a class: the tick of its last change.
        /// </summary>
        [Serializable]
        public class DistributedInfo : ISbfAppFabricSerializationInfo
        {
            public long LastCommitTick;

            internal DistributedInfo(long lastCommitTick)
            {
                LastCommitTick = lastCommitTick;
            }
        }

        /// <summary>
        /// The next read of the distributed cache is a full one.
        /// </summary>
        public void ResetDistributedInfos()
        {
            _distributedVersion = null;
        }

        /// <summary>
        /// Drops the memory of the class when another server published a change of it. The
        /// distributed cache is read at most once per resynchronization period, unless forced.
        /// </summary>
        public void PatchFromDistributedCacheIfNeeded(bool forceResynchronization)
        {
            using (new SbfLocker(_dbSyncRoot, false))
            {
                System.DateTime now = System.DateTime.UtcNow;
                if (!forceResynchronization && _distributedVersion != null
                    && (now - _lastDistributedRead).TotalMilliseconds < SbfAppFabricHelper.Driver.CacheResynchronizationPeriodInMillis)
                {
                    return;
                }
                _lastDistributedRead = now;
                DistributedInfo info;
                if (_distributedVersion == null)
                {
                    info = SbfAppFabricHelper.Driver.Get<DistributedInfo>(DistributedRegionName, DistributedKey,
                        out _distributedVersion, "UbiClassMap.PatchFromDistributedCacheIfNeeded (first sync)");
                }
                else
                {
                    info = SbfAppFabricHelper.Driver.GetIfNewer<DistributedInfo>(DistributedRegionName, DistributedKey,
                        ref _distributedVersion, "UbiClassMap.PatchFromDistributedCacheIfNeeded");
                }
                if (info != null && info.LastCommitTick != _distributedTick)
                {
                    Clear();
                    _distributedTick = info.LastCommitTick;
                }
            }
        }

        public bool UseDistributedCache
        {
            get { return _cache.UseDistributedCache; }
        }

        public string DistributedKey
        {
            get { return _cache.DistributedKey + "." + _factory.Name; }
        }

        public string DistributedRegionName
        {
            get { return _cache.DistributedRegionName; }
        }

        public bool ShouldBeDistributed
        {
            get { return true; }
        }

        public string LockCacheName
        {
            get { return _cache.Name; }
        }

        public string LockDistributedKey
        {
            get { return DistributedKey; }
        }

        public bool ShouldSetDistributedLock
        {
            get { return true; }
        }

        /// <summary>
        /// The holder of the lock works on the latest state of the class.
        /// </summary>
        public void OnDistributedLockAcquired()
        {
            PatchFromDistributedCacheIfNeeded(true);
        }

        #endregion
    }
}
