using System;
using System.Collections.Generic;
using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// A weak handle on a collection of a class map's objects (a query result, under QueryKey).
    /// It is invalidated when the class changes, after which Collection is null. Equality is
    /// identity, so references can be dictionary keys.
    /// </summary>
    public class UbiCollectionReference
    {
        private readonly UbiClassMap _classMap;
        private readonly string _queryKey;
        private WeakReference _collection;

        public UbiCollectionReference(UbiClassMap classMap, string queryKey, UbiCollection collection)
        {
            _classMap = classMap;
            _queryKey = queryKey;
            _collection = new WeakReference(collection);
        }

        /// <summary>
        /// The key of the collection in the query cache; null when it is not a query result.
        /// </summary>
        public string QueryKey
        {
            get { return _queryKey; }
        }

        /// <summary>
        /// The collection, or null once invalidated or collected.
        /// </summary>
        public UbiCollection Collection
        {
            get
            {
                WeakReference collection = _collection;
                return collection == null ? null : (UbiCollection)collection.Target;
            }
        }

        public void Invalidate()
        {
            _collection = null;
        }

        /// <summary>
        /// Invalidates the references, except those of the spared class map (which may be null).
        /// </summary>
        public static void InvalidateCollectionReferences(ICollection<UbiCollectionReference> references, UbiClassMap sparedClassMap)
        {
            foreach (UbiCollectionReference reference in references)
            {
                if (reference._classMap != sparedClassMap)
                {
                    reference.Invalidate();
                }
            }
        }
    }
}
