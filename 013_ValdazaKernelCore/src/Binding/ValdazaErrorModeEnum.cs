/*
 * Error display modes, backed by a byte and stored in SQL as the strings given in their member
 * attributes.
 */
using Sage.Shared.Core;

namespace Valdaza.Kernel.Core.Binding;

[EnumSqlType(typeof(string))]
public enum ValdazaErrorModeEnum : byte
{
    [EnumMemberSqlValue("Default")]
    Default = 1,
    [EnumMemberSqlValue("GlobalForm")]
    GlobalForm = 2,
    [EnumMemberSqlValue("Global")]
    Global = 3
}
