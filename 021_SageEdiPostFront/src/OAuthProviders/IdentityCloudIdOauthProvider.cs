/*
 * Signs a user in through an Auth0 OIDC client shown in an embedded browser window, returns the
 * access token, fetches user-info claims and logs out. Each login builds a new client from the
 * platform domain, client id, optional scope and optional proxy, and stores it in _auth0Client,
 * which logout and user-info calls then reuse, or build themselves when no login has happened yet.
 * The synchronous methods run the async ones through AsyncUtil and block until they finish.
 * GetLoginResultDetails reports text from the last successful login, and it is empty after a
 * failed one.
 */
using Auth0.OidcClient;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;
using Sage.EdiPostFront.OAuthProviders.Contracts;
using Sage.EdiPostFront.OAuthProviders.Helpers;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Sage.EdiPostFront.OAuthProviders
{
    /// <summary>Implementation using OidClient</summary>
    public class IdentityCloudIdOauthProvider : IIdentityServiceProxy, IIdentityUserInfos
    {
        private readonly CloudIdEnvironment _platform;
        private readonly string _clientId;
        private readonly string _scope;
        /// <summary>
        /// Copied into a new dictionary at each login, so the client receives the copy and not the
        /// caller's instance.
        /// </summary>
        private readonly Dictionary<string, string> _loginExtraParameters;
        /// <summary>
        /// Null until the first login, logout or user-info call, and replaced at every login.
        /// </summary>
        private Auth0Client _auth0Client;
        private IWebProxy _proxy;
        /// <summary>
        /// Null before any login, empty after a failed login, otherwise the text that
        /// GetLoginResultDetails builds from the login result.
        /// </summary>
        private string _loginResultDetails;

        public IdentityCloudIdOauthProvider(CloudIdEnvironment platform, string clientId, string scope, Dictionary<string, string> extraParameters)
        {
            _platform = platform;
            _clientId = clientId;
            _scope = scope;
            _loginExtraParameters = extraParameters;
        }

        /// <summary>
        /// Returns this so it can be chained after the constructor. The stored proxy is passed
        /// to each client built afterwards.
        /// </summary>
        public IdentityCloudIdOauthProvider SetProxy(IWebProxy proxy)
        {
            _proxy = proxy;
            return this;
        }

        public async Task<string> GeAccessTokenAsync()
        {
            var loginResult = await IdentityLoginAsync().ConfigureAwait(false);
            // The details are set before the error check, so a failed login also wipes the text
            // left by an earlier success.
            _loginResultDetails = !loginResult.IsError ? loginResult.GetLoginResultDetails() : string.Empty;
            if (loginResult.IsError)
            {
                throw new OAuthCloudIdException(loginResult.Error);
            }
            return loginResult.AccessToken;
        }

        public async Task DisconnectAsync()
        {
            await LogoutAsync();
        }

        public string GeAccessToken()
        {
            // Runs the async login through AsyncUtil.StartSTATaskInvoke and blocks on Result until
            // the token or an error comes back.
            return AsyncUtil.StartSTATaskInvoke(() =>
            {
                return GeAccessTokenAsync();
            }).Result;
        }

        public void Disconnect()
        {
            AsyncUtil.StartSTATaskInvoke(() =>
            {
                return LogoutAsync();
            }).Wait();
        }

        public string GetLoginResultDetails()
        {
            return _loginResultDetails;
        }

        #region IdentityModel implementation
        private async Task<LoginResult> IdentityLoginAsync()
        {
            // A fresh client at every login picks up a proxy that was set after construction or
            // since the last login.
            _auth0Client = BuildAuth0Client();

            var loginExtraParameters = new Dictionary<string, string>();
            foreach (var prm in _loginExtraParameters)
            {
                loginExtraParameters.Add(prm.Key, prm.Value);
            }

            return await _auth0Client.LoginAsync(loginExtraParameters).ConfigureAwait(false);
        }

        private async Task LogoutAsync()
        {
            // Reuses the client from the last login so logout goes through the same configured
            // client. A new client is built only when none exists yet.
            _auth0Client = _auth0Client ?? BuildAuth0Client();
            var logoutResult = await _auth0Client.LogoutAsync().ConfigureAwait(false);
            if (logoutResult != IdentityModel.OidcClient.Browser.BrowserResultType.Success)
            {
                logoutResult.ToString();
            }
        }

        public async Task<UserInfoResult> GetUserInfosAsync(string accessToken)
        {
            _auth0Client = _auth0Client ?? BuildAuth0Client();
            var userInfo = await _auth0Client.GetUserInfoAsync(accessToken).ConfigureAwait(false);
            if (userInfo.IsError)
            {
                throw new OAuthCloudIdException(userInfo.Error);
            }
            return userInfo;
        }

        public async Task<IEnumerable<Claim>> GetUserInfoAsync(string accessToken)
        {
            var userInfo = await GetUserInfosAsync(accessToken);

            return userInfo.Claims;
        }

        public IEnumerable<Claim> GetUserInfo(string accessToken)
        {
            return AsyncUtil.StartSTATaskResult(async () =>
            {
                return await GetUserInfoAsync(accessToken);
            });
        }

        private Auth0Client BuildAuth0Client()
        {
            string domain = _platform.GetCloudIdDomain();
            Auth0ClientOptions options = new Auth0ClientOptions()
            {
                Domain = domain,
                ClientId = _clientId,
                Browser = new WebBrowserBrowser("Authenticating...", 1024, 768)
            };
            // An empty or null scope leaves the options' own default scope in place.
            if (!string.IsNullOrEmpty(_scope))
            {
                options.Scope = _scope;
            }
            if (_proxy != null)
            {
                // Only the back-channel HTTP calls made by the client go through this handler and
                // its proxy.
                options.BackchannelHandler = new HttpClientHandler { Proxy = _proxy, UseProxy = true };
            }
            return new Auth0Client(options);
        }
        #endregion
    }
}
