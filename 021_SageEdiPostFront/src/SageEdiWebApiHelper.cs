/*
 * Wraps the EDI web services behind an OAuth session. OAuthHelper owns the access token and the
 * connection state, and it creates OAuthApiHelper, OAuthPasHelper and OAuthAuthApiHelper with
 * itself as their only link. Each helper opens a fresh WebClient per request and takes its base
 * URL from EnvironmentConfigs built on the manager's current environment. It sets headers from the
 * token or through OAuthHelper.SetFrontApiAuthorizationHeaders and converts the reply through
 * WebServiceHelper. The helpers read AccessToken at call time, so a Connect comes first, and many
 * failures are logged or stored on the manager instead of thrown.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Configuration;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Sage.Edi.Declarations.Data.Common;
using Sage.EdiPostFront.AuthApiModels;
using Sage.EdiPostFront.ComModels;
using Sage.EdiPostFront.ComModels.Pas.PasRequest;
using Sage.EdiPostFront.ComModels.Pas.PasResultCrm;
using Sage.EdiPostFront.Core;
using Sage.EdiPostFront.Extensions;
using Sage.EdiPostFront.OAuthModels;
using Sage.EdiPostFront.PasModels.PasRequest;
using Sage.EdiPostFront.PasModel.PasResultCrm;
using Sage.EdiPostFront.OAuthProviders.Helpers;
using Sage.EdiPostFront.OAuthProviders.Contracts;
using System.Security.Claims;
using LazyCache;

#endregion

namespace Sage.EdiPostFront
{
    /// <summary>
    /// Calls the EDI portal and EDI Online OAuthClient endpoints with a bearer token, and caches
    /// the user's account information per token.
    /// </summary>
    public class OAuthApiHelper : IOAuthApiHelper
    {
        private readonly OAuthHelper _oAuthHelper;
        /// <summary>
        /// Cache lifetime in seconds for user info. A missing, unparsable or zero setting gives
        /// 3600, and a negative setting turns caching off because GetClientUserInfos only adds an
        /// entry when the delay is positive.
        /// </summary>
        private readonly int _expirationDelay;

#pragma warning disable S4487
        /// <summary>
        /// Rebuilt on each read from the manager's current environment, so URLs follow an
        /// environment change without recreating the helper.
        /// </summary>
        private EnvironmentConfigs _environnementConfigs
#pragma warning restore S4487
        {
            get { return new EnvironmentConfigs(_oAuthHelper.Manager.Environement); }
        }

        public OAuthApiHelper(OAuthHelper oAuthHelper)
        {
            _oAuthHelper = oAuthHelper;

            if (!int.TryParse(ConfigurationManager.AppSettings["EdiPostFront.CacheExpirationDelay"], out _expirationDelay) || _expirationDelay == 0)
            {
                _expirationDelay = 3600;
            }
        }



        public OAuthDsnInformer[] GetIndicatorByPeriodSiren(string StartDate, string EndDate, string Siret)
        {
            // DateTime.Parse uses the current culture and throws FormatException on unreadable
            // input; nothing here catches it.
            var startDate = System.DateTime.Parse(StartDate);
            var endDate = System.DateTime.Parse(EndDate);
            return GetIndicatorByPeriodSiren(startDate, endDate, Siret);
        }
        public OAuthDsnInformer[] GetIndicatorByPeriodSiren(DateTime StartDate, DateTime EndDate, string Siret)
        {
            // Round-tripping through the short date string drops the time of day. The end moves to
            // midnight of the following day so that the whole end day falls inside the range; for
            // example, an end of 14:30 on a given day becomes 00:00 on the next day.
            StartDate = Convert.ToDateTime(StartDate.ToShortDateString());
            EndDate = Convert.ToDateTime(EndDate.AddDays(1).ToShortDateString());

            // The :s format writes sortable ISO 8601 times with no zone. The Siret argument is
            // sent as the Siren query parameter, and errors are logged and give null.
            return TryGet<OAuthDsnInformer[]>($"Dsn/GetIndicatorByPeriodSiren?StartDate={StartDate:s}&EndDate={EndDate:s}&Siren={Siret}");
        }

        /// <summary>
        /// An OAuthDsnInformer[] is returned as IDsnInformer[] through array covariance.
        /// </summary>
        IDsnInformer[] IOAuthApiHelper.GetIndicatorByPeriodSiren(string StartDate, string EndDate, string Siret)
        {
            return this.GetIndicatorByPeriodSiren(StartDate, EndDate, Siret);
        }


        public string GetUrlConnectToEdiOnline()
        {
            var cmd = $"Url/GetUrlConnectToEdiOnline";
            // The request goes to the EDI Online base URL, and TryGet turns any failure into a
            // logged null.
            return TryGet<string>(cmd, true);
        }
        string IOAuthApiHelper.GetUrlConnectToEdiOnline()
        {
            return  this.GetUrlConnectToEdiOnline();
        }

        /// <summary>
        /// Catches only WebException and returns null without logging; a failure while converting
        /// the reply still propagates. The login proxy's callback relies on this method.
        /// </summary>
        public string TryGetUrlConnectToEdiOnline()
        {
            try
            {
                var cmd = $"Url/GetUrlConnectToEdiOnline";
                return Get<string>(cmd, true);
            }
            catch (WebException)
            {
                return null;
            }
        }



        public string GetUrlConnectToEdiOnlineDsnWithFilter(long DsnFilter, string StartDate, string EndDate, string Siret)
        {
            var startDate = System.DateTime.Parse(StartDate);
            var endDate = System.DateTime.Parse(EndDate);
            return this.GetUrlConnectToEdiOnlineDsnWithFilter(DsnFilter, startDate, endDate, Siret);
        }
        /// <summary>
        /// The interface's int filter widens to long here.
        /// </summary>
        string IOAuthApiHelper.GetUrlConnectToEdiOnlineDsnWithFilter(int DsnFilter, string StartDate, string EndDate, string Siret)
        {
            return GetUrlConnectToEdiOnlineDsnWithFilter(DsnFilter, StartDate, EndDate, Siret);
        }

        public string GetUrlConnectToEdiOnlineDsnWithFilter(long DsnFilter, DateTime StartDate, DateTime EndDate, string Siret)
        {
            var cmd = $"Url/GetUrlConnectToEdiOnlineDsnWithFilter?filters={DsnFilter}&StartDate={StartDate:s}&EndDate={EndDate:s}&Siren={Siret}";
            return TryGet<string>(cmd, true);
        }


        /// <summary>
        /// Non-throwing variant: a failed request yields null and nothing is cached.
        /// </summary>
        public IClientUserInfos GetClientUserInfos()
        {
            return GetClientUserInfos(false);
        }

        /// <summary>
        /// Static, so one cache serves every helper in the process; entries are kept apart by the
        /// hashed access token.
        /// </summary>
        private static readonly IAppCache _userInfoCache = new CachingService();

        /// <summary>
        /// Returns the cached entry for the current token when there is one, and otherwise fetches
        /// it. Only a result with a non-empty CodeOctave is stored, so an unregistered account is
        /// fetched again on the next call. Each call that returns such a result re-adds it with a
        /// new absolute expiry of now plus the delay. Any exception removes the token's entry and
        /// is then rethrown.
        /// </summary>
        internal IClientUserInfos GetClientUserInfos(bool exceptionOnError)
        {
            string cachekey = GetCacheKey(_oAuthHelper.AccessToken);
            try
            {
                IClientUserInfos userInfoResult =  _userInfoCache.Get<IClientUserInfos>(cachekey) ?? InitUserInfo(exceptionOnError);
                if (!string.IsNullOrEmpty(userInfoResult?.CodeOctave) && _expirationDelay > 0)
                {
                    var expirationDateTime = DateTimeOffset.Now.AddSeconds(_expirationDelay);
                    _userInfoCache.Add<IClientUserInfos>(cachekey, userInfoResult, expirationDateTime);
                }
                return userInfoResult;
            }
            catch
            {
                _userInfoCache.Remove(cachekey);
                throw;
            }
        }

        /// <summary>
        /// The cache key is the base64 SHA-256 of the token. A null token hashes as the empty
        /// string, so all null-token calls share one key.
        /// </summary>
        private static string GetCacheKey(string accessToken)
        {
            using (var sha = System.Security.Cryptography.SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(accessToken ?? string.Empty));
                return Convert.ToBase64String(hash);
            }
        }

        IClientUserInfos IOAuthApiHelper.GetClientUserInfos()
        {
            return GetClientUserInfos();
        }

        internal IClientUserInfos InitUserInfo(bool exceptionOnError)
        {
            // Get lets web and conversion errors reach the caller, while TryGet logs them and
            // returns null.
            if (exceptionOnError)
            {
                return Get<ClientUserInfos>("RegisterAccount/GetClientUserInfos");
            }
            else
            {
                return TryGet<ClientUserInfos>("RegisterAccount/GetClientUserInfos");
            }
        }

        public string GetUsers()
        {
            return TryGet<string>("ClientUsers/GetUsers");
        }

        private string oAuthApiUrl => _environnementConfigs.UrlEdiPortal + "OAuthClient/";
        private string oAuthApiEdiOnlineUrl => _environnementConfigs.UrlEdiOnlinePortal + "OAuthClient/";

        /// <summary>
        /// Each call opens a new WebClient with UTF-8 decoding and the bearer token read at call
        /// time. DownloadString throws WebException on a non-success status or a network error.
        /// </summary>
        private T Get<T>(string suburl, bool ediOnline = false)
        {

            using (var webClient = new WebClient() { Encoding = Encoding.UTF8 })
            {
                webClient.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + _oAuthHelper.AccessToken);
                var url = (ediOnline ? oAuthApiEdiOnlineUrl : oAuthApiUrl) + suburl;
                string result = webClient.DownloadString(url);
                return WebServiceHelper.ConvertWebServiceResult<T>(result);
            }
        }

        /// <summary>
        /// Every exception, conversion ones included, is logged by message and replaced by
        /// default(T), which is null for the reference types requested here.
        /// </summary>
        private T TryGet<T>(string suburl, bool ediOnline = false)
        {
            try
            {
                return Get<T>(suburl, ediOnline);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                return default(T);
            }
        }
    }
}

namespace Sage.EdiPostFront
{
    /// <summary>
    /// Calls the authentication API to identify the current user or platform, with headers chosen
    /// by the manager's authorisation type.
    /// </summary>
    public class OAuthAuthApiHelper
    {
        private readonly OAuthHelper _oAuthHelper;
#pragma warning disable S4487
        private EnvironmentConfigs _environnementConfigs
#pragma warning restore S4487
        {
            get { return new EnvironmentConfigs(_oAuthHelper.Manager.Environement); }
        }

        public OAuthAuthApiHelper(OAuthHelper oAuthHelper)
        {
            _oAuthHelper = oAuthHelper;
        }

        private string AuthApiUrl => _environnementConfigs.UrlAuthApi;

        public string ApiKey { get; set; }

        public UserInfos Authenticate()
        {
            // Returns null when the request or its conversion fails, because Get catches every
            // exception.
            return Get<UserInfos>("/EdiAuthenticate");
        }

        public UserInfos AuthenticateReader()
        {
            // The same call with the canread query flag appended.
            return Get<UserInfos>("/EdiAuthenticate?canread");
        }

        public ClientPlatform AuthenticatePlatform()
        {
            return Get<ClientPlatform>("/EdiAuthenticate/ClientPlatform");
        }


        private T Get<T>(string urlPath)
        {
            try
            {
                using (var webClient = new WebClient() { Encoding = Encoding.UTF8 })
                {

                    // Throws for an unhandled authorisation type or a missing platform
                    // certificate, and inside this try either case becomes a logged null result.
                    _oAuthHelper.SetFrontApiAuthorizationHeaders(webClient, TypeFlux.EdiAuth_RD);

                    // Only the cloud ID modes also add the flow type header, under its literal
                    // name; the other modes rely on the headers set just above.
                    switch (_oAuthHelper.Manager.AuthorisationType)
                    {
                        case enAuthorisationType.CloudIDOAUthStd:
                        case enAuthorisationType.CloudIDOAUthSage:
                            webClient.Headers.Add("X-EDIAUTH-TYPEFLUX", TypeFlux.EdiAuth_RD.ToString());
                            break;
                    }

                    webClient.Headers.Add(HttpRequestHeader.Accept, "application/json");
                    // Without a key set by the caller, the environment's key is sent.
                    webClient.Headers.Add("X-API-Key", ApiKey ?? _oAuthHelper.Manager.Environement.GetEdiAuthenticationApiKey());

                    string result = webClient.DownloadString(AuthApiUrl + urlPath);
                    return WebServiceHelper.ConvertWebServiceResult<T>(result);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return default(T);
            }
        }

    }

}



namespace Sage.EdiPostFront
{
    /// <summary>
    /// Owns the OAuth session: the token, scope, client id and public key, the connect and
    /// disconnect state, and the helpers that issue API calls with that session.
    /// </summary>
    public class OAuthHelper : IOAuthHelper
    {
#pragma warning disable S1075
        public const string RequestHeaderKeyCodeOctave = "X-EDIAUTH-ASCUSTOMER";
        public const string RequestHeaderKeyTypeFlux = "X-EDIAUTH-TYPEFLUX";
#pragma warning restore S1075
        /// <summary>
        /// Passed to ConfigureAwait so that continuations resume on the captured synchronization
        /// context, if there is one.
        /// </summary>
        private const bool continueOnCapturedContext = true;
        /// <summary>
        /// ErrorDescription value that CheckNotRegisteredUserException treats as a not-registered
        /// user.
        /// </summary>
        private const string NotRegistered = "not_registered";
        private const string DefaultTemplateName = "sagefrglobal";

        private readonly EdiPostFrontManager _manager;
        private readonly OAuthApiHelper _apiCall;
        /// <summary>
        /// Holds 0 while an operation runs, 1 on success and -1 on failure, and is exposed through
        /// IOAuthHelper.ConnectCompleted; _disconnectCompleted follows the same scheme.
        /// </summary>
        private int _connectCompleted;
        private int _disconnectCompleted;

        private EdiPortalWebBrowser _ediWebBrowser;
        /// <summary>
        /// Set by GetUserInfo: true when the last user-info fetch threw.
        /// </summary>
        private bool GetUserInfoFailed;

        public OAuthApiHelper ApiCall => _apiCall;
        public OAuthPasHelper PasCall { get; }
        public OAuthAuthApiHelper AuthApiCall { get; }
        public EdiPostFrontManager Manager => _manager;

        public string AccessToken { get; set; }
        public string Scope { get; set; }

        public string ClientId { get; set; }

        public string PublicKey { get; set; }

        internal string ConnectTemplateName { get; set; }

        public Dictionary<string, string> ExtraParameters { get; set; }

#pragma warning disable S4487
        private EnvironmentConfigs _environnementConfigs
#pragma warning restore S4487
        {
            get { return new EnvironmentConfigs(_manager.Environement); }
        }

        /// <summary>
        /// The last user info fetched; it keeps its previous value when a fetch throws.
        /// </summary>
        public IClientUserInfos UserInfo { get; private set; }

        /// <summary>
        /// Filled as an out argument each time a proxy is created, so LoginResultDetails is empty
        /// until then.
        /// </summary>
        private Func<string> _getLoginResultDetails;
        public string LoginResultDetails
        {
            get
            {
                return _getLoginResultDetails != null ? _getLoginResultDetails.Invoke() : string.Empty;
            }
        }

        public OAuthHelper(EdiPostFrontManager manager)
        {
            _manager = manager;
            // The helpers receive this instance and read Manager and AccessToken only when they
            // make a call, so they can be built before any token exists.
            _apiCall = new OAuthApiHelper(this);

            PasCall = new OAuthPasHelper(this);

            AuthApiCall = new OAuthAuthApiHelper(this);

            ConnectTemplateName = ConfigurationManager.AppSettings["EdiPostFront.ConnectTemplateName"] ?? DefaultTemplateName;

        }

        /// <summary>
        /// Created on first use: its WPF window must stay off every path that opens no window.
        /// </summary>
        private EdiPortalWebBrowser EdiWebBrowser => _ediWebBrowser ?? (_ediWebBrowser = new EdiPortalWebBrowser { UrlEdiOnlinePortal = _environnementConfigs.UrlEdiOnlinePortal });


        /// <summary>
        /// Builds a new proxy on each call, and each call also replaces _getLoginResultDetails. The
        /// callback uses its token argument only to test for emptiness, while the URL request
        /// itself reads the AccessToken property.
        /// </summary>
        private IIdentityServiceProxy CreateIdentityServiceProxy(bool userInteract = false)
        {
            Func<string, string> getEdiOnlineUrl = (token) => string.IsNullOrEmpty(token) ? string.Empty : _apiCall.TryGetUrlConnectToEdiOnline();
            return _manager.CreateIdentityServicePrvider(ClientId, Scope, ExtraParameters, userInteract, getEdiOnlineUrl, out _getLoginResultDetails);
        }

        public void SetFrontApiAuthorizationHeaders(WebClient client, TypeFlux typeFlux)
        {
            // Cloud ID modes send the token with the bearer prefix, plus the customer code header
            // when the code is known. SageIDOAuth sends an encrypted credential with the basic
            // prefix. PlatformCertificate sends the certificate token, base64-encoded, with the
            // platform prefix and the customer code header. Any other type throws.
            switch (Manager.AuthorisationType)
            {
                case enAuthorisationType.CloudIDOAUthStd:
                case enAuthorisationType.CloudIDOAUthSage:
                    // The token is read through Manager.OAuthHelper, not through this instance
                    // directly.
                    client.Headers.Add(HttpRequestHeader.Authorization, SecurityConstants.BearerPrefix + Manager.OAuthHelper.AccessToken);
                    if (!string.IsNullOrEmpty(Manager.CustomerCode))
                    {
                        client.Headers.Add(RequestHeaderKeyCodeOctave, Manager.CustomerCode);
                    }
                    break;
                case enAuthorisationType.SageIDOAUth:
                    var crypted = CreateCryptoToken(typeFlux);
                    client.Headers.Add(HttpRequestHeader.Authorization, SecurityConstants.BasicPrefix + crypted);
                    break;
                case enAuthorisationType.PlatformCertificate:
                    // Throws when the platform certificate has not been loaded.
                    var basicPlatform = Convert.ToBase64String(Encoding.UTF8.GetBytes(Manager.PlatformCertificateHelper.CreateTokenCertificate()));
                    client.Headers.Add(HttpRequestHeader.Authorization, SecurityConstants.PlatformPrefix + basicPlatform);
                    if (!string.IsNullOrEmpty(Manager.CustomerCode))
                    {
                        client.Headers.Add(RequestHeaderKeyCodeOctave, Manager.CustomerCode);
                    }
                    break;
                default:
                    throw new Exception("Type d'authorisation non géré par EdiPostFront");
            }
        }

        /// <summary>
        /// Encrypts the customer code with the RSA public key held in PublicKey (XML form) using
        /// OAEP padding. It then packs the result with the flow type and the SSO token into an
        /// EdiAuthorizationCredential and returns that JSON, as UTF-8 bytes, in base64. A null
        /// CustomerCode makes Encoding.GetBytes throw.
        /// </summary>
        public string CreateCryptoToken(TypeFlux typeFlux)
        {
            byte[] encrypted;
            var toEncrypt = Encoding.UTF8.GetBytes(Manager.CustomerCode);
            // The provider generates a 4096-bit key that FromXmlString then replaces. Clearing
            // PersistKeyInCsp in finally means the key is not kept in the key container when the
            // provider is disposed.
            using (var rsa = new System.Security.Cryptography.RSACryptoServiceProvider(4096))
            {
                try
                {
                    rsa.FromXmlString(PublicKey);
                    encrypted = rsa.Encrypt(toEncrypt, true);
                }
                finally
                {
                    rsa.PersistKeyInCsp = false;
                }
            }

            var eac = new Sage.Edi.Declarations.Data.Common.EdiAuthorizationCredential
            {
                CodeOctave = Convert.ToBase64String(encrypted),
                TypeFlux = typeFlux,
                TokenSSO = AccessToken
            };
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(eac)));
        }

        public bool Connect(bool userInteraction)
        {
            // Runs ConnectAsync through AsyncUtil.StartSTATaskInvoke and blocks until its result
            // is ready.
            return AsyncUtil.StartSTATaskInvoke(async () => await ConnectAsync(userInteraction)).Result;
        }

        public void Disconnect()
        {
            AsyncUtil.StartSTATaskInvoke(() => DisconnectAsync()).Wait();
        }

        bool IOAuthHelper.Connect(bool userInteraction)
        {
            return this.Connect(userInteraction);
        }

        void IOAuthHelper.Disconnect()
        {
            this.Disconnect();
        }

        public async Task<bool> ConnectAsync(bool userInteraction)
        {
            try
            {
                // Resets the state and the manager's last error first, so that afterwards
                // LastException reflects only this attempt.
                _connectCompleted = 0;

                _manager.LastException = null;
                _manager.LastErrorMessage = string.Empty;

                // With userInteraction the proxy may show a login. The token is stored before the
                // user check, because that check reads it.
                AccessToken = await CreateIdentityServiceProxy(userInteraction).GeAccessTokenAsync().ConfigureAwait(continueOnCapturedContext);
                if(_manager.CheckEdiUser && !HandleUserInfos(userInteraction))
                {
                    // DisconnectAsync resets LastException, so from here the outcome depends only
                    // on whether disconnecting fails.
                    await this.DisconnectAsync().ConfigureAwait(continueOnCapturedContext);
                }
            }
            catch (Exception ex)
            {
                // A not-registered error is absorbed after EDI Online is opened and leaves
                // LastException null, while any other error is kept.
                Exception resultException = CheckNotRegisteredUserException(ex);
                if(resultException != null)
                {
                    if (!string.IsNullOrEmpty(AccessToken))
                    {
                        await this.DisconnectAsync().ConfigureAwait(continueOnCapturedContext);
                    }
                    // Assigned after DisconnectAsync, because that call clears LastException.
                    _manager.LastException = resultException;
                }
            }

            // Example: a token obtained for a registered user gives 1 and true, while a proxy
            // failure gives -1 and false.
            _connectCompleted = _manager.LastException == null ? 1 : -1;
            return _manager.LastException == null;
        }



        /// <summary>
        /// Uses no ConfigureAwait, so the callback runs on the caller's captured context.
        /// </summary>
        public async Task ConnectAsync(bool userInteraction, Action<bool> onCompleted)
        {
            var requestSuccess = await ConnectAsync(userInteraction);
            if (onCompleted != null)
            {
                onCompleted(requestSuccess);
            }
        }

        public async Task DisconnectAsync()
        {
            try
            {
                _disconnectCompleted = 0;

                _manager.LastException = null;
                _manager.LastErrorMessage = string.Empty;

                // The token is cleared before the proxy call, so even a failed disconnect leaves
                // no token for later requests.
                AccessToken = string.Empty;
                // Uses a non-interactive proxy.
                await CreateIdentityServiceProxy().DisconnectAsync().ConfigureAwait(continueOnCapturedContext);
                _disconnectCompleted = 1;
            }
            catch (Exception ex)
            {
                _manager.LastException = ex;
                _disconnectCompleted = -1;
            }
        }

        public async Task DisconnectAsync(Action onCompleted)
        {
            await this.DisconnectAsync().ConfigureAwait(continueOnCapturedContext);
            if (onCompleted != null)
            {
                onCompleted();
            }
        }

        /// <summary>
        /// Returns false only when interaction is allowed, the first fetch succeeded, and the
        /// account still lacks a CodeOctave after EDI Online is opened and a second fetch is made.
        /// It returns true without a token, after a failed first fetch, or without interaction. The
        /// second fetch uses the non-throwing path, and since unregistered results are never cached
        /// it asks the server again.
        /// </summary>
        private bool HandleUserInfos(bool userInteraction)
        {
            if(!string.IsNullOrEmpty(AccessToken))
            {
                GetUserInfo(true);
                if(!GetUserInfoFailed && userInteraction && !CheckRegistrationUser())
                {
                    OpenEdiOnline();
                    GetUserInfo(false);
                    if(!CheckRegistrationUser())
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private Exception CheckNotRegisteredUserException(Exception ex)
        {
            // Matches only when the inner exception is an OAuthSageIDWebException with the
            // not_registered description; the type of the outer exception is not checked.
            if (ex.InnerException is SageID.OAuthClientLibrary.Interfaces.Exceptions.OAuthSageIDWebException oaWebEx && oaWebEx.ErrorDescription == NotRegistered)
            {
                _manager.LastException = null;
                OpenEdiOnline();
                return null;
            }
            return ex;
        }

        private bool CheckRegistrationUser()
        {
            // A user counts as registered when UserInfo has a non-empty CodeOctave.
            return !string.IsNullOrEmpty(UserInfo?.CodeOctave);
        }

        private void GetUserInfo(bool exceptionOnError)
        {
            try
            {
                UserInfo = _apiCall.GetClientUserInfos(exceptionOnError);
                // A null code leaves the manager's customer code unchanged.
                if(UserInfo?.CodeOctave != null)
                {
                    _manager.CustomerCode = UserInfo.CodeOctave;
                }
                GetUserInfoFailed = false;
            }
            catch
            {
                GetUserInfoFailed = true;
            }
        }

        public string UrlIndexAccount
        {
            get
            {
                var edi = _environnementConfigs.UrlEdiPortal;
                return edi + "Public/Account/IndexAccount.aspx?";
            }
        }

        /// <summary>
        /// Does nothing, and sets no message, when there is no token. The URL comes from the
        /// environment's EDI Online portal address, whereas the DSN variant asks the API for its
        /// URL.
        /// </summary>
        private void OpenEdiOnline()
        {
            if (string.IsNullOrEmpty(AccessToken))
            {
                return;
            }

            string urlConnect = _environnementConfigs.UrlEdiOnlinePortal + "#/?";

            if (string.IsNullOrEmpty(urlConnect))
            {
                _manager.LastErrorMessage = "Impossible d'obtenir l'url de connexion Edi Online.";
                return;
            }

            OpenEdiOnlineUrl(urlConnect);
        }

        void IOAuthHelper.OpenEdiOnline()
        {
            this.OpenEdiOnline();
        }

        public void OpenEdiOnlineDsnWithFilter(int dsnFilter, string startDate, string endDate, string siret)
        {
            if (string.IsNullOrEmpty(AccessToken))
            {
                return;
            }

            // The string dates are parsed here and may throw FormatException; a failed request
            // returns null and leads to the error message below.
            string urlConnect = _apiCall.GetUrlConnectToEdiOnlineDsnWithFilter(dsnFilter, startDate, endDate, siret);

            if (string.IsNullOrEmpty(urlConnect))
            {
                _manager.LastErrorMessage = "Impossible d'obtenir l'url de navigation Edi Online avec ses paramètres dsn.";
                return;
            }

            OpenEdiOnlineUrl(urlConnect);
        }


        void IOAuthHelper.OpenEdiOnlineDsnWithFilter(int DsnFilter, string StartDate, string EndDate, string Siret)
        {
            this.OpenEdiOnlineDsnWithFilter(DsnFilter, StartDate, EndDate, Siret);
        }

        private void OpenEdiOnlineUrl(string url)
        {
            // The browser is created on first use and receives the current token before it opens
            // the URL.
            EdiWebBrowser.SetAccessToken(AccessToken)
                .OpenEdiOnline(url);
        }

        /// <summary>
        /// Uses the throwing path, so on failure the token's cache entry is cleared, the exception
        /// is stored in LastException and null is returned.
        /// </summary>
        public IClientUserInfos GetEdiUserInfos()
        {
            try
            {
                return _apiCall.GetClientUserInfos(true);
            }
            catch (Exception ex)
            {
                _manager.LastException = ex;
                return null;
            }
        }

        public Claim[] GetSsoUserInfos()
        {
            try
            {
                // Uses the two-argument factory overload, and only providers that implement
                // IIdentityUserInfos can answer. A failure or an unsupported provider yields an
                // empty array.
                var proxy = _manager.CreateIdentityServicePrvider(ClientId, Scope);
                if (proxy is IIdentityUserInfos iui)
                {
                    return iui.GetUserInfo(AccessToken).ToArray();
                }
                else
                {
                    _manager.LastErrorMessage = "Méthode non implémentée pour ce mode d'authentification";
                }
            }
            catch (Exception ex)
            {
                _manager.LastException = ex;
            }
            return Array.Empty<Claim>();
        }

        public IdentityModel.Client.UserInfoResponse GetOpenIdUserInfos()
        {
            try
            {
                // An error response is still returned, with its error copied to the manager; null
                // comes only from an exception.
                var response = OpenIdHelper.GetOAuthUserInfosResponse(AccessToken);

                if (response.IsError)
                {
                    _manager.LastErrorMessage = response.Error;
                    _manager.LastException = response.Exception;
                }

                return response;
            }
            catch (Exception ex)
            {
                _manager.LastException = ex;
                return null;
            }
        }

        string IOAuthHelper.AccessToken
        {
            get
            {
                return this.AccessToken;
            }
            set
            {
                this.AccessToken = value;
            }
        }

        string IOAuthHelper.Scope
        {
            get
            {
                return this.Scope;
            }
            set
            {
                this.Scope = value;
            }
        }

        string IOAuthHelper.ClientId
        {
            get
            {
                return this.ClientId;
            }
            set
            {
                this.ClientId = value;
            }
        }

        IOAuthApiHelper IOAuthHelper.ApiCall => this.ApiCall;

        IOAuthPasHelper IOAuthHelper.PasCall => this.PasCall;

        int IOAuthHelper.ConnectCompleted => _connectCompleted;

        int IOAuthHelper.DisconnectCompleted => _disconnectCompleted;
    }
}


namespace Sage.EdiPostFront
{
    /// <summary>
    /// Calls the PAS API for account-creation requests with the front API authorization headers,
    /// without the flow type and API key headers that OAuthAuthApiHelper adds.
    /// </summary>
    public class OAuthPasHelper : IOAuthPasHelper
    {
        private readonly OAuthHelper _oAuthHelper;

#pragma warning disable S4487
        private EnvironmentConfigs _environnementConfigs
#pragma warning restore S4487
        {
            get { return new EnvironmentConfigs(_oAuthHelper.Manager.Environement); }
        }

        public OAuthPasHelper(OAuthHelper oAuthHelper)
        {
            _oAuthHelper = oAuthHelper;
        }

        private string PasApiUrl => _environnementConfigs.UrlPas;

        /// <summary>
        /// Envoie la demande de création de compte sur le portail auprès de PAS
        /// </summary>
        public PasRequestResponse RequestCrm(string Siret)
        {
            // The Siret is appended to the query string as given.
            return Get<PasRequestResponse>("/crm?siret=" + Siret);
        }

        IPasRequestResponse IOAuthPasHelper.RequestCrm(string Siret)
        {
            return this.RequestCrm(Siret);
        }

        /// <summary>
        /// Récpérer le résultat de la demande d'envoi de création de compte auprès de PAS
        /// </summary>
        public PasResultResponse GetCrm(string CrmId)
        {
            return Get<PasResultResponse>("/crm/" + CrmId);
        }

        IPasResultResponse IOAuthPasHelper.GetCrm(string CrmId)
        {
            return this.GetCrm(CrmId);
        }

        /// <summary>
        /// Every exception, including one from setting up the headers, is logged and gives
        /// default(T), so callers see null on failure.
        /// </summary>
        private T Get<T>(string subUrl)
        {
            try
            {
                using (var webClient = new WebClient() { Encoding = Encoding.UTF8 })
                {
                    _oAuthHelper.SetFrontApiAuthorizationHeaders(webClient,TypeFlux.EdiAuth_RD);
                    webClient.Headers.Add(HttpRequestHeader.Accept, "application/json");

                    string result = webClient.DownloadString(PasApiUrl + subUrl);
                    return WebServiceHelper.ConvertWebServiceResult<T>(result);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return default(T);
            }
        }
    }
}
