using Sage.Shared.Core;

namespace Valdaza.Kernel.Tags.Enum
{
    /// <summary>
    /// The stored strings match the CSS text-decoration keywords (labels TextDecorationNone,
    /// TextDecorationUnderline, TextDecorationLineThrough).
    /// </summary>
    [EnumSqlType(typeof(string))]
    public enum ValdazaTextDecorationEnum : byte
    {
        [EnumMemberSqlValue("none")]
        NONE = 1,
        [EnumMemberSqlValue("underline")]
        UNDERLINE = 2,
        [EnumMemberSqlValue("line-through")]
        LINETHROUGH = 3
    }
}
