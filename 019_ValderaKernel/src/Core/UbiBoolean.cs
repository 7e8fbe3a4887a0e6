using System;
using System.Globalization;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Boolean values: shared boxes, so that boxed booleans can be compared by reference.
    /// </summary>
    public static class UbiBoolean
    {
        public static readonly object True = true;
        public static readonly object False = false;

        /// <summary>
        /// The domain of booleans, not nullable.
        /// </summary>
        public static readonly UbiDomain DefaultDomain = UbiDomain.Boolean;

        public static readonly UbiDomain NullableDomain = new UbiGenericDomain<bool>(UbiDomainKind.BOOLEAN, typeof(bool?), "boolean", true);

        public static bool IsTypeBoolean(Type type)
        {
            return type == typeof(bool) || type == typeof(bool?);
        }

        public static bool IsBoxed(object value)
        {
            return value is bool;
        }

        public static object Box(bool value)
        {
            return value ? True : False;
        }

        /// <summary>
        /// The boolean held by a boxed boolean or its text ("true"/"false"); false for null.
        /// </summary>
        public static bool Unbox(object value)
        {
            return value != null && Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }
    }
}
