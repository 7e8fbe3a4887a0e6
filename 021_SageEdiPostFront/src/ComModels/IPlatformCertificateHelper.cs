/*
 * Loads a certificate from a path and password, reporting success as bool, and creates a token
 * string; Identifier is settable.
 */
using System.Runtime.InteropServices;

namespace Sage.EdiPostFront.ComModels
{
    [ComVisible(true)]
    [Guid("F97C1F86-7CD5-41A3-BAF5-8C0D439111D1")]
    public interface IPlatformCertificateHelper
    {
        string Identifier { get; set; }
        bool LoadCertificate(string path, string password);
        string CreateTokenCertificate();
    }
}
