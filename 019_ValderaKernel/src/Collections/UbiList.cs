using System;
using System.Collections;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Collections
{
    /// <summary>
    /// A collection of the objects of a class, typed by T, the interface they implement: the
    /// models' NewCollection make them, so the lists of a class keep its type. It is a list a
    /// grid can be bound to.
    /// </summary>
    public class UbiList<T> : UbiCollection, IList
    {
        /// <summary>
        /// An empty list of the values of T's domain.
        /// </summary>
        public UbiList()
            : base(UbiDomain.ForType(typeof(T)))
        {
        }

        public UbiList(UbiDomain elementDomain, object[] contents, UbiExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
            : base(elementDomain, contents, sortExpressions, sortBits, restrictingValues, readOnly)
        {
        }

        public new T this[int index]
        {
            get { return (T)base[index]; }
        }

        /// <summary>
        /// A list of the same objects that may be changed (a collection found in the cache is
        /// read only).
        /// </summary>
        public UbiList<T> MakeWriteable()
        {
            object[] contents = new object[Count];
            ((ICollection)this).CopyTo(contents, 0);
            return new UbiList<T>(ElementDomain, contents, null, 0, null, false);
        }

        #region IList

        object IList.this[int index]
        {
            get { return base[index]; }
            set { throw new NotSupportedException(); }
        }

        bool IList.IsReadOnly { get { return true; } }
        bool IList.IsFixedSize { get { return false; } }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return this; } }

        int IList.Add(object value)
        {
            Add(value);
            return Count - 1;
        }

        void IList.Clear() { throw new NotSupportedException(); }
        void IList.Insert(int index, object value) { throw new NotSupportedException(); }
        void IList.Remove(object value) { throw new NotSupportedException(); }
        void IList.RemoveAt(int index) { throw new NotSupportedException(); }

        bool IList.Contains(object value)
        {
            return ((IList)this).IndexOf(value) >= 0;
        }

        int IList.IndexOf(object value)
        {
            for (int i = 0; i < Count; i++)
            {
                if (Equals(base[i], value))
                {
                    return i;
                }
            }
            return -1;
        }

        void ICollection.CopyTo(Array array, int index)
        {
            for (int i = 0; i < Count; i++)
            {
                array.SetValue(base[i], index + i);
            }
        }

        #endregion

        /// <summary>
        /// The objects of the list for which the condition on the properties of their class, such
        /// as "Code = 'X'", is true.
        /// </summary>
        public UbiList<T> SuchThat(string condition)
        {
            using (SbfContext context = SbfContext.FromLazyScopeEvaluator())
            {
                return (UbiList<T>)SuchThat(context, UbiConditionParser.Parse((UbiBaseObject.Factory)ElementDomain, condition));
            }
        }
    }
}
