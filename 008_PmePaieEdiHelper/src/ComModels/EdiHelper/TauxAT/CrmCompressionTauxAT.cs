/*
 * Compression applied to a TauxAT CRM file, serialized as "none", "deflate" or "gzip" through
 * EnumMember values.
 */
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace PmePaieEdiHelper.ComModels.EdiHelper.TauxAT
{
    [Guid("B4C961C4-0353-4C55-83BA-6A2E0CC5CC80")]
    [ComVisible(true)]
    public enum CrmCompressionTauxAT
    {
        [EnumMember(Value = "none")] None,
        [EnumMember(Value = "deflate")] Deflate,
        [EnumMember(Value = "gzip")] Gzip
    }
}
