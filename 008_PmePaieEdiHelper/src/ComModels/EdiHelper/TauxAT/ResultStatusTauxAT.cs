/*
 * Progress state of a TauxAT result, serialized as "running" or "done" through EnumMember values.
 */
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace PmePaieEdiHelper.ComModels.EdiHelper.TauxAT
{
    [Guid("3B92F259-C767-4D80-B363-0760C18F638D")]
    [ComVisible(true)]
    public enum ResultStatusTauxAT
    {
        [EnumMember(Value = "running")] Running,
        [EnumMember(Value = "done")] Done
    }
}
