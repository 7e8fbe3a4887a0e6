using System;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Domains
{
    /// <summary>
    /// A validation rule of a form field: the field's name and type, the kind of check, and for a
    /// comparison its operator and the value compared with; Message is shown when the check fails.
    /// </summary>
    [Serializable]
    public class UbiValidateElement
    {
        /// <summary>
        /// The type of the field's values.
        /// </summary>
        [Serializable]
        public sealed class FieldTypeEnum : UbiEnum
        {
            private FieldTypeEnum(int i, string name)
                : base(i, name)
            {
            }

            public static readonly FieldTypeEnum Automatic = new FieldTypeEnum(0, "Automatic");
            public static readonly FieldTypeEnum String = new FieldTypeEnum(1, "String");
            public static readonly FieldTypeEnum Integer = new FieldTypeEnum(2, "Integer");
            public static readonly FieldTypeEnum Decimal = new FieldTypeEnum(3, "Decimal");
            public static readonly FieldTypeEnum Date = new FieldTypeEnum(4, "Date");
            public static readonly FieldTypeEnum CheckBox = new FieldTypeEnum(5, "CheckBox");
            public static readonly FieldTypeEnum InputRadio = new FieldTypeEnum(6, "InputRadio");
            public static readonly UbiEnum.Domain DefaultDomain = new UbiEnum.Domain(typeof(FieldTypeEnum), true);
        }

        /// <summary>
        /// How the field's value is compared with the rule's value.
        /// </summary>
        [Serializable]
        public sealed class OperatorEnum : UbiEnum
        {
            private OperatorEnum(int i, string name)
                : base(i, name)
            {
            }

            public static readonly OperatorEnum Equal = new OperatorEnum(0, "Equal");
            public static readonly OperatorEnum NotEqual = new OperatorEnum(1, "NotEqual");
            public static readonly OperatorEnum LessThan = new OperatorEnum(2, "LessThan");
            public static readonly OperatorEnum LessOrEqual = new OperatorEnum(3, "LessOrEqual");
            public static readonly OperatorEnum GreaterThan = new OperatorEnum(4, "GreaterThan");
            public static readonly OperatorEnum GreaterOrEqual = new OperatorEnum(5, "GreaterOrEqual");
            public static readonly UbiEnum.Domain DefaultDomain = new UbiEnum.Domain(typeof(OperatorEnum), true);
        }

        /// <summary>
        /// The kind of check: a value is required, its length or value is compared, it has the
        /// field's type, it is positive, upper case, or compared with another field.
        /// </summary>
        [Serializable]
        public sealed class ValidationTypeEnum : UbiEnum
        {
            private ValidationTypeEnum(int i, string name)
                : base(i, name)
            {
            }

            public static readonly ValidationTypeEnum Mandatory = new ValidationTypeEnum(0, "Mandatory");
            public static readonly ValidationTypeEnum Length = new ValidationTypeEnum(1, "Length");
            public static readonly ValidationTypeEnum Type = new ValidationTypeEnum(2, "Type");
            public static readonly ValidationTypeEnum Positive = new ValidationTypeEnum(3, "Positive");
            public static readonly ValidationTypeEnum Uppercase = new ValidationTypeEnum(4, "Uppercase");
            public static readonly ValidationTypeEnum Compare = new ValidationTypeEnum(5, "Compare");
            public static readonly UbiEnum.Domain DefaultDomain = new UbiEnum.Domain(typeof(ValidationTypeEnum), true);
        }

        /// <summary>
        /// A rule on the field of that name and type; its kind of check is set afterwards.
        /// </summary>
        public UbiValidateElement(string name, FieldTypeEnum type)
        {
            Name = name;
            Type = type;
        }

        /// <summary>
        /// A rule of that kind on the field of that name, with its message.
        /// </summary>
        public UbiValidateElement(string name, ValidationTypeEnum validationType, string message)
        {
            Name = name;
            ValidationType = validationType;
            Message = message;
        }

        public string Name { get; private set; }

        public FieldTypeEnum Type { get; set; }

        public ValidationTypeEnum ValidationType { get; set; }

        public OperatorEnum Operator { get; set; }

        /// <summary>
        /// The value compared with, as text (a length, a bound, or "fixed;decimals" for a
        /// decimal).
        /// </summary>
        public string Value { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// True when the field holds a date, which the check reads in its date format.
        /// </summary>
        public bool IsDate
        {
            get { return Type == FieldTypeEnum.Date; }
        }

        /// <summary>
        /// The format the field's text is read in: the short date pattern of the current culture
        /// for a date, none (null) otherwise.
        /// </summary>
        public string TypeFormat
        {
            get { return IsDate ? System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern : null; }
        }

        /// <summary>
        /// True when the field holds a number (integer or decimal).
        /// </summary>
        public bool IsNumber
        {
            get { return Type == FieldTypeEnum.Integer || Type == FieldTypeEnum.Decimal; }
        }
    }
}
