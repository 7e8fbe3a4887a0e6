/*
 * Two-value status reported for a BPIJ declaration, serialized as the strings "OK" and "KO"
 * through EnumMember.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace PmePaieEdiHelper.ComModels.EdiHelper.Bpij
{
    [Guid("F77C5BF0-4579-481A-A91F-4A977C9D56F2")]
    [ComVisible(true)]
    public enum BpijDeclareStatus
    {
        [EnumMember(Value = "OK")]
        OK,
        [EnumMember(Value = "KO")]
        KO,
    }
}
