/*
 * Turns a list of objects into rows that a WinForms grid can bind to. SetDataSource builds one
 * BrataniaGridRow per object and stores each row twice: in _innerList, under a string made from
 * its key, and in _rows, which the read-only IList members expose to the grid. GetItemProperties
 * builds one FieldDescriptor per column and caches the set until AddComputedField clears it. Each
 * descriptor reads through the row's GetField, or through CreateSubList for a list-typed property.
 * Subclasses supply GetIndexNames, FindObject and CreateSubList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Valdera.Kernel.Meta;

namespace Bratania.Shell.Winform
{
    /// <summary>
    /// Computes the value of a field that the row's object doesn't hold (an icon index, a login...).
    /// </summary>
    public delegate object ComputeBrataniaGridPropertyValueDelegate(BrataniaGridRow row, string name);

    /// <summary>
    /// Bindable list of grid rows over objects of one type: each row is keyed by the values of
    /// GetIndexNames and finds its object again through FindObject. The grid sees the public
    /// properties of the row type plus the computed fields; a list property opens a sub-list
    /// (CreateSubList) for hierarchical grids.
    /// </summary>
    public abstract class BrataniaGridDataSource : IList, ITypedList
    {
        protected UbiManager _manager;
        /// <summary>Rows by the hash of their key; a second row with the same key throws.</summary>
        protected Hashtable _innerList = new Hashtable();

        private readonly Type _rowObjectType;
        /// <summary>
        /// Maps each field name to its declared type and its delegate. The type becomes the
        /// column's PropertyType in GetItemProperties, and the delegate is what ComputeField calls.
        /// </summary>
        private readonly Dictionary<string, KeyValuePair<Type, ComputeBrataniaGridPropertyValueDelegate>> _computedFields = new Dictionary<string, KeyValuePair<Type, ComputeBrataniaGridPropertyValueDelegate>>();
        /// <summary>
        /// Starts as an empty ArrayList, so Count is 0 and enumeration yields nothing before
        /// SetDataSource runs.
        /// </summary>
        private IList _rows = new ArrayList();
        /// <summary>
        /// Cached column set. Null means the next GetItemProperties call rebuilds it.
        /// </summary>
        private PropertyDescriptorCollection _properties;

        protected BrataniaGridDataSource(Type rowObjectType, UbiManager manager)
        {
            _rowObjectType = rowObjectType;
            _manager = manager;
        }

        public UbiManager UbiManager
        {
            get { return _manager; }
        }

        public Type RowObjectType
        {
            get { return _rowObjectType; }
        }

        /// <summary>
        /// The rows shown (a list of BrataniaGridRow).
        /// </summary>
        public object DataSource
        {
            get { return _rows; }
            // Casts the value, so anything that is not an IList throws InvalidCastException.
            // _innerList is left as it is.
            set { _rows = (IList)value; }
        }

        public string DataMember { get; set; }

        public void AddComputedField(string name, Type type, ComputeBrataniaGridPropertyValueDelegate compute)
        {
            // Assigning through the indexer replaces a field that has the same name instead of
            // throwing.
            _computedFields[name] = new KeyValuePair<Type, ComputeBrataniaGridPropertyValueDelegate>(type, compute);
            // Dropping the cache makes the next GetItemProperties include the new column.
            // Descriptor collections already handed out stay as they were.
            _properties = null;
        }

        public bool IsComputedField(string name)
        {
            return _computedFields.ContainsKey(name);
        }

        public object ComputeField(BrataniaGridRow row, string name)
        {
            // Throws KeyNotFoundException for a name that was never added, so callers check
            // IsComputedField first, as BrataniaGridRow.GetField does.
            return _computedFields[name].Value(row, name);
        }

        public object GetHashKey(object[] key)
        {
            // Joins the string form of each key part with U+0001 and turns null into the empty
            // string. For example, the key {42, "A"} becomes "42" + U+0001 + "A".
            return string.Join("\u0001", Array.ConvertAll(key, k => k == null ? string.Empty : k.ToString()));
        }

        /// <summary>
        /// The key of an object: the values of its properties named by GetIndexNames.
        /// </summary>
        public virtual object[] GetIndexValue(object o)
        {
            BrataniaGridRow row = o as BrataniaGridRow;
            // A row already carries its key, so it is returned without reflection.
            if (row != null)
            {
                return row.Key;
            }
            string[] names = GetIndexNames();
            object[] key = new object[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                // Type.GetProperty returns null for a name with no such public property, so that
                // name makes this line throw NullReferenceException.
                key[i] = _rowObjectType.GetProperty(names[i]).GetValue(o, null);
            }
            return key;
        }

        /// <summary>
        /// Virtual so that a subclass can return a derived row type. SetDataSource builds every row
        /// through this method.
        /// </summary>
        protected virtual BrataniaGridRow CreateRow(object[] key)
        {
            return new BrataniaGridRow(this, key);
        }

        public abstract BrataniaGridDataSource CreateSubList(BrataniaGridRow row, PropertyInfo pi);

        public abstract string[] GetIndexNames();

        public abstract object FindObject(object[] key);

        /// <summary>
        /// Shows one row per object of the list, each holding its object.
        /// </summary>
        public void SetDataSource(IList list)
        {
            // Lookup entries from the previous load are dropped before the new rows are built.
            _innerList.Clear();
            ArrayList rows = new ArrayList();
            foreach (object o in list)
            {
                object[] key = GetIndexValue(o);
                BrataniaGridRow row = CreateRow(key);
                // Setting Data means the row's UnderlyingObject returns this object without
                // calling FindObject.
                row.Data = o;
                // If this Add throws, DataSource is never reassigned: the grid keeps its previous
                // rows, while _innerList holds only the rows added so far.
                _innerList.Add(GetHashKey(key), row);
                rows.Add(row);
            }
            // The shown rows are replaced in one step, after every row has been built.
            DataSource = rows;
            DataMember = null;
        }

        #region ITypedList

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            // The name is always the simple name of the row type; listAccessors is ignored.
            return _rowObjectType.Name;
        }

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            if (_properties == null)
            {
                List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
                foreach (PropertyInfo pi in _rowObjectType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    // Indexers are skipped, and so is any property whose name is also a computed
                    // field, so the computed field takes that column.
                    if (pi.GetIndexParameters().Length == 0 && !_computedFields.ContainsKey(pi.Name))
                    {
                        // A property whose type implements IList, such as List<T>, is declared
                        // with type BrataniaGridDataSource. FieldDescriptor.GetValue tests for
                        // that type to return a sub-list instead of the value.
                        properties.Add(new FieldDescriptor(pi.Name, typeof(IList).IsAssignableFrom(pi.PropertyType) ? typeof(BrataniaGridDataSource) : pi.PropertyType, pi));
                    }
                }
                foreach (KeyValuePair<string, KeyValuePair<Type, ComputeBrataniaGridPropertyValueDelegate>> field in _computedFields)
                {
                    // Computed fields pass no PropertyInfo, which makes their descriptors
                    // read-only.
                    properties.Add(new FieldDescriptor(field.Key, field.Value.Key, null));
                }
                _properties = new PropertyDescriptorCollection(properties.ToArray());
            }
            return _properties;
        }

        /// <summary>
        /// A field of the rows: GetField, or the sub-list of a list property.
        /// </summary>
        private sealed class FieldDescriptor : PropertyDescriptor
        {
            private readonly Type _type;
            private readonly PropertyInfo _pi;

            internal FieldDescriptor(string name, Type type, PropertyInfo pi)
                : base(name, null)
            {
                _type = type;
                _pi = pi;
            }

            public override Type ComponentType { get { return typeof(BrataniaGridRow); } }
            /// <summary>
            /// Read-only for a computed field, which has no PropertyInfo, and for a property
            /// without a setter.
            /// </summary>
            public override bool IsReadOnly { get { return _pi == null || !_pi.CanWrite; } }
            public override Type PropertyType { get { return _type; } }
            /// <summary>
            /// Values cannot be reset and are never serialized.
            /// </summary>
            public override bool CanResetValue(object component) { return false; }
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) { return false; }

            public override object GetValue(object component)
            {
                BrataniaGridRow row = (BrataniaGridRow)component;
                if (_type == typeof(BrataniaGridDataSource))
                {
                    // Each read calls CreateSubList again with this row and the list property.
                    return row.DataSource.CreateSubList(row, _pi);
                }
                // GetField checks the computed fields before falling back to reflection on the
                // row's object.
                return row.GetField(Name);
            }

            public override void SetValue(object component, object value)
            {
                ((BrataniaGridRow)component).SetField(Name, value);
            }
        }

        #endregion

        #region IList over the rows shown

        public int Count { get { return _rows.Count; } }
        /// <summary>
        /// The setter throws, which matches IsReadOnly and IsFixedSize below.
        /// </summary>
        public object this[int index] { get { return _rows[index]; } set { throw new NotSupportedException(); } }
        public bool IsReadOnly { get { return true; } }
        public bool IsFixedSize { get { return true; } }
        public bool IsSynchronized { get { return false; } }
        public object SyncRoot { get { return this; } }
        /// <summary>
        /// Every change through IList throws NotSupportedException. The rows change only through
        /// SetDataSource or the DataSource setter.
        /// </summary>
        public int Add(object value) { throw new NotSupportedException(); }
        public void Clear() { throw new NotSupportedException(); }
        public bool Contains(object value) { return _rows.Contains(value); }
        public int IndexOf(object value) { return _rows.IndexOf(value); }
        public void Insert(int index, object value) { throw new NotSupportedException(); }
        public void Remove(object value) { throw new NotSupportedException(); }
        public void RemoveAt(int index) { throw new NotSupportedException(); }
        public void CopyTo(Array array, int index) { _rows.CopyTo(array, index); }
        public IEnumerator GetEnumerator() { return _rows.GetEnumerator(); }

        #endregion
    }
}
