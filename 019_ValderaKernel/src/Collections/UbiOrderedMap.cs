using System.Collections;
using System.Collections.Generic;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Collections
{
    /// <summary>
    /// A map that keeps its entries in the order they were added: values are found by key or by
    /// position, and enumerated in that order. It does not change; a Builder makes one.
    /// </summary>
    public class UbiOrderedMap : IEnumerable
    {
        private readonly List<object> _keys;
        private readonly List<object> _values;
        private readonly Dictionary<object, int> _positions;

        private UbiOrderedMap(List<object> keys, List<object> values, Dictionary<object, int> positions)
        {
            _keys = keys;
            _values = values;
            _positions = positions;
        }

        public int Count
        {
            get { return _values.Count; }
        }

        /// <summary>
        /// The value at the position.
        /// </summary>
        public object this[int index]
        {
            get { return _values[index]; }
        }

        /// <summary>
        /// The value of the key, or null.
        /// </summary>
        public object Lookup(object key)
        {
            int index;
            return _positions.TryGetValue(key, out index) ? _values[index] : null;
        }

        /// <summary>
        /// Enumerates the values in order.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        /// <summary>
        /// Builds an ordered map: adding a key already there replaces its value in place. With a
        /// lock, every change and read is made under it.
        /// </summary>
        public class Builder : IEnumerable
        {
            private readonly object _syncRoot;
            private readonly List<object> _keys = new List<object>();
            private readonly List<object> _values = new List<object>();
            private readonly Dictionary<object, int> _positions = new Dictionary<object, int>();

            public Builder(UbiMap.Domain domain)
                : this(domain, new UbiLock())
            {
            }

            /// <summary>
            /// A builder of a map of the domain (its keys and values) whose changes and reads are
            /// made under the lock.
            /// </summary>
            public Builder(UbiMap.Domain domain, UbiLock syncRoot)
            {
                _syncRoot = syncRoot.SyncRoot;
            }

            public void Add(object key, object value)
            {
                lock (_syncRoot)
                {
                    int index;
                    if (_positions.TryGetValue(key, out index))
                    {
                        _values[index] = value;
                        return;
                    }
                    _positions[key] = _keys.Count;
                    _keys.Add(key);
                    _values.Add(value);
                }
            }

            /// <summary>
            /// Removes the key and its value; the later entries move up one position.
            /// </summary>
            public void Remove(object key)
            {
                lock (_syncRoot)
                {
                    int index;
                    if (!_positions.TryGetValue(key, out index))
                    {
                        return;
                    }
                    _keys.RemoveAt(index);
                    _values.RemoveAt(index);
                    _positions.Remove(key);
                    for (int i = index; i < _keys.Count; i++)
                    {
                        _positions[_keys[i]] = i;
                    }
                }
            }

            /// <summary>
            /// The value of the key, or null.
            /// </summary>
            public object Lookup(object key)
            {
                lock (_syncRoot)
                {
                    int index;
                    return _positions.TryGetValue(key, out index) ? _values[index] : null;
                }
            }

            public int Count
            {
                get
                {
                    lock (_syncRoot)
                    {
                        return _values.Count;
                    }
                }
            }

            /// <summary>
            /// The value at the position.
            /// </summary>
            public object this[int index]
            {
                get
                {
                    lock (_syncRoot)
                    {
                        return _values[index];
                    }
                }
            }

            /// <summary>
            /// The keys, in the order of the values.
            /// </summary>
            public IList Keys
            {
                get
                {
                    lock (_syncRoot)
                    {
                        return _keys.ToArray();
                    }
                }
            }

            /// <summary>
            /// An ordered map of the entries as they are now.
            /// </summary>
            public UbiOrderedMap Snapshot
            {
                get
                {
                    lock (_syncRoot)
                    {
                        return new UbiOrderedMap(new List<object>(_keys), new List<object>(_values), new Dictionary<object, int>(_positions));
                    }
                }
            }

            /// <summary>
            /// Enumerates a copy of the values, in order.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                lock (_syncRoot)
                {
                    return _values.ToArray().GetEnumerator();
                }
            }
        }
    }
}
