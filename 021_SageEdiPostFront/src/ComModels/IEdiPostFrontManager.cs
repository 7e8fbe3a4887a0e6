/*
 * COM interface of the object the EdiPostFront Create methods return: target environment, auth
 * type and customer code, the last error message and HTTP code, and helpers for OAuth, platform
 * certificates and Fpoc lookups.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Sage.EdiPostFront.ComModels;

namespace Sage.EdiPostFront.ComModels
{
    [ComVisible(true)]
    [Guid("EAED231A-408D-4408-9DDD-1932304740BC")]
    public interface IEdiPostFrontManager
    {
        enEnvironement Environement { get; set; }

        IOAuthHelper OAuthHelper { get; }

        string LastErrorMessage { get; }

        int LastHttpErrorCode { get; }

        string CustomerCode { get; set; }

        bool CheckEdiUser { get; set; }

        enAuthorisationType AuthorisationType { get; set; }
        IPlatformCertificateHelper PlatformCertificateHelper { get; }
        IEdiFpocClient EdiFpocClient { get; }
    }
}
