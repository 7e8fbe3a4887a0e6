using System;
using System.Globalization;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Integer values: parsing and boxing.
    /// </summary>
    public static class UbiInteger
    {
        public const int MaxValue = int.MaxValue;
        public const long MaxLongValue = long.MaxValue;

        /// <summary>
        /// The domain of 32-bit integers, not nullable.
        /// </summary>
        public static readonly UbiDomain Int32Domain = UbiDomain.Int;

        /// <summary>
        /// The domain of 64-bit integers.
        /// </summary>
        public static readonly UbiDomain Int64Domain = UbiDomain.ForType(typeof(long));

        private static readonly object _zero = 0;

        /// <summary>
        /// Parses an integer written with invariant digits; throws FormatException on other text.
        /// </summary>
        public static int Parse(string s)
        {
            return int.Parse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses an integer, or gives defaultValue for a null, blank or invalid text.
        /// </summary>
        public static int Parse(string s, int defaultValue)
        {
            int result;
            return s != null && int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static bool IsBoxed(object value)
        {
            return value is int;
        }

        public static object Box(int value)
        {
            return value == 0 ? _zero : value;
        }

        /// <summary>
        /// The integer held by a boxed number or its text; 0 for null.
        /// </summary>
        public static int Unbox(object value)
        {
            return value == null ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }
    }
}
