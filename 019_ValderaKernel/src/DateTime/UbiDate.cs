using System;
using System.Globalization;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.DateTime
{
    /// <summary>
    /// A calendar day, without time.
    /// </summary>
    [Serializable]
    public sealed class UbiDate : UbiValue, IComparable
    {
        /// <summary>
        /// Dates, stored as date and time at midnight.
        /// </summary>
        [Serializable]
        public sealed class Domain : UbiGenericDomain<UbiDate>
        {
            internal Domain(bool nullable) : base(UbiDomainKind.DATE, typeof(UbiDate), typeof(UbiDate).FullName, nullable) { }

            protected override Type StorageType
            {
                get { return typeof(System.DateTime); }
            }

            protected override object ToStorage(object val)
            {
                return ((UbiDate)val)._value;
            }

            protected override object FromStorage(object stored)
            {
                return new UbiDate(Convert.ToDateTime(stored, CultureInfo.InvariantCulture));
            }
        }

        public static readonly Domain DefaultDomain = new Domain(true);

        private readonly System.DateTime _value;

        public UbiDate(System.DateTime value)
        {
            _value = value.Date;
        }

        public System.DateTime DateTime
        {
            get { return _value; }
        }

        /// <summary>
        /// The day as a date and time at midnight; the format provider is not needed to give it.
        /// </summary>
        public System.DateTime ToDateTime(IFormatProvider provider)
        {
            return _value;
        }

        /// <summary>
        /// Reads a date as the user types it, in the current culture's short date format
        /// (dd/MM/yyyy in French); null for a blank text.
        /// </summary>
        public static UbiDate FromEditString(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return null;
            }
            return new UbiDate(System.DateTime.Parse(s.Trim(), CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces));
        }

        public override string ToString()
        {
            return _value.ToString("d", CultureInfo.CurrentCulture);
        }

        public override bool Equals(object obj)
        {
            UbiDate other = obj as UbiDate;
            return other != null && other._value == _value;
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            UbiDate other = obj as UbiDate;
            return other == null ? 1 : _value.CompareTo(other._value);
        }
    }
}
