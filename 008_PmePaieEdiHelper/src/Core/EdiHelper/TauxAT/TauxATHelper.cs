/*
 * Calls the remote rate service in two steps. RequestCrm asks for a report for one SIRET and gets
 * back a ticket, then GetCrm fetches the result for that ticket. Both go through Get, which asks
 * for JSON from the environment's base URL and, on any failure, logs through Log.Error and returns
 * null.
 */
using PmePaieApiClient.ApiClient;
using PmePaieEdiHelper.ComModels;
using PmePaieEdiHelper.ComModels.EdiHelper.TauxAT;
using PmePaieEdiHelper.Core.CustomException;
using PmePaieEdiHelper.Models.EdiHelper.TauxAT;
using System;
using System.Net;
using System.Net.Http;

namespace PmePaieEdiHelper.Core.EdiHelper.TauxAT
{
    internal class TauxATHelper : PmePaieEdiHelper.ComModels.EdiHelper.ITauxATHelper
    {
        private readonly EdiHelperManager _ediHelperManager;
        
        private EnvironnementConfigs _environnementConfigs => new EnvironnementConfigs(_ediHelperManager.Environement);

        private string _tauxAtApiUrl => _environnementConfigs.UrlTauxAt();

        public ITauxAtResultResponse GetCrm(string CrmId)
        {
            // CrmId is the ticket returned by RequestCrm. The API root already ends with a slash.
            return Get<TauxAtResultResponse>(CrmId);
        }
        
        /// <summary>
        /// The SIRET is appended as given, so the request path is crm/ followed by the SIRET.
        /// </summary>
        public ITauxAtRequestResponse RequestCrm(string Siret)
        {
            return Get<TauxAtRequestResponse>("crm/" + Siret);
        }

        /// <summary>
        /// Unlike the listing helper, this one sends no declarant headers. HttpRequestException and
        /// AggregateException are wrapped with the client's last HTTP code and message, so the
        /// manager records that code. Any other exception keeps only its message.
        /// </summary>
        private T Get<T>(string subUrl)
        {
            try
            {
                ApiStandardHeader requestHeader = new ApiStandardHeader();
                requestHeader.AddHeader(HttpRequestHeader.Accept, "application/json");
                return WebServiceHelper.ConvertWebServiceResult<T>(_ediHelperManager.ApiClient.Get(_tauxAtApiUrl + subUrl, requestHeader));
            }
            catch (HttpRequestException e)
            {
                Log.Error(new ApiClientException(_ediHelperManager.ApiClient.LastHttpCode, _ediHelperManager.ApiClient.LastHttpErrorMessage ,e));
                return default(T);
            }
            catch (AggregateException e)
            {
                Log.Error(new ApiClientException(_ediHelperManager.ApiClient.LastHttpCode, _ediHelperManager.ApiClient.LastHttpErrorMessage, e.InnerException));
                return default(T);
            }
            catch (Exception e)
            {
                Log.Error(e);
                return default(T);
            }
        }

        public TauxATHelper(EdiHelperManager ediHelperManager)
        {
            _ediHelperManager = ediHelperManager;
        }
    }
}
