using System;
using System.Collections.Generic;
using System.Text;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// The lookups of one index of a class map: the objects found for each key (the values of the
    /// index's first properties), held weakly. A key is answered from the whole table when it is
    /// in memory, else read from the database once and kept while it is used.
    /// </summary>
    public class UbiIndexMap
    {
        private readonly UbiClassMap _classMap;
        private readonly UbiIndex _index;
        private readonly Dictionary<string, WeakReference> _results = new Dictionary<string, WeakReference>();

        internal UbiIndexMap(UbiClassMap classMap, UbiIndex index)
        {
            _classMap = classMap;
            _index = index;
        }

        /// <summary>
        /// The first object at the position of the values, or null.
        /// </summary>
        public UbiBaseObject BizlogLookupObject(UbiBaseObject.PositionEnum position, object[] values, bool disablePredictiveFeature)
        {
            UbiCollection result = Lookup(position, values, 1, disablePredictiveFeature, false);
            return result.Count == 0 ? null : (UbiBaseObject)result[0];
        }

        /// <summary>
        /// At most max objects (all for a negative max) at the position of the values.
        /// </summary>
        public UbiCollection BizlogLookupObjects(UbiBaseObject.PositionEnum position, object[] values, int max)
        {
            return Lookup(position, values, max, false, false);
        }

        /// <summary>
        /// The objects of the context's ValuesForIndex. With bypassHistory, the database is read
        /// again instead of the memory.
        /// </summary>
        public UbiCollection BizlogLookupObjects(SbfContext context, bool bypassHistory)
        {
            object[] values = context.QueryContext.ValuesForIndex ?? new object[0];
            return Lookup(UbiBaseObject.PositionEnum.Equal, values, -1, false, bypassHistory);
        }

        /// <summary>
        /// Positions other than Equal are always read from the database. The predictive feature
        /// reads the whole table of a small class that can have a factory patcher at the first
        /// lookup, so that the next ones need no database.
        /// </summary>
        private UbiCollection Lookup(UbiBaseObject.PositionEnum position, object[] values, int max, bool disablePredictiveFeature, bool bypassMemory)
        {
            UbiCache cache = _classMap.Cache;
            long generation = _classMap.Generation;
            if (position != UbiBaseObject.PositionEnum.Equal)
            {
                UbiCache.IncrementCollectionDbLoadCount();
                return _classMap.PatchCollection(SbfSqlBuilder.QueryDatabase(cache, false, _index, position, values, max), generation);
            }

            string key = MakeKey(values);
            UbiCollection result = null;
            bool reload = false;
            using (new SbfLocker(_classMap.DbSyncRoot, false))
            {
                WeakReference reference;
                if (_results.TryGetValue(key, out reference))
                {
                    result = bypassMemory ? null : (UbiCollection)reference.Target;
                    reload = result == null;
                }
            }
            if (result != null)
            {
                UbiCache.IncrementCollectionCacheHitCount();
                return Limit(result, max);
            }

            if (!bypassMemory && _classMap.AllInstances == null && !disablePredictiveFeature && _classMap.Factory.CanHaveFactoryPatcher
                && _classMap.RowCount <= SbfCacheConfigContainer.MaxRecordForDirectRequest)
            {
                _classMap.LoadAll();
            }
            UbiCollection all = _classMap.AllInstances;
            if (!bypassMemory && all != null)
            {
                result = Select(all, values);
            }
            else
            {
                using (SbfContext context = SbfContext.FromMainManager(cache.MainManager))
                {
                    result = SbfSqlBuilder.QueryDatabase(context.QueryContext.SetMainFactory(_classMap.Factory).SetIndexToQuery(_index)
                        .SetValuesForIndex(values).SetQueryTarget(SbfQueryContext.QueryTargetEnum.Database).SetUseDistributedCache(cache.UseDistributedCache));
                }
                if (reload)
                {
                    UbiCache.IncrementCollectionDbReloadCount();
                }
                else
                {
                    UbiCache.IncrementCollectionDbLoadCount();
                }
                result = _classMap.PatchCollection(result, generation);
            }

            int sortBits = _index.UseAscendingSortOrder ? 0 : -1;
            result = result.Sorted(_index.Expressions, sortBits);
            result.SetIndexInfo(_index, _index.Expressions, sortBits, values);
            using (new SbfLocker(_classMap.DbSyncRoot, false))
            {
                if (generation == _classMap.Generation)
                {
                    _results[key] = new WeakReference(result);
                }
            }
            return Limit(result, max);
        }

        /// <summary>
        /// The objects whose first index properties have the values.
        /// </summary>
        private UbiCollection Select(UbiCollection all, object[] values)
        {
            UbiProperty[] properties = _index.Properties;
            List<object> selected = new List<object>();
            foreach (UbiBaseObject obj in all)
            {
                bool matches = true;
                for (int i = 0; i < values.Length && matches; i++)
                {
                    matches = UbiExpression.CompareValues(obj.GetPropertyValue(properties[i]), values[i]) == 0;
                }
                if (matches)
                {
                    selected.Add(obj);
                }
            }
            return all.Derive(selected.ToArray(), null, 0);
        }

        private static UbiCollection Limit(UbiCollection result, int max)
        {
            return max < 0 || result.Count <= max ? result : result.ExtractRange(0, max);
        }

        internal void Clear()
        {
            _results.Clear();
        }

        internal void PurgeDeadReferences()
        {
            List<string> deadKeys = new List<string>();
            foreach (KeyValuePair<string, WeakReference> entry in _results)
            {
                if (!entry.Value.IsAlive)
                {
                    deadKeys.Add(entry.Key);
                }
            }
            foreach (string key in deadKeys)
            {
                _results.Remove(key);
            }
        }

        /// <summary>
        /// The text key of a list of values; values of different types but the same text, such
        /// as 1 and 1L, give the same key.
        /// </summary>
        internal static string MakeKey(object[] values)
        {
            StringBuilder sb = new StringBuilder();
            foreach (object value in values)
            {
                sb.Append(value == null ? "\u0000" : value.ToString()).Append('\u0001');
            }
            return sb.ToString();
        }
    }
}
