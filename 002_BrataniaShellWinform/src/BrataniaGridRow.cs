using System;

namespace Bratania.Shell.Winform
{
    /// <summary>
    /// A row of a BrataniaGridDataSource: its key, the object it was made from (Data) and the
    /// object it shows (UnderlyingObject: Data, or the one the data source finds by the key).
    /// </summary>
    public class BrataniaGridRow
    {
        protected BrataniaGridDataSource _ds;
        private readonly object[] _key;
        private object _underlyingObject;

        public BrataniaGridRow(BrataniaGridDataSource ds, object[] key)
        {
            _ds = ds;
            _key = key;
        }

        public object[] Key
        {
            get { return _key; }
        }

        public BrataniaGridDataSource DataSource
        {
            get { return _ds; }
        }

        public object Data { get; set; }

        public object UnderlyingObject
        {
            get
            {
                if (_underlyingObject == null)
                {
                    _underlyingObject = Data ?? _ds.FindObject(_key);
                }
                return _underlyingObject;
            }
        }

        /// <summary>
        /// A computed field, or the property of that name of the row's object (null without one).
        /// </summary>
        public virtual object GetField(string name)
        {
            if (_ds.IsComputedField(name))
            {
                return _ds.ComputeField(this, name);
            }
            object o = UnderlyingObject;
            return o == null ? null : _ds.RowObjectType.GetProperty(name).GetValue(o, null);
        }

        public virtual void SetField(string name, object value)
        {
            _ds.RowObjectType.GetProperty(name).SetValue(UnderlyingObject, value, null);
        }
    }
}
