using System.Collections.Generic;
using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// The results of a cache's queries, by query key. Each result is held through a collection
    /// reference of its class map, so it lives as long as someone uses it and is dropped when its
    /// class changes.
    /// </summary>
    public class SbfQueryCache
    {
        private readonly UbiCache _cache;
        private readonly Dictionary<string, UbiCollectionReference> _results = new Dictionary<string, UbiCollectionReference>();

        public SbfQueryCache(UbiCache cache)
        {
            _cache = cache;
        }

        public void Clear()
        {
            lock (_results)
            {
                _results.Clear();
            }
        }

        public void Remove(string key)
        {
            lock (_results)
            {
                _results.Remove(key);
            }
        }

        /// <summary>
        /// The result kept for the key, or null.
        /// </summary>
        internal UbiCollection Get(string key)
        {
            UbiCollectionReference reference;
            lock (_results)
            {
                if (!_results.TryGetValue(key, out reference))
                {
                    return null;
                }
            }
            return reference.Collection;
        }

        /// <summary>
        /// Keeps a result of a query on the class map's class.
        /// </summary>
        internal void Add(UbiClassMap classMap, string key, UbiCollection result)
        {
            UbiCollectionReference reference = new UbiCollectionReference(classMap, key, result);
            lock (_results)
            {
                _results[key] = reference;
            }
            classMap.AddCollectionReference(reference);
            if (!_cache.IsReadOnly)
            {
                _cache.RegisterCollectionReference(reference);
            }
        }
    }
}
