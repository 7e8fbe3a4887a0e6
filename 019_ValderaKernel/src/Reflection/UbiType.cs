using System;

namespace Valdera.Kernel.Reflection
{
    /// <summary>
    /// Kinds of .NET types as expressions see them.
    /// </summary>
    public static class UbiType
    {
        /// <summary>
        /// True for the integer types (nullable or not).
        /// </summary>
        public static bool IsTypeInt(Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            return t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte);
        }
    }
}
