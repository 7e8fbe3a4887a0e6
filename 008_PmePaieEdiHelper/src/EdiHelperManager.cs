/*
 * Entry object that owns the HTTP client and the two service helpers, and keeps the last error
 * reported through Log. The constructor subscribes to the static Log events before it creates the
 * helpers, so errors from their first calls are already recorded. The helpers read Environement
 * and ApiClient from this object on each call, so a replaced ApiClient takes effect at once.
 */
using System;
using PmePaieApiClient.ApiClient;
using PmePaieApiClient.COMModels;
using PmePaieEdiHelper.ComModels;
using PmePaieEdiHelper.ComModels.EdiHelper;
using PmePaieEdiHelper.Core;
using PmePaieEdiHelper.Core.CustomException;
using PmePaieEdiHelper.Core.EdiHelper.TauxAT;
using PmePaieEdiHelper.Core.EdiHelper.Bpij;

namespace PmePaieEdiHelper
{
    public class EdiHelperManager : IEdiHelperManager
    {
        public EnEnvironement Environement { get; }
        
        public IAPIClient ApiClient { get; set; }

        public PmePaieEdiHelper.ComModels.EdiHelper.ITauxATHelper TauxATHelper { get; }
        
        public PmePaieEdiHelper.ComModels.EdiHelper.IBpijHelper BpijHelper { get; }
        
        private int LastHttpErrorCode { get; set; }

        private Exception LastException { get; set; }

        /// <summary>
        /// Errors are never cleared. The last HTTP code changes only on web errors, so after a
        /// plain error it still holds the code of an earlier failure.
        /// </summary>
        private void Log_onWebError(ApiClientException e)
        {
            LastException = e;
            LastHttpErrorCode = e.HttpStatusCode;
        }

        private void Log_onError(string message)
        {
            LastException = new Exception(message);
        }

        int IEdiHelperManager.LastHttpErrorCode => LastHttpErrorCode;

        /// <summary>
        /// Gives an empty string rather than null when no error has been recorded.
        /// </summary>
        string IEdiHelperManager.LastErrorMessage => LastException?.Message ?? string.Empty;

        public EdiHelperManager(EnEnvironement environement, string token)
        {
            Environement = environement;

            Log.OnError += Log_onError;
            Log.OnWebError += Log_onWebError;

            ApiClient = new ApiClient(new AuthorizationExternalBearerToken(token));

            TauxATHelper = new TauxATHelper(this);
            BpijHelper = new BpijHelper(this);
        }        
    }
}
