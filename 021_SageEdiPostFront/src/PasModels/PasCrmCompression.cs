/*
 * Compression kinds of a CRM file, named "none", "deflate" and "gzip" through EnumMember; None is
 * 0 and the default.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Sage.EdiPostFront.PasModels
{
    [Guid("E89368FE-C13E-4EEF-B6FD-8C534A95F9BF")]
    [ComVisible(true)]
    public enum PasCrmCompression
    {
        [EnumMember(Value = "none")]
        None,

        [EnumMember(Value = "deflate")]
        Deflate,

        [EnumMember(Value = "gzip")]
        Gzip
    }
}
