using System;
using System.Linq;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// C# enums used as property values.
    /// </summary>
    public static class UbiCSharpEnum
    {
        /// <summary>
        /// The values of a C# enum, stored as their member names.
        /// </summary>
        [Serializable]
        public sealed class Domain : UbiGenericDomain<Enum>
        {
            private Domain(Type enumType, bool nullable)
                : base(UbiDomainKind.ENUM, nullable ? typeof(Nullable<>).MakeGenericType(enumType) : enumType, enumType.FullName, nullable)
            {
            }

            public static Domain MakeDomain(Type enumType, bool nullable)
            {
                return new Domain(enumType, nullable);
            }

            /// <summary>
            /// The length of the longest member name.
            /// </summary>
            public override int StorageSize
            {
                get { return Enum.GetNames(ValueType).Max(name => name.Length); }
            }

            protected override Type StorageType
            {
                get { return typeof(string); }
            }

            protected override object ToStorage(object val)
            {
                return val.ToString();
            }

            protected override object FromStorage(object stored)
            {
                return Enum.Parse(ValueType, stored.ToString());
            }
        }
    }
}
