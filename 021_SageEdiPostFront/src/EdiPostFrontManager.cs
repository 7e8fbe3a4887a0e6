using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Sage.EdiPostFront.ComModels;
using Sage.EdiPostFront.Core;
using Sage.EdiPostFront.OAuthProviders.Contracts;

namespace Sage.EdiPostFront
{
    /// <summary>
    /// Entry point holding the environment, the auth settings and the last-error state. Helpers are
    /// created on first read and reused.
    /// </summary>
    public class EdiPostFrontManager : IEdiPostFrontManager
    {	
	    private OAuthHelper _oAuthHelper;        
        private PlatformCertificateHelper _platformCertificateHelper;
        private PostAzureHelper _postAzureHelper;
        private EdiFpocClient _ediFpocClient;

        #region Propriétés publiques

        public IEdiFpocClient EdiFpocClient
        {
            get
            {
                if (_ediFpocClient == null)
                {
                    _ediFpocClient = new EdiFpocClient(this);
                }
                return _ediFpocClient;
            }
        }

        /// <summary>
        /// Exception de la dernière erreur rencontrer durant l'execution de la méthode.
        /// </summary>
        public Exception LastException { get; set; }

        /// <summary>
        /// Message d'erreur retourné par le serveur
        /// </summary>
        public string LastErrorMessage { get; set; }

        /// <summary>
        /// Code d'erreur retourné par le serveur
        /// </summary>
        public int LastHttpErrorCode { get; set; }

        public string CustomerCode { get; set; }

        /// <summary>
        /// Les services doivent ils utilsie le serveur distant
        /// </summary>
        public bool OnLine { get; set; }

        /// <summary>
        /// The setter has no side effects yet; it only avoids assigning an equal value.
        /// </summary>
        enEnvironement _environement;
        public enEnvironement Environement
        {
            get { return _environement; }
            set
            {
                if (value != _environement)
                {
                    _environement = value;
                }
            }
        }

        /// <summary>
        /// Indique le type d'authentification
        /// </summary>
        public enAuthorisationType AuthorisationType { get; set; }

        /// <summary>
        /// Indique si le login cloud Id est utilisé pour le flux OAUTH SSO ou OAUTH
        /// </summary>
        private bool? _useSsoCloudID;
        /// <summary>
        /// An explicitly set value wins. Otherwise it is true only for CloudIDOAUthStd and
        /// CloudIDOAUthSage.
        /// </summary>
        public bool UseSsoCloudID
        {
            get
            {
                if (_useSsoCloudID.HasValue)
                    return _useSsoCloudID.Value;
                switch (AuthorisationType)
                {
                    case enAuthorisationType.CloudIDOAUthStd:
                    case enAuthorisationType.CloudIDOAUthSage:
                        return true;
                    default:
                        return false;
                }
            }
            set
            {
                _useSsoCloudID = value;
            }
        }

        /// <summary>
        /// Le proxy a utilisé
        /// </summary>
        private IWebProxy _proxy;
        /// <summary>
        /// On first read this takes the process-wide default proxy and gives it the current Windows
        /// user's credentials, which also changes the shared default. It stays null when there is
        /// no default proxy.
        /// </summary>
        public IWebProxy Proxy
        {
            get
            {
                if (_proxy == null)
                {
                    if (WebRequest.DefaultWebProxy != null)
                        WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultCredentials;
                    _proxy = WebRequest.DefaultWebProxy;
                }
                return _proxy;
            }
            set
            {
                _proxy = value;
            }
        }

        // Par défaut c'est activé.
        public bool CheckEdiUser { get; set; } = true;
        #endregion

        /// <summary>
        /// Dev environment with empty scope, client id and customer code.
        /// </summary>
        public EdiPostFrontManager() : this(enEnvironement.Dev, "", "", "")
		{
		}

        /// <summary>
        /// The chained constructor sets CloudIDOAUthSage first; this body then switches it to
        /// SageIDOAUth. No audience parameter is passed.
        /// </summary>
        public EdiPostFrontManager(enEnvironement environement, string scope, string clientId, string customerCode) : this(environement, scope, clientId, customerCode, new Dictionary<string, string>())
        {
            AuthorisationType = enAuthorisationType.SageIDOAUth;
        }

        public EdiPostFrontManager(enEnvironement environement, string scope, string clientId, string customerCode, Dictionary<string, string> loginExtraParameters)
        {
            // These Log events are static and are never unsubscribed. Every live manager therefore
            // records every logged error, and the events keep each manager reachable.
            Log.onError += Log_onError;
            Log.onWebError += Log_onWebError;

            // Only a default: the factory's object initializer runs after this constructor and
            // overwrites it.
            AuthorisationType = enAuthorisationType.CloudIDOAUthSage;
            Environement = environement;
            CustomerCode = customerCode;
            OAuthHelper.Scope = scope;
            OAuthHelper.ClientId = clientId;            
            OAuthHelper.ExtraParameters = loginExtraParameters;
            if (!InternetExplorerBrowserEmulation.IsBrowserEmulationSet())
            {
                InternetExplorerBrowserEmulation.SetBrowserEmulationVersion();
            }
        }

        /// <summary>
        /// A status of 0 means no response was received, for example when the connection failed.
        /// LastErrorMessage is not touched here.
        /// </summary>
        private void Log_onWebError(WebException e)
        {
            LastException = e;
            LastHttpErrorCode =  (e.Response == null) ? 0 : (int)((HttpWebResponse)e.Response).StatusCode;
        }

        /// <summary>
        /// LastHttpErrorCode keeps its previous value for non-HTTP errors.
        /// </summary>
        private void Log_onError(string message)
        {
            LastException = new Exception(message);
        }

        /// <summary>
        /// OAuth login helper
        /// </summary>
        public OAuthHelper OAuthHelper
        {
            get
            {
                if (_oAuthHelper == null)
                {
                    _oAuthHelper = new OAuthHelper(this);
                    
                }
                return _oAuthHelper;
            }
        }

        /// <summary>
        /// PlatformCertificate auth helper
        /// </summary>
        public IPlatformCertificateHelper PlatformCertificateHelper
        {
            get
            {
                if (_platformCertificateHelper == null)
                {
                    _platformCertificateHelper = new PlatformCertificateHelper();
                }
                return _platformCertificateHelper;
            }
        }

        /// <summary>
        /// Azure post helper
        /// </summary>
        public PostAzureHelper PostAzureHelper
        {
            get
            {
                if (_postAzureHelper == null)
                {
                    _postAzureHelper = new PostAzureHelper(this);
                }
                return _postAzureHelper;
            }
        }


        #region Impléménation interface
        enEnvironement IEdiPostFrontManager.Environement { get => Environement; set => Environement = value; }
        IOAuthHelper IEdiPostFrontManager.OAuthHelper => OAuthHelper;

        /// <summary>
        /// This differs from the public LastErrorMessage property. Through the interface, a
        /// non-empty server response body takes precedence over the exception message.
        /// </summary>
        string IEdiPostFrontManager.LastErrorMessage
        {
            get
            {
                var message = LastException?.Message ?? string.Empty;
                if (LastException is WebException wex && wex.Response != null)
                {
                    var responseStream = wex.Response.GetResponseStream();
                    var bodyError = new StreamReader(responseStream).ReadToEnd();
                    responseStream.Position = 0;
                    if (!string.IsNullOrEmpty(bodyError))
                        message = bodyError;
                }
                return message;
            }
        }
        #endregion
    }
	/// <summary>
	/// EdiPostFrontManager creation factory.
	/// to ease of future implementation of a Task based asynchronous pattern
	/// </summary>
	public static class EdiPostFrontManagerFactory
	{
        /// <summary>
        /// Create an instance of EdiPostFrontManager for SageIDOAuth
        /// </summary>
        /// <param name="environement">Edi environment to use</param>
        /// <param name="clientId">Client id provided by service to consume</param>
        /// <param name="customerCode">Client code of the authenticated user </param>
        /// <param name="scope">Scope of required attribute in Sage Id authentication</param>
        /// <returns></returns>
        public static EdiPostFrontManager CreateSageIdEdiPostFrontManager(enEnvironement environement, string clientId,string customerCode, string scope)
        {
            // An empty audience is not null, so no default is looked up and no audience parameter
            // is sent.
            return CreateEdiPostFrontManager(enAuthorisationType.SageIDOAUth, environement, clientId, customerCode, string.Empty, scope);
        }

		/// <summary>
		/// Create an instance of EdiPostFrontManager for SSO CloudIdOAuth with the default Audience (calculted under environement)
		/// </summary>
		/// <param name="environement">Edi environment to use</param>
        /// <param name="clientId">Client id provided by service to consume</param>
        /// <param name="customerCode">Client code of the authenticated user </param>
		/// <returns></returns>
		public static EdiPostFrontManager CreateCloudIdEdiPostFrontManager(enEnvironement environement, string clientId, string customerCode)
		{
			var audience = getDefaultAudience(environement);
			return CreateCloudIdEdiPostFrontManager(environement, clientId, customerCode, audience, string.Empty);
		}

		/// <summary>
		/// Create an instance of EdiPostFrontManager for SSO CloudIdOAuth
		/// </summary>
		/// <param name="environement">Edi environment to use</param>
        /// <param name="clientId">Client id provided by service to consume</param>
        /// <param name="customerCode">Client code of the authenticated user </param>
		/// <param name="audience">Audience of to required in CloudIdOAuth authentication</param>
        /// <param name="scope">Scope of required attribute in CloudIdOAuth authentication</param>
        /// <returns></returns>
		public static EdiPostFrontManager CreateCloudIdEdiPostFrontManager(enEnvironement environement, string clientId, string customerCode, string audience, string scope)
        {
            return CreateEdiPostFrontManager(enAuthorisationType.CloudIDOAUthSage, environement, clientId, customerCode, audience, scope);
        }

        /// <summary>
        /// Create an instance of EdiPostFrontManager according to the authentication method
        /// </summary>
        /// <param name="authType">Type of authentication to be used</param>
        /// <param name="environement">Edi environment to use</param>
        /// <param name="clientId">Client id provided by service to consume</param>
        /// <param name="customerCode">Client code of the authenticated user </param>
        /// <param name="audience">Audience to request, environement default if null</param>
        /// <returns></returns>
        public static EdiPostFrontManager CreateEdiPostFrontManager(enAuthorisationType authType, enEnvironement environement, string clientId,string customerCode, string audience, string scope)
        {
            // Only null falls back to the environment default. An empty string deliberately sends
            // no "audience" parameter.
            var resolveAudience = audience ?? getDefaultAudience(environement);

            var extraParameters = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(resolveAudience))
                extraParameters.Add("audience", resolveAudience);
            // The initializer runs after the constructor, so authType replaces the type set there.
            return new EdiPostFrontManager(environement, scope, clientId, customerCode, extraParameters) { AuthorisationType = authType };
        }

        /// <summary>
        /// Prod gets its own audience; every other environment, Localhost included, shares the
        /// non-production one.
        /// </summary>
        private static Func<enEnvironement, string> getDefaultAudience = (x) =>
        {
            return (x == enEnvironement.Prod) ? "YOUR_PROD_AUDIENCE" : "YOUR_NONPROD_AUDIENCE";
        };
    }
}
