using System;
using System.Globalization;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.DateTime
{
    /// <summary>
    /// A point in time, to the millisecond.
    /// </summary>
    [Serializable]
    public sealed class UbiTimestamp : UbiValue, IComparable
    {
        private readonly System.DateTime _value;

        /// <summary>
        /// Now.
        /// </summary>
        public UbiTimestamp() : this(System.DateTime.Now) { }

        public UbiTimestamp(System.DateTime value)
        {
            // Kept to the millisecond, so that two stamps read back from text or a database compare equal.
            _value = new System.DateTime(value.Ticks - value.Ticks % TimeSpan.TicksPerMillisecond, value.Kind);
        }

        public System.DateTime DateTime
        {
            get { return _value; }
        }

        /// <summary>
        /// Milliseconds since 0001-01-01 00:00.
        /// </summary>
        public long Millis
        {
            get { return _value.Ticks / TimeSpan.TicksPerMillisecond; }
        }

        public UbiTimestamp MinusMillis(int millis)
        {
            return new UbiTimestamp(_value.AddMilliseconds(-millis));
        }

        public UbiTimestamp WithoutMillis()
        {
            return new UbiTimestamp(_value.AddMilliseconds(-_value.Millisecond));
        }

        /// <summary>
        /// The stamp as "yyyy-MM-dd HH:mm:ss.fff", whatever the culture.
        /// </summary>
        public string ToCanonicalString()
        {
            return _value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return ToCanonicalString();
        }

        public override bool Equals(object obj)
        {
            UbiTimestamp other = obj as UbiTimestamp;
            return other != null && other._value == _value;
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            UbiTimestamp other = obj as UbiTimestamp;
            return other == null ? 1 : _value.CompareTo(other._value);
        }
    }
}
