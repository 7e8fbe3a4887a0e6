using System;
using System.Collections;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Collections
{
    /// <summary>
    /// A Hashtable that can be frozen with SetReadOnly, and whose SyncRoot is a given lock.
    /// </summary>
    [Serializable]
    public class UbiHashtable : Hashtable
    {
        // The lock is not serialized: a deserialized table gets a new one from FixSyncRoot.
        [NonSerialized]
        private object _syncRoot;
        private bool _readOnly;

        public UbiHashtable()
        {
            _syncRoot = new UbiLock();
        }

        /// <summary>
        /// The table is locked through the given lock, shared with its owner.
        /// </summary>
        public UbiHashtable(UbiLock syncRoot)
        {
            _syncRoot = syncRoot;
        }

        protected UbiHashtable(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }

        public override object SyncRoot
        {
            get { return _syncRoot; }
        }

        public void FixSyncRoot()
        {
            _syncRoot = new UbiLock();
        }

        public bool IsEmpty
        {
            get { return Count == 0; }
        }

        public override bool IsReadOnly
        {
            get { return _readOnly; }
        }

        /// <summary>
        /// From now on, any change to the table throws.
        /// </summary>
        public void SetReadOnly()
        {
            _readOnly = true;
        }

        private void CheckWritable()
        {
            if (_readOnly)
            {
                throw new NotSupportedException("The table is read only");
            }
        }

        public override object this[object key]
        {
            get { return base[key]; }
            set { CheckWritable(); base[key] = value; }
        }

        public override void Add(object key, object value)
        {
            CheckWritable();
            base.Add(key, value);
        }

        public override void Remove(object key)
        {
            CheckWritable();
            base.Remove(key);
        }

        public override void Clear()
        {
            CheckWritable();
            base.Clear();
        }

        /// <summary>
        /// A writable copy with its own lock.
        /// </summary>
        public override object Clone()
        {
            UbiHashtable copy = new UbiHashtable();
            foreach (DictionaryEntry entry in this)
            {
                copy.Add(entry.Key, entry.Value);
            }
            return copy;
        }
    }
}
