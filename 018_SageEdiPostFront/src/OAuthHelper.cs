/*
 * Signs the user in through the OAuth client library and keeps the resulting access token for the
 * rest of the component. Connect opens an OAuth flow against the production or staging sign-on
 * endpoints, using the manager's proxy and a TestWebBrowserOverride for any interactive login.
 * After a login in the browser window, it checks the user's registration with the portal's SOAP
 * service and can open a registration page. Errors are written to the manager's LastException and
 * LastErrorMessage rather than thrown, and Disconnect clears both the stored credentials and
 * AccessToken. PostAzureHelper reads AccessToken after Connect to authorise its HTTP calls.
 */
using System;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security;
using System.ServiceModel;
using SageID.OAuthClientLibrary;
using SageID.OAuthClientLibrary.Extensions;
using SageID.OAuthClientLibrary.Interfaces;
using SageID.OAuthClientLibrary.Interfaces.Exceptions;
using SageID.OAuthClientLibrary.Storage;
using Sage.EdiPostFront.EdiPortal;
using System.Threading;

namespace Sage.EdiPostFront
{
    /// <summary>
    /// Check if connected (login/password server)
    /// </summary>
    public class OAuthHelper
    {
        /// <summary>
        /// Error description that Connect's catch looks for on an OAuthSageIDWebException; when it
        /// matches, the registration page opens instead of the stored credentials being cleared.
        /// </summary>
        private const string NotRegistered = "not_registered";
        private EdiPostFrontManager _manager;

        /// <summary>
        /// WinINet option call; OpenRegistration uses it with a null handle and option 42 to end
        /// the browser session before loading the registration page.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr
            lpBuffer, int lpdwBufferLength);
        private const int INTERNET_OPTION_END_BROWSER_SESSION = 42;
    
        /// <summary>
        /// Empty after Connect starts, after Disconnect, or when Connect fails; otherwise it holds
        /// the raw token that PostAzureHelper sends as a Bearer credential.
        /// </summary>
        public string AccessToken { get; set; }
        /// <summary>
        /// Scope and ClientId are set by the EdiPostFrontManager constructor and must be in place
        /// before Connect or Disconnect, which pass them to the OAuth library and to the credential
        /// stores.
        /// </summary>
        public string Scope { get; set; }
        public string ClientId { get; set; }
        public OAuthHelper(EdiPostFrontManager manager)
        {
            _manager = manager;
        }

        /// <summary>
        /// Connects to the EDI Portal using the OAuth2 authentication.
        /// </summary>
        public void Connect(bool userInteraction)
        {
            // Sequence: reset the manager's error state and the token, build the resolver and
            // handler, authorise, then check registration only if a browser window was actually
            // shown and a token came back. Every failure ends in the catch below, so the caller
            // must inspect LastException and AccessToken afterwards.
            try
            {
                _manager.LastException = null;
                _manager.LastErrorMessage = string.Empty;
                AccessToken = string.Empty;

                // Production selects the live sign-on host, otherwise staging; the third URI is
                // the native OAuth endpoint on the same host.
                IOAuthEndpointResolverOverride resolver = new DefaultOAuthEndpointResolver(
                    new Uri(_manager.Production ? "https://signon.sso.example" : "https://signon.sso.staging.example"),
                    null,
                    new Uri(_manager.Production ? "https://signon.sso.example/oauth/native" : "https://signon.sso.staging.example/oauth/native"));
                // The manager's Proxy getter falls back to the system proxy, so UseProxy is false
                // only when no proxy is set and the system lookup also yields null.
                var handler = new HttpClientHandler()
                {
                    Proxy = _manager.Proxy,
                    UseProxy = _manager.Proxy != null
                };
                using (BaseOAuthWebBrowserOverride webBrowserOverride = new TestWebBrowserOverride(userInteraction))
                {
                    IOAuth oAuth = new OAuth(webBrowserOverride, null, resolver, null, null, null, null, handler);

                    // Blocks until the library returns a result or throws; when userInteraction is
                    // false and a login page would be needed, the override throws and control
                    // reaches the catch.
                    AuthorisationResult authorisationResult = oAuth.AuthoriseSync(clientId: ClientId, scope: Scope);

                    AccessToken = authorisationResult.AccessToken.RAWToken.FromSecureString();

                    // UserInteracted is true only when the override opened its window, so a token
                    // obtained without showing the browser skips the registration check.
                    if (((TestWebBrowserOverride) webBrowserOverride).UserInteracted && !string.IsNullOrEmpty(AccessToken))
                    {
                        if (!CheckRegistrationUser())
                        {
                            // OpenRegistration blocks until the user closes the registration
                            // window, so the second check sees any registration just completed; if
                            // it still fails, Disconnect empties AccessToken and Post reports the
                            // user as not authenticated.
                            OpenRegistration();

                            if (!CheckRegistrationUser())
                            {
                                Disconnect();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An unregistered user is not treated as an error: LastException stays null and
                // the registration page opens so the user can sign up.
                if (e.InnerException != null && e.InnerException is OAuthSageIDWebException s && s.ErrorDescription == NotRegistered)
                {
                    _manager.LastException = null;
                    OpenRegistration();
                }
                else
                {
                    // Disconnect resets LastException to null, so the caught exception has to be
                    // stored after it, or it would be lost.
                    Disconnect();
                    _manager.LastException=e;
                }
            }
        }

        /// <summary>
        /// Check if user is registered in EDI Site
        /// </summary>
        /// <returns>true if user is registered</returns>
        private bool CheckRegistrationUser()
        {
            // Uses the client's configured binding, but the address is replaced with UrlEdi so the
            // check hits the same environment as the sign-in.
            EdiPortalServiceSoapClient proxy = new EdiPortalServiceSoapClient();
            proxy.Endpoint.Address = new EndpointAddress(new Uri(UrlEdi));
            // Only the access token is filled in; the header's other fields stay at their
            // defaults.
            AuthenticationHeader header = new AuthenticationHeader { AccessToken = AccessToken };
            return proxy.IsUserRegistered(header);
        }

        /// <summary>
        /// Open the registration page in a web browser
        /// </summary>
        public void OpenRegistration()
        {
            // The WPF window needs an STA thread, so it runs on its own thread while the caller
            // polls the shown flag every 500 ms and returns only after ShowDialog returns.
            bool shown = true;
            Thread t = new Thread(
                () =>
                    {
                        WebBrowserWindow w = new WebBrowserWindow();
                        InternetSetOption(IntPtr.Zero, INTERNET_OPTION_END_BROWSER_SESSION, IntPtr.Zero, 0);
                        // When a token exists it is sent as an extra "AccessToken: <token>"
                        // request header with the first navigation; otherwise no extra headers are
                        // sent.
                        w.WebBrowser.Navigate(new Uri(UrlIndexAccount), string.Empty, null, !string.IsNullOrEmpty(this.AccessToken) ? "AccessToken: " + this.AccessToken : string.Empty);
                        w.Width = 910;
                        w.Height = 705;
                        w.ShowDialog();
                        shown = false;
                    });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            while (shown)
            {
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Disconnect
        /// Clear OAuth storage (refresh token, client credential and access token)
        /// </summary>
        public void Disconnect()
        {
            // Failures while clearing storage are stored in LastException rather than thrown, so
            // callers such as Connect continue normally.
            try
            {
                _manager.LastException = null;
                _manager.LastErrorMessage = string.Empty;
                AccessToken = string.Empty;
                PersistentOAuthClientCredentialStorage clientCredentialStorage = new PersistentOAuthClientCredentialStorage();
                PersistentOAuthRefreshTokenStorage refreshTokenStorage = new PersistentOAuthRefreshTokenStorage();
                InMemoryOAuthAccessTokenStorage accessTokenStorage = new InMemoryOAuthAccessTokenStorage();

                // The refresh token is cleared per client id and scope, so changing Scope between
                // Connect and Disconnect leaves the earlier scope's token in place.
                clientCredentialStorage.Clear(clientId: ClientId);
                refreshTokenStorage.Clear(clientId: ClientId, scope: Scope);
                accessTokenStorage.Clear();
            }
            catch (Exception ex)
            {
                _manager.LastException = ex;
            }
        }

        /// <summary>
        /// The customer code is appended to the account page query string as it stands; a null code
        /// adds nothing.
        /// </summary>
        private string UrlIndexAccount => (_manager.Production ? "https://edi.example/Public/Account/IndexAccount.aspx?from_ds&octave=" : "https://test-edi.example/Public/Account/IndexAccount.aspx?from_ds&octave=") + _manager.CustomerCode + "&from_create";
        private string UrlEdi => _manager.Production ? "https://edi.example/EdiPortalService.asmx" : "https://test-edi.example/EdiPortalService.asmx";
    }//class
}//namespace
