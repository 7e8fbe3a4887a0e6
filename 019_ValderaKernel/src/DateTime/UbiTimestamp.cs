using System;
using System.Globalization;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.DateTime
{
    /// <summary>
    /// A point in time, to the millisecond.
    /// </summary>
    [Serializable]
    public sealed class UbiTimestamp : UbiValue, IComparable
    {
        /// <summary>
        /// Timestamps, stored as date and time.
        /// </summary>
        [Serializable]
        public sealed class Domain : UbiGenericDomain<UbiTimestamp>
        {
            internal Domain(bool nullable) : base(UbiDomainKind.TIMESTAMP, typeof(UbiTimestamp), typeof(UbiTimestamp).FullName, nullable) { }

            protected override Type StorageType
            {
                get { return typeof(System.DateTime); }
            }

            protected override object ToStorage(object val)
            {
                return ((UbiTimestamp)val)._value;
            }

            protected override object FromStorage(object stored)
            {
                return new UbiTimestamp(Convert.ToDateTime(stored, CultureInfo.InvariantCulture));
            }
        }

        public static readonly Domain DefaultDomain = (Domain)UbiDomain.Timestamp;
        public static readonly Domain NotNullableDomain = new Domain(false);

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

        /// <summary>
        /// The time from the second stamp to the first, in milliseconds.
        /// </summary>
        public static UbiDuration operator -(UbiTimestamp t1, UbiTimestamp t2)
        {
            return new UbiDuration(t1.Millis - t2.Millis, UbiDuration.UnitEnum.Millisecond);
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
