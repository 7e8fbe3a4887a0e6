/*
 * Converts property grid text to and from an optional value, depending on whether the edited
 * property's type is an enum or a nullable enum. _enumType finds that enum from the descriptor
 * context. ConvertFrom parses text against it, GetStandardValues lists its members, and
 * GetStandardValuesSupported shows the drop-down only when there is an enum. Empty text and null
 * map to each other, so choosing the blank entry clears the value.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace Valdera.Desktop.Design
{
    /// <summary>
    /// Property grid converter of an optional enum value: offers an empty entry (no value) and the
    /// names of the enum when the property is a (nullable) enum; a property kept as text gets no
    /// list and takes any text.
    /// </summary>
    public class UbiNullEnumConverter : TypeConverter
    {
        /// <summary>
        /// Unwraps Nullable, so both Color and Color? give Color. A missing context or descriptor
        /// gives null, and so does a non-enum type.
        /// </summary>
        private static Type _enumType(ITypeDescriptorContext context)
        {
            if (context == null || context.PropertyDescriptor == null)
            {
                return null;
            }
            Type type = context.PropertyDescriptor.PropertyType;
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                type = underlying;
            }
            return type.IsEnum ? type : null;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
            {
                return base.ConvertFrom(context, culture, value);
            }
            Type enumType = _enumType(context);
            if (text.Length == 0)
            {
                return null;
            }
            // Parsing ignores case, so "red" gives the member Red. Without an enum, the text
            // itself is the value. Text that names no member makes Enum.Parse throw.
            return enumType == null ? text : Enum.Parse(enumType, text, true);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return value == null ? "" : value.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return _enumType(context) != null;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            ArrayList values = new ArrayList();
            // This null entry is the blank choice at the head of the list; ConvertTo shows it as
            // "".
            values.Add(null);
            Type enumType = _enumType(context);
            if (enumType != null)
            {
                values.AddRange(Enum.GetValues(enumType));
            }
            return new StandardValuesCollection(values);
        }
    }
}
