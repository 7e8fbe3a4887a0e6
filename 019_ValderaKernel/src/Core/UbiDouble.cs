using System;
using System.Globalization;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Double values: parsing, rounding, formatting and boxing.
    /// </summary>
    public static class UbiDouble
    {
        /// <summary>
        /// The domain of doubles, not nullable.
        /// </summary>
        public static readonly UbiDomain DefaultDomain = UbiDomain.Double;

        /// <summary>
        /// Parses a number written with invariant digits, or gives defaultValue for a null, blank
        /// or invalid text.
        /// </summary>
        public static double Parse(string s, double defaultValue)
        {
            double result;
            return s != null && double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static double Round(double value, int decimals)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Formats the value with the given number of decimals and group separators, followed by
        /// the unit when there is one.
        /// </summary>
        public static string Format(double value, int decimals, string unit)
        {
            string s = value.ToString("N" + decimals, CultureInfo.CurrentCulture);
            return string.IsNullOrEmpty(unit) ? s : s + " " + unit;
        }

        public static bool IsBoxed(object value)
        {
            return value is double;
        }

        public static object Box(double value)
        {
            return value;
        }

        /// <summary>
        /// The double held by a boxed number or its text; 0 for null.
        /// </summary>
        public static double Unbox(object value)
        {
            return value == null ? 0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }
}
