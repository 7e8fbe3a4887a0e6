using Sage.Shared.Core;

namespace Valdaza.Kernel.Tags.Enum
{
    /// <summary>
    /// The stored strings match the CSS font-weight keywords.
    /// </summary>
    [EnumSqlType(typeof(string))]
    public enum ValdazaFontWeightEnum : byte
    {
        [EnumMemberSqlValue("normal")]
        NORMAL = 1,
        [EnumMemberSqlValue("bold")]
        BOLD = 2
    }
}
