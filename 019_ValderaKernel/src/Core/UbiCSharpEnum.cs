using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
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
            /// The member of the enum (or nullable enum) type that the value designates: a member,
            /// its name (whatever the case), its stored text (EnumMemberSqlValue) or its number;
            /// null when none.
            /// </summary>
            public static object GetMember(Type enumType, object value)
            {
                return GetMember(enumType, value, null);
            }

            /// <summary>
            /// The member the value designates, or defaultValue when none.
            /// </summary>
            public static object GetMember(Type enumType, object value, object defaultValue)
            {
                Type type = Nullable.GetUnderlyingType(enumType) ?? enumType;
                if (value == null)
                {
                    return defaultValue;
                }
                if (type.IsInstanceOfType(value))
                {
                    return value;
                }
                string text = value as string;
                if (text == null)
                {
                    return Enum.IsDefined(type, value) ? Enum.ToObject(type, value) : defaultValue;
                }
                foreach (string name in Enum.GetNames(type))
                {
                    object member = Enum.Parse(type, name);
                    if (string.Equals(name, text.Trim(), StringComparison.OrdinalIgnoreCase) || text == (string)GetSqlValueFromObject(member))
                    {
                        return member;
                    }
                }
                return defaultValue;
            }

            /// <summary>
            /// The value a query compares the stored member with: its stored text
            /// (EnumMemberSqlValue), or its name.
            /// </summary>
            public static object GetSqlValue(Enum value)
            {
                return GetSqlValueFromObject(value) ?? value.ToString();
            }

            /// <summary>
            /// The text the member is stored as (its EnumMemberSqlValue), or null when it has
            /// none.
            /// </summary>
            public static object GetSqlValueFromObject(object value)
            {
                FieldInfo field = value.GetType().GetField(value.ToString(), BindingFlags.Public | BindingFlags.Static);
                EnumMemberSqlValueAttribute sqlValue = field == null ? null : (EnumMemberSqlValueAttribute)Attribute.GetCustomAttribute(field, typeof(EnumMemberSqlValueAttribute));
                return sqlValue == null ? null : sqlValue.SqlValue;
            }

            /// <summary>
            /// The label of the member: the resource "EnumType_Member" of the ResourceManager of
            /// the holder the enum's EnumSqlType attribute names; null when there is none.
            /// </summary>
            public static string GetEnumLabel(Enum value)
            {
                EnumSqlTypeAttribute sqlType = (EnumSqlTypeAttribute)Attribute.GetCustomAttribute(value.GetType(), typeof(EnumSqlTypeAttribute));
                PropertyInfo holder = sqlType == null || sqlType.ResourceManagerHolder == null ? null
                    : sqlType.ResourceManagerHolder.GetProperty("ResourceManager", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                ResourceManager resources = holder == null ? null : holder.GetValue(null, null) as ResourceManager;
                if (resources == null)
                {
                    return null;
                }
                try
                {
                    return resources.GetString(value.GetType().Name + "_" + value);
                }
                catch (MissingManifestResourceException)
                {
                    return null;
                }
            }

            /// <summary>
            /// Reads a member name (whatever the case), its stored text (as tag files write it) or
            /// its number.
            /// </summary>
            public override object ParseValue(string s)
            {
                if (s == null || (s.Length == 0 && IsNullable))
                    return null;
                return GetMember(ValueType, s) ?? Enum.Parse(ValueType, s.Trim());
            }
        }
    }
}
