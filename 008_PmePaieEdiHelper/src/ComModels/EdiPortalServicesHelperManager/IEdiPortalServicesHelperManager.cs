/*
 * COM contract exposing the environment, access token, notification email, last error message and
 * HTTP code, and the portal services helper built from them.
 */
using System.Runtime.InteropServices;

namespace PmePaieEdiHelper.ComModels.EdiPortalServicesHelperManager
{
    [Guid("8854E674-003B-414F-AD32-C16D4886AECF")]
    [ComVisible(true)]
    public interface IEdiPortalServicesHelperManager
    {
        EnEnvironement Environement { get; }
        string AccessToken { get; }
        string NotificationEmail { get; }
        string LastErrorMessage { get; }
        int LastHttpErrorCode { get; }
        IEdiPortalServicesHelper EdiPortalServicesHelper { get; }
    }
}
