using System;
using System.Globalization;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.DateTime
{
    /// <summary>
    /// A calendar day, without time.
    /// </summary>
    [Serializable]
    public sealed class UbiDate : UbiValue, IComparable
    {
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
