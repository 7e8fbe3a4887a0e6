/*
 * Extends ArrayList with a one-way freeze: SetReadOnly sets a flag, and every change method this
 * class overrides calls CheckWritable first, so a frozen list throws NotSupportedException and
 * stays unchanged. Reads still work. A shared frozen empty instance serves as the empty list and
 * empty enumerator.
 */
using System;
using System.Collections;

namespace Valdera.Kernel.Collections
{
    /// <summary>
    /// An ArrayList that can be frozen with SetReadOnly.
    /// </summary>
    [Serializable]
    public class UbiArrayList : ArrayList
    {
        /// <summary>
        /// Starts false; only SetReadOnly writes it, so a frozen list stays frozen.
        /// </summary>
        private bool _readOnly;

        /// <summary>
        /// A shared empty list; it is read only.
        /// </summary>
        public static readonly UbiArrayList EmptyArray = _makeEmpty();

        public static IEnumerator EmptyEnumerator
        {
            // Each read makes a new enumerator over the shared empty list, so its first MoveNext
            // returns false.
            get { return EmptyArray.GetEnumerator(); }
        }

        private static UbiArrayList _makeEmpty()
        {
            UbiArrayList empty = new UbiArrayList();
            // Frozen because every caller shares this one instance.
            empty.SetReadOnly();
            return empty;
        }

        /// <summary>
        /// The elements, as a new array.
        /// </summary>
        public object[] Array
        {
            get { return ToArray(); }
        }

        public override bool IsReadOnly
        {
            get { return _readOnly; }
        }

        /// <summary>
        /// From now on, any change to the list throws.
        /// </summary>
        public void SetReadOnly()
        {
            _readOnly = true;
        }

        private void CheckWritable()
        {
            // Checked before the base call, so nothing changes when this throws.
            if (_readOnly)
            {
                throw new NotSupportedException("The list is read only");
            }
        }

        public override object this[int index]
        {
            get { return base[index]; }
            set { CheckWritable(); base[index] = value; }
        }

        public override int Add(object value)
        {
            CheckWritable();
            return base.Add(value);
        }

        public override void AddRange(ICollection c)
        {
            CheckWritable();
            base.AddRange(c);
        }

        public override void Insert(int index, object value)
        {
            CheckWritable();
            base.Insert(index, value);
        }

        public override void Remove(object obj)
        {
            CheckWritable();
            base.Remove(obj);
        }

        public override void RemoveAt(int index)
        {
            CheckWritable();
            base.RemoveAt(index);
        }

        public override void Clear()
        {
            CheckWritable();
            base.Clear();
        }
    }
}
