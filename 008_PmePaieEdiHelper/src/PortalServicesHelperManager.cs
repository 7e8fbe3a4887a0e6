using System;
using PmePaieEdiHelper.ComModels;
using PmePaieEdiHelper.ComModels.EdiPortalServicesHelperManager;
using PmePaieEdiHelper.Core;
using PmePaieEdiHelper.Core.CustomException;
using PmePaieEdiHelper.Core.EdiPortalServiceHelper;

namespace PmePaieEdiHelper
{
    /// <summary>
    /// Entry point for the EDI portal services: holds the settings the portal client is built from
    /// and records the last error raised through Log, as EdiHelperManager does.
    /// </summary>
    public class PortalServicesHelperManager : IEdiPortalServicesHelperManager
    {
        public EnEnvironement Environement { get; }

        public string AccessToken { get; }

        public string NotificationEmail { get; }

        public IEdiPortalServicesHelper EdiPortalServicesHelper { get; }

        private int LastHttpErrorCode { get; set; }

        private Exception LastException { get; set; }

        private void Log_onWebError(ApiClientException e)
        {
            LastException = e;
            LastHttpErrorCode = e.HttpStatusCode;
        }

        private void Log_onError(string message)
        {
            LastException = new Exception(message);
        }

        int IEdiPortalServicesHelperManager.LastHttpErrorCode => LastHttpErrorCode;

        string IEdiPortalServicesHelperManager.LastErrorMessage => LastException?.Message ?? string.Empty;

        public PortalServicesHelperManager(EnEnvironement environement, string accessToken, string notificationEmail)
        {
            Environement = environement;
            AccessToken = accessToken;
            NotificationEmail = notificationEmail;

            Log.OnError += Log_onError;
            Log.OnWebError += Log_onWebError;

            // The helper is created last because it reads the settings back through this instance.
            EdiPortalServicesHelper = new EdiPortalServicesHelper(this);
        }
    }
}
