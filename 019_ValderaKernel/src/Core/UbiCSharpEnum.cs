using System;
using System.Globalization;
using System.Linq;
using Sage.Shared.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// C# enums used as property values.
    /// </summary>
    public static class UbiCSharpEnum
    {
        /// <summary>
        /// The values of a C# enum, stored as their member names, or as their numbers in the type
        /// the enum's EnumSqlType attribute gives.
        /// </summary>
        [Serializable]
        public sealed class Domain : UbiGenericDomain<Enum>
        {
            private readonly Type _sqlType;

            private Domain(Type enumType, bool nullable)
                : base(UbiDomainKind.ENUM, nullable ? typeof(Nullable<>).MakeGenericType(enumType) : enumType, enumType.FullName, nullable)
            {
                EnumSqlTypeAttribute sqlType = (EnumSqlTypeAttribute)Attribute.GetCustomAttribute(enumType, typeof(EnumSqlTypeAttribute));
                _sqlType = sqlType == null ? null : sqlType.SqlType;
            }

            public static Domain MakeDomain(Type enumType, bool nullable)
            {
                return new Domain(enumType, nullable);
            }

            /// <summary>
            /// The length of the longest member name; 0 for numbers.
            /// </summary>
            public override int StorageSize
            {
                get { return _sqlType != null ? 0 : Enum.GetNames(ValueType).Max(name => name.Length); }
            }

            protected override Type StorageType
            {
                get { return _sqlType ?? typeof(string); }
            }

            protected override object ToStorage(object val)
            {
                return _sqlType != null ? Convert.ChangeType(val, _sqlType, CultureInfo.InvariantCulture) : val.ToString();
            }

            protected override object FromStorage(object stored)
            {
                string name = stored as string;
                return name != null ? Enum.Parse(ValueType, name) : Enum.ToObject(ValueType, stored);
            }

            /// <summary>
            /// Reads a member name or number.
            /// </summary>
            public override object ParseValue(string s)
            {
                if (s == null || (s.Length == 0 && IsNullable))
                    return null;
                return Enum.Parse(ValueType, s.Trim());
            }
        }
    }
}
