// Stand-in for the Sage.Shared.Core shared library (attributes describing how C# enums are stored and listed), which can't be had here.
using System;

namespace Sage.Shared.Core
{
    /// <summary>The enum is stored in the database as its number, in the given type (int, byte...).</summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public sealed class EnumSqlTypeAttribute : Attribute
    {
        public EnumSqlTypeAttribute(Type sqlType)
        {
            SqlType = sqlType;
        }

        public Type SqlType { get; }

        /// <summary>The type whose static ResourceManager holds the labels of the members.</summary>
        public Type ResourceManagerHolder { get; set; }
    }

    /// <summary>True when the members are listed in the order of their EnumMemberPosition.</summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public sealed class EnumOrderedMembersAttribute : Attribute
    {
        public EnumOrderedMembersAttribute(bool ordered)
        {
            Ordered = ordered;
        }

        public bool Ordered { get; }
    }

    /// <summary>The position of the member when the members are listed.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EnumMemberPositionAttribute : Attribute
    {
        public EnumMemberPositionAttribute(int position)
        {
            Position = position;
        }

        public int Position { get; }
    }

    /// <summary>The text stored for the member of an enum stored as text (EnumSqlType(typeof(string))).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EnumMemberSqlValueAttribute : Attribute
    {
        public EnumMemberSqlValueAttribute(string sqlValue)
        {
            SqlValue = sqlValue;
        }

        public string SqlValue { get; }
    }

    /// <summary>The class's designers show the labels of the resources of that base name.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class GlobalizedObjectAttribute : Attribute
    {
        public GlobalizedObjectAttribute(string resourceBaseName)
        {
            ResourceBaseName = resourceBaseName;
        }

        public GlobalizedObjectAttribute(Type resourceClass)
        {
            ResourceBaseName = resourceClass.FullName;
        }

        public string ResourceBaseName { get; }
    }
}
