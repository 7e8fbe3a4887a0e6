using System;
using System.Globalization;
using System.Reflection;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Base of the kernel's enumerations: each member is a static readonly instance of the
    /// subclass, with its own number I.
    /// </summary>
    [Serializable]
    public class UbiEnum : UbiValue
    {
        protected UbiEnum(int i)
        {
            I = i;
        }

        /// <summary>
        /// A member with its own text, which scripts and pages receive as its value.
        /// </summary>
        protected UbiEnum(int i, object sqlValue)
        {
            I = i;
            SqlValue = sqlValue;
        }

        public int I { get; }

        /// <summary>
        /// The member's text, or null when it has none.
        /// </summary>
        public object SqlValue { get; }

        public override string ToString()
        {
            return SqlValue == null ? base.ToString() : SqlValue.ToString();
        }

        /// <summary>
        /// The members of an enumeration type, stored as their numbers.
        /// </summary>
        [Serializable]
        public class Domain : UbiGenericDomain<UbiEnum>
        {
            public Domain(Type enumType, bool nullable)
                : base(UbiDomainKind.ENUM, enumType, enumType.FullName, nullable)
            {
            }

            private readonly UbiDomain _storageDomain;

            /// <summary>
            /// The members stored as values of the storage domain (as their text for a string
            /// domain).
            /// </summary>
            public Domain(Type enumType, bool nullable, UbiDomain storageDomain)
                : this(enumType, nullable)
            {
                _storageDomain = storageDomain;
            }

            protected override Type StorageType
            {
                get { return _storageDomain != null ? _storageDomain.Type : typeof(int); }
            }

            protected override object ToStorage(object val)
            {
                return _storageDomain != null && _storageDomain.Type == typeof(string) ? (object)val.ToString() : ((UbiEnum)val).I;
            }

            /// <summary>
            /// A member given by its number, or by its name (as a tag file's attribute gives it).
            /// </summary>
            public override object ParseValue(string s)
            {
                FieldInfo field = _storageDomain == null && s != null && s.Length > 0 && !char.IsDigit(s[0]) && s[0] != '-'
                    ? Type.GetField(s, BindingFlags.Public | BindingFlags.Static) : null;
                if (field != null && field.GetValue(null) is UbiEnum)
                {
                    return field.GetValue(null);
                }
                return base.ParseValue(s);
            }

            /// <summary>
            /// The member of the enumeration with the stored number.
            /// </summary>
            protected override object FromStorage(object stored)
            {
                string text = stored as string;
                int i = text == null ? Convert.ToInt32(stored, CultureInfo.InvariantCulture) : 0;
                foreach (FieldInfo field in Type.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    UbiEnum member = field.GetValue(null) as UbiEnum;
                    if (member != null && (text == null ? member.I == i : text == member.ToString()))
                    {
                        return member;
                    }
                }
                throw UbiCore.InternalError("No member " + i + " in " + Type);
            }
        }
    }
}
