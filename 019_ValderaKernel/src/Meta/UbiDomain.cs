using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Xml;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Xml;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Base of all domains: the type of a property's values, how they are stored in the database,
    /// compared, parsed and converted. By default a value is stored as itself; a domain whose
    /// values are stored in another form overrides StorageType, ToStorage and FromStorage.
    /// </summary>
    [Serializable]
    public abstract class UbiDomain
    {
        // Internal: as public members of a base class, these names would hide System.Guid,
        // System.String, System.Double and System.Boolean in every derived class (factories included).
        internal static readonly UbiDomain Blob = new UbiGenericDomain<byte[]>(UbiDomainKind.BLOB, typeof(byte[]), "blob", true);
        internal static readonly UbiDomain Memo = new UbiMemo.Domain(true);
        internal static readonly UbiDomain Guid = new UbiGenericDomain<System.Guid>(UbiDomainKind.GUID, typeof(System.Guid), "guid", false);
        internal static readonly UbiDomain Int = new UbiGenericDomain<int>(UbiDomainKind.INT, typeof(int), "int", false);
        internal static readonly UbiDomain Timestamp = new UbiTimestamp.Domain(true);
        internal static readonly UbiDomain Double = new UbiGenericDomain<double>(UbiDomainKind.DOUBLE, typeof(double), "double", false);
        internal static readonly UbiDomain Boolean = new UbiGenericDomain<bool>(UbiDomainKind.BOOLEAN, typeof(bool), "boolean", false);
        // A negative length means no limit, as a (max) column.
        internal static readonly UbiDomain String = new UbiString.Domain(UbiDomainKind.STRING, -1, UbiString.Domain.CmpEnum.eq, UbiString.Domain.CharConstraintEnum.None, false, true);
        internal static readonly UbiDomain UnicodeString = new UbiString.Domain(UbiDomainKind.STRING, -1, UbiString.Domain.CmpEnum.eq, UbiString.Domain.CharConstraintEnum.None, true, true);
        internal static readonly UbiDomain XmlDocument = new XmlDomain();

        protected UbiDomain(Type type, bool nullable)
        {
            Type = type;
            IsNullable = nullable;
        }

        /// <summary>
        /// The type of the values; Nullable&lt;T&gt; for a nullable domain of a value type.
        /// </summary>
        public Type Type { get; }

        public bool IsNullable { get; }

        /// <summary>
        /// The stored length (characters of a string); 0 when the type fixes it.
        /// </summary>
        public virtual int StorageSize
        {
            get { return 0; }
        }

        /// <summary>
        /// The domain of the values of a type: a C# enum gets a not nullable enum domain, the
        /// kernel's value types their default domain, any other type the domain of its objects.
        /// </summary>
        public static UbiDomain ForType(Type type)
        {
            if (type.IsEnum)
            {
                return UbiCSharpEnum.Domain.MakeDomain(type, false);
            }
            foreach (UbiDomain domain in new UbiDomain[] { String, Int, Boolean, Double, Guid, Blob, XmlDocument, Timestamp, UbiDate.DefaultDomain, UbiTime.DefaultDomain, UbiDuration.DefaultDomain })
            {
                if (domain.Type == type)
                {
                    return domain;
                }
            }
            // A class of the tag library or of the object model is its registered factory (its
            // static FACTORY), which the compilers recognize.
            System.Reflection.FieldInfo factoryField = type.GetField("FACTORY", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.DeclaredOnly);
            UbiDomain factory = factoryField == null ? null : factoryField.GetValue(null) as UbiDomain;
            if (factory != null && factory.Type == type)
            {
                return factory;
            }
            return UbiCSharpObject.ForType(type);
        }

        /// <summary>
        /// The name of the domain; by default the name of its type.
        /// </summary>
        public virtual string Name
        {
            get { return Type.Name; }
        }

        /// <summary>
        /// True for a domain that has no values of its own (an abstract class).
        /// </summary>
        public virtual bool IsAbstract
        {
            get { return false; }
        }

        /// <summary>
        /// Checks that the domain is complete; throws a UbiException naming what is missing. A
        /// plain domain has nothing to check.
        /// </summary>
        public virtual void Verify()
        {
        }

        /// <summary>
        /// The value of a text typed in an edit field: an empty text is null; a text this domain
        /// cannot read adds an error about the field to the errors, when given, and gives null.
        /// </summary>
        public virtual object EditParse(UbiPropertyContainer container, string fieldName, string text, UbiErrorContainer errors)
        {
            if (text == null || text.Trim().Length == 0)
            {
                return null;
            }
            try
            {
                return ParseValue(text.Trim());
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException || ex is NotSupportedException)
            {
                if (errors != null)
                {
                    errors.Add(new UbiError(UbiError.SeverityEnum.Error, container, fieldName, "Invalid value: " + text));
                }
                return null;
            }
        }

        /// <summary>
        /// The text of the value as an edit field shows it: empty for null, numbers and dates in
        /// the current culture.
        /// </summary>
        public virtual string EditFormat(object val)
        {
            if (val == null)
            {
                return "";
            }
            IFormattable formattable = val as IFormattable;
            return formattable != null ? formattable.ToString(null, System.Globalization.CultureInfo.CurrentCulture) : val.ToString();
        }

        /// <summary>
        /// True when the edited text is a number (an edit field then aligns it to the right).
        /// </summary>
        public virtual bool IsEditFormatNumeric
        {
            get
            {
                switch (System.Type.GetTypeCode(ValueType))
                {
                    case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16:
                    case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
                    case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
                        return !ValueType.IsEnum;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// The value as a constant of an expression text ('text', 12, 5L...).
        /// </summary>
        public virtual string FormatConstant(object val)
        {
            return new UbiConstantExpression(this, ConvertValue(val)).Format(true);
        }

        /// <summary>
        /// Adds the validation rules the values of this domain carry for the field bindingName
        /// that expression edits; a domain of plain values carries none.
        /// </summary>
        public virtual void AddPropertyConstraints(UbiEvaluationContext evalContext, object thisObj, UbiExpression expression, string bindingName, UbiValidateConstraints constraints)
        {
        }

        /// <summary>
        /// An expression giving the value of the source converted to this domain's type, for an
        /// assignment; the source itself when its values already are of the type.
        /// </summary>
        public virtual UbiExpression MakeAssignableExpression(UbiExpression source)
        {
            UbiDomain sourceDomain = source.Domain;
            if (sourceDomain == this || (sourceDomain != null && Type.IsAssignableFrom(sourceDomain.Type)) || Type == typeof(object))
            {
                return source;
            }
            return new UbiConversionExpression(this, source);
        }

        /// <summary>
        /// The type without Nullable.
        /// </summary>
        protected Type ValueType
        {
            get { return Nullable.GetUnderlyingType(Type) ?? Type; }
        }

        /// <summary>
        /// The type of the values as the database holds them.
        /// </summary>
        protected virtual Type StorageType
        {
            get { return ValueType; }
        }

        /// <summary>
        /// The stored form of a value that is not null.
        /// </summary>
        protected virtual object ToStorage(object val)
        {
            return val;
        }

        /// <summary>
        /// The value of a stored form (or of any value convertible to the type).
        /// </summary>
        protected virtual object FromStorage(object stored)
        {
            Type t = ValueType;
            if (t.IsEnum)
            {
                return Enum.ToObject(t, stored);
            }
            string s = stored as string;
            if (s != null && t != typeof(string))
            {
                return TypeDescriptor.GetConverter(t).ConvertFromInvariantString(s);
            }
            return Convert.ChangeType(stored, t, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Orders null before any value, then values as their stored forms compare.
        /// </summary>
        public virtual int CompareValues(object val1, object val2)
        {
            if (val1 == val2)
                return 0;
            if (val1 == null)
                return -1;
            if (val2 == null)
                return 1;
            return Comparer.Default.Compare(ToStorage(val1), ToStorage(val2));
        }

        /// <summary>
        /// The SQL type of the column holding the values.
        /// </summary>
        public virtual string GetSqlTypeString(SbfSqlDialect dialect)
        {
            Type t = StorageType;
            if (t == typeof(string))
                return StorageSize > 0 ? dialect.GetStringTypeString(StorageSize) : dialect.TextTypeString;
            if (t == typeof(long))
                return dialect.LongTypeString;
            if (t == typeof(double) || t == typeof(float))
                return dialect.GetRealTypeString(t);
            if (t == typeof(byte[]))
                return dialect.ByteArrayTypeString;
            // The types the schema readers map back to these domains.
            if (t == typeof(int) || t == typeof(short) || t == typeof(byte))
                return "INT";
            if (t == typeof(bool))
                return "BIT";
            if (t == typeof(System.DateTime))
                return "DATETIME";
            if (t == typeof(System.Guid))
                return "UNIQUEIDENTIFIER";
            throw UbiCore.InternalError("No SQL type for domain " + this);
        }

        /// <summary>
        /// Reads the value of a column; null for a NULL column of a nullable domain.
        /// </summary>
        public virtual object GetSqlValue(UbiCache cache, SbfSqlDialect dialect, UbiSqlResultSet rs, int colIndex)
        {
            if (IsNullable && rs.IsNull(colIndex))
                return null;
            Type t = StorageType;
            switch (System.Type.GetTypeCode(t))
            {
                case TypeCode.Boolean: return FromStorage(rs.GetBoolean(colIndex));
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.Int32: return FromStorage(rs.GetInt(colIndex));
                case TypeCode.Int64: return FromStorage(rs.GetLong(colIndex));
                case TypeCode.Single:
                case TypeCode.Double: return FromStorage(rs.GetDouble(colIndex));
                case TypeCode.Decimal: return FromStorage(rs.GetDecimal(colIndex));
                case TypeCode.String: return FromStorage(rs.GetString(colIndex));
                case TypeCode.DateTime: return FromStorage(rs.GetDateTime(colIndex));
            }
            if (t == typeof(System.Guid))
                return FromStorage(rs.GetString(colIndex));
            throw UbiCore.InternalError("Cannot read domain " + this + " from a result set");
        }

        /// <summary>
        /// The value as a SQL literal.
        /// </summary>
        public virtual string FormatSqlValue(SbfSqlDialect dialect, object val)
        {
            if (val == null)
                return "NULL";
            object stored = ToStorage(val);
            if (stored is string s)
                return "'" + s.Replace("'", "''") + "'";
            if (stored is bool b)
                return b ? "1" : "0";
            if (stored is System.Guid)
                return dialect.FormatGuid(stored);
            if (stored is System.DateTime dt)
                return "'" + dt.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
            return Convert.ToString(stored, CultureInfo.InvariantCulture);
        }

        internal virtual void PutSqlValue(SbfSqlDialect dialect, object val, IDbDataParameter parameter)
        {
            parameter.Value = val == null ? DBNull.Value : ToStorage(val);
        }

        /// <summary>
        /// Gives the parameter the database type of the stored values.
        /// </summary>
        public virtual void FillDbParameter(SbfSqlDialect dialect, IDbDataParameter parameter)
        {
            Type t = StorageType;
            if (t == typeof(byte[]))
                dialect.FillBytesParameter(parameter);
            else if (t == typeof(System.Guid))
                parameter.DbType = DbType.Guid;
            else
                // DbType names the same types as TypeCode (Int32, String, DateTime...).
                parameter.DbType = (DbType)Enum.Parse(typeof(DbType), System.Type.GetTypeCode(t).ToString());
        }

        /// <summary>
        /// Reads a value written with invariant culture; an empty text is null for a nullable
        /// domain.
        /// </summary>
        public virtual object ParseValue(string s)
        {
            if (s == null || (s.Length == 0 && IsNullable))
                return null;
            return FromStorage(StorageType == typeof(string) ? s : TypeDescriptor.GetConverter(StorageType).ConvertFromInvariantString(s));
        }

        /// <summary>
        /// The value in the type of this domain: values of the type and null are kept, text is
        /// parsed, other values are converted.
        /// </summary>
        public virtual object ConvertValue(object val)
        {
            if (val == null || Type.IsInstanceOfType(val))
                return val;
            string s = val as string;
            return s != null ? ParseValue(s) : FromStorage(val);
        }

        /// <summary>
        /// C# code that gives this domain.
        /// </summary>
        public virtual string SourceString
        {
            get { return "UbiDomain.ForType(typeof(" + Type.FullName.Replace('+', '.') + "))"; }
        }

        /// <summary>
        /// The XML schema type of the values in SData.
        /// </summary>
        public virtual string SDataType
        {
            get
            {
                switch (System.Type.GetTypeCode(StorageType))
                {
                    case TypeCode.Boolean: return "boolean";
                    case TypeCode.Int16: return "short";
                    case TypeCode.Int32: return "int";
                    case TypeCode.Int64: return "long";
                    case TypeCode.Single: return "float";
                    case TypeCode.Double: return "double";
                    case TypeCode.Decimal: return "decimal";
                    case TypeCode.DateTime: return "dateTime";
                }
                return StorageType == typeof(byte[]) ? "base64Binary" : "string";
            }
        }

        /// <summary>
        /// The value written as SData (XML schema) text.
        /// </summary>
        public virtual string SDataFormat(object val)
        {
            object stored = ToStorage(val);
            if (stored is bool b)
                return XmlConvert.ToString(b);
            if (stored is System.DateTime dt)
                return XmlConvert.ToString(dt, XmlDateTimeSerializationMode.Unspecified);
            if (stored is byte[] bytes)
                return Convert.ToBase64String(bytes);
            return Convert.ToString(stored, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads SData text; null gives null.
        /// </summary>
        public virtual object SDataParse(string str)
        {
            if (str != null && StorageType == typeof(byte[]))
                return Convert.FromBase64String(str);
            return ParseValue(str);
        }

        /// <summary>
        /// XML documents, stored as their text.
        /// </summary>
        [Serializable]
        private sealed class XmlDomain : UbiGenericDomain<System.Xml.XmlDocument>
        {
            internal XmlDomain() : base(UbiDomainKind.XML, typeof(System.Xml.XmlDocument), "xml", true) { }

            public override string GetSqlTypeString(SbfSqlDialect dialect)
            {
                return dialect.XmlTypeString;
            }

            protected override Type StorageType
            {
                get { return typeof(string); }
            }

            protected override object ToStorage(object val)
            {
                return ((System.Xml.XmlDocument)val).OuterXml;
            }

            protected override object FromStorage(object stored)
            {
                return UbiXml.ParseXml((string)stored);
            }
        }
    }
}
