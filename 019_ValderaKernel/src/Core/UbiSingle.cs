using System;
using System.Globalization;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Single-precision values: rounding and boxing.
    /// </summary>
    public static class UbiSingle
    {
        public static float Round(float value, int decimals)
        {
            return (float)Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }

        public static bool IsBoxed(object value)
        {
            return value is float;
        }

        public static object Box(float value)
        {
            return value;
        }

        /// <summary>
        /// The single held by a boxed number or its text; 0 for null.
        /// </summary>
        public static float Unbox(object value)
        {
            return value == null ? 0 : Convert.ToSingle(value, CultureInfo.InvariantCulture);
        }
    }
}
