using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// A constant value, whatever the object.
    /// </summary>
    public class UbiConstantExpression : UbiExpression
    {
        private readonly object _value;

        public UbiConstantExpression(object value)
        {
            _value = value;
        }

        /// <summary>
        /// A constant of the given domain.
        /// </summary>
        public UbiConstantExpression(UbiDomain domain, object value)
        {
            _domain = domain;
            _value = value;
        }

        private readonly UbiDomain _domain;

        public override object ConstantValue
        {
            get { return _value; }
        }

        protected internal override object GetValue(SbfContext context, object thisObj)
        {
            return _value;
        }

        /// <summary>
        /// The domain of the value's type; of objects for null.
        /// </summary>
        public override UbiDomain Domain
        {
            get { return _domain ?? UbiDomain.ForType(_value == null ? typeof(object) : _value.GetType()); }
        }

        /// <summary>
        /// A text between quotes, null, or the value in invariant culture, as the compiler reads
        /// it back (a double with its point, a long with its L).
        /// </summary>
        public override string Format(bool exact)
        {
            if (_value is string)
            {
                return "'" + ((string)_value).Replace("\\", "\\\\").Replace("'", "\\'") + "'";
            }
            if (_value is bool)
            {
                return (bool)_value ? "true" : "false";
            }
            if (_value is long)
            {
                return ((long)_value).ToString(System.Globalization.CultureInfo.InvariantCulture) + "L";
            }
            if (_value is double)
            {
                string text = ((double)_value).ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                return text.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0 ? text + ".0" : text;
            }
            return _value == null ? "null" : System.Convert.ToString(_value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
