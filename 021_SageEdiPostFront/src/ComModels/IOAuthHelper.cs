/*
 * COM interface for an OAuth session: token, scope, client id and public key, a Connect that
 * reports success as bool, Disconnect with int ConnectCompleted and DisconnectCompleted values,
 * EdiOnline openers, and the ApiCall, PasCall and UserInfo helpers.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Sage.EdiPostFront.ComModels;

namespace Sage.EdiPostFront.ComModels
{
    [ComVisible(true)]
    [Guid("DAB071FE-CDBC-402C-ADBF-387DB55E7C19")]
    public interface IOAuthHelper
    {
        string AccessToken { get; set; }
        string Scope { get; set; }
        string ClientId { get; set; }
        string PublicKey { get; set; }

        IOAuthApiHelper ApiCall { get; }

        IOAuthPasHelper PasCall { get; }

        int ConnectCompleted { get; }

        int DisconnectCompleted { get; }

        bool Connect(bool userInteraction);

        void Disconnect();

        void OpenEdiOnline();

        void OpenEdiOnlineDsnWithFilter(int DsnFilter, string StartDate, string EndDate, string Siret);

        IClientUserInfos UserInfo { get; }
    }
}
