/*
 * Lists documents for one or more SIRETs over a date range and downloads a single document by its
 * token. The public listing call splits the range into windows of at most 31 days and follows each
 * window's pages. It folds every page into one response through MergeResponse, so a failed request
 * becomes a KO entry rather than an exception. Every request goes through Get, which sends the
 * declarant headers set through the interface and turns any failure into a logged error and a
 * default result. The base URL and the HTTP client are read from the owning manager on each call.
 */
using PmePaieApiClient.ApiClient;
using PmePaieEdiHelper.ComModels;
using PmePaieEdiHelper.ComModels.EdiHelper;
using PmePaieEdiHelper.ComModels.EdiHelper.Bpij;
using PmePaieEdiHelper.Core.CustomException;
using PmePaieEdiHelper.Models.EdiHelper.Bpij;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;

namespace PmePaieEdiHelper.Core.EdiHelper.Bpij
{
    internal class BpijHelper : PmePaieEdiHelper.ComModels.EdiHelper.IBpijHelper
    {
        private string SiretDeclarant { get; set; }
        private string NomDeclarant { get; set; }
        private string PrenomDeclarant { get; set; }

        private readonly EdiHelperManager _ediHelperManager;

        /// <summary>
        /// Built anew on each access from the manager's environment, which has no setter, so the
        /// base URL stays the same for the helper's lifetime.
        /// </summary>
        private EnvironnementConfigs _environnementConfigs => new EnvironnementConfigs(_ediHelperManager.Environement);

        private string _BpijApiUrl => _environnementConfigs.UrlBpij();


        /// <summary>
        /// Fetches one page of one window. The dates go into the path as year, month and day
        /// digits, and Sirets is placed in the query string exactly as given. Returns null when Get
        /// fails.
        /// </summary>
        private BpijResponse GetListBpij(string Sirets, DateTime StartDate, DateTime EndDate, int Page)
        {
            string url = string.Format("list/{0}/{1}?sirets={2}&page={3}"
                                        , StartDate.ToString("yyyMMdd")
                                        , EndDate.ToString("yyyMMdd")
                                        , Sirets
                                        , Page);
            return Get<BpijResponse>(url);
        }

        public IBpijResponse GetListBpij(string Sirets, DateTime StartDate, DateTime EndDate)
        {
            // Windows include both ends: a window starting on day 1 ends on day 31, and the next
            // one starts on day 32. The last window is cut at EndDate. If StartDate is after
            // EndDate the loop never runs and the method returns null.
            DateTime periodeCalcul = StartDate;
            BpijResponse returnResponse = null;
            while (periodeCalcul <= EndDate)
            {
                DateTime endPeriode = periodeCalcul.AddDays(1 * 30);
                if (endPeriode > EndDate)
                    endPeriode = EndDate;
                BpijResponse tempResponse = GetListBpij(Sirets, periodeCalcul, endPeriode, 1);
                returnResponse = MergeResponse(Sirets, periodeCalcul, endPeriode, returnResponse, tempResponse);
                if (tempResponse != null)
                {
                    // Further pages are requested until currentPage reaches countPage. A failed
                    // page gives null, which MergeResponse records as KO and which also stops the
                    // paging of this window.
                    while (tempResponse != null && tempResponse.currentPage < tempResponse.countPage)
                    {
                        tempResponse = GetListBpij(Sirets, periodeCalcul, endPeriode, tempResponse.currentPage + 1);
                        returnResponse = MergeResponse(Sirets, periodeCalcul, endPeriode, returnResponse, tempResponse);
                    }
                }
                periodeCalcul = endPeriode.AddDays(1);
            }
            return returnResponse;
        }

        public string DownloadFile(string FileToken)
        {
            return Get<string>("download/" + FileToken);
        }

        /// <summary>
        /// Headers are rebuilt for each request from the current declarant properties, so values
        /// changed through the interface apply to the next call. Every failure goes to Log.Error,
        /// which raises the manager's error events, and the caller gets default(T), which is null
        /// for the response types.
        /// </summary>
        private T Get<T>(string subUrl)
        {
            try
            {
                ApiStandardHeader requestHeader = new ApiStandardHeader();
                requestHeader.AddHeader(HttpRequestHeader.Accept, "text/plain");
                requestHeader.AddHeader("DECLARANT-SIRET", SiretDeclarant);
                requestHeader.AddHeader("DECLARANT-NOM", NomDeclarant);
                requestHeader.AddHeader("DECLARANT-PRENOM", PrenomDeclarant);

                return WebServiceHelper.ConvertWebServiceResult<T>(_ediHelperManager.ApiClient.Get(_BpijApiUrl + subUrl, requestHeader));
            }
            catch (HttpRequestException e)
            {
                Log.Error(new ApiClientException(_ediHelperManager.ApiClient.LastHttpCode
                                                , _ediHelperManager.ApiClient.LastHttpErrorMessage
                                                ,e));
                return default(T);
            }
            catch (AggregateException e)
            {
                // Task-based failures arrive wrapped, so the inner exception is the one kept
                // inside the ApiClientException.
                Log.Error(new ApiClientException(_ediHelperManager.ApiClient.LastHttpCode
                                                , _ediHelperManager.ApiClient.LastHttpErrorMessage
                                                , e.InnerException));
                return default(T);
            }
            catch (Exception e)
            {
                Log.Error(e);
                return default(T);
            }
        }

        /// <summary>
        /// Folds Response2 into Response1 and returns Response1, which is changed in place. When
        /// Response1 is null, Response2 becomes the running result.
        /// </summary>
        private BpijResponse MergeResponse(string Sirets
                                            , DateTime StartPeriode
                                            , DateTime EndPeriode
                                            , BpijResponse Response1
                                            , BpijResponse Response2)
        {
            // A null page stands for a failed request. It is replaced by one KO entry with no
            // items, whose siret is the whole Sirets argument and whose message holds the window
            // bounds and the client's last HTTP error text.
            if (Response2 == null)
            {
                //Retourne une liste avec erreur HTTP
                Response2 = new BpijResponse();
                Response2.declarant = new BpijDeclarant();
                Response2.declarant.declares = new BpijDeclare[1];
                Response2.declarant.declares[0] = new BpijDeclare();
                Response2.declarant.declares[0].siret = Sirets;
                Response2.declarant.declares[0].status = BpijDeclareStatus.KO;
                Response2.declarant.declares[0].message = string.Format("Période du {0} au {1}.\r\n{2}"
                                                                        , StartPeriode
                                                                        , EndPeriode
                                                                        , _ediHelperManager.ApiClient.LastHttpErrorMessage);
                Response2.declarant.declares[0].bpijItems = new BpijItem[0];
            }

            if (Response1 == null)
                return Response2;

            //Fusionne les responses
            foreach (var declare in Response2.declarant.declares)
            {
                // Entries are matched by exact siret. A matched entry gets the new items appended.
                // A KO page marks it KO for good: the messages are joined with a line break if it
                // was already KO, and otherwise the new message replaces the earlier one. An entry
                // with an unmatched siret is appended as a new entry.
                BpijDeclare existDeclare = Response1.declarant.declares.FirstOrDefault(r => r.siret == declare.siret);
                if (existDeclare != null)
                {
                    existDeclare.bpijItems = existDeclare.bpijItems.Concat(declare.bpijItems).ToArray();
                    if (declare.status == BpijDeclareStatus.KO)
                    {
                        existDeclare.message = existDeclare.status == BpijDeclareStatus.KO
                                                ? existDeclare.message + "\r\n" + declare.message
                                                : declare.message;
                        existDeclare.status = BpijDeclareStatus.KO;
                    }
                    continue;
                }
                Response1.declarant.declares = Response1.declarant.declares.Append(declare).ToArray();
            }
            return Response1;
        }

        public BpijHelper(EdiHelperManager ediHelperManager)
        {

            _ediHelperManager = ediHelperManager;
        }

        /// <summary>
        /// These explicit implementations let COM callers set the declarant values that Get reads
        /// on each request.
        /// </summary>
        string IBpijHelper.SiretDeclarant { get => this.SiretDeclarant; set => this.SiretDeclarant = value; }
        string IBpijHelper.NomDeclarant { get => this.NomDeclarant; set => this.NomDeclarant = value; }
        string IBpijHelper.PrenomDeclarant { get => this.PrenomDeclarant; set => this.PrenomDeclarant = value; }
    }
}
