/*
 * Obtains, inspects and clears Sage Cloud ID tokens through Sage.CloudID.OAuthClient, using an
 * embedded WPF browser window for sign-in and logout. Authorisation checks the client id, scope
 * and audience, maps SageCloudIdOptions onto OAuthOptions, and keeps the access token and raw
 * output text for later user-info calls. The scope is always the fixed default list followed by
 * any extra scopes given at construction. Each operation builds a new OAuth client over the shared
 * TokenStorage stores and registers its own CancellationTokenSource, which it releases in finally
 * unless a later call has replaced it. Logout also clears both stored token kinds and ends the
 * browser session.
 */
using Sage.CloudID.OAuthClient;
using Sage.CloudID.OAuthClient.Exceptions;
using Sage.CloudID.OAuthClient.Storage;
using Sage.CloudID.OAuthClient.WPF;
using Sage.EdiPostFront.OAuthProviders.Contracts;
using Sage.EdiPostFront.OAuthProviders.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Sage.EdiPostFront.OAuthProviders
{
    /// <summary>OAuthClientLibrary from SageID</summary>
    public class IdentityCloudIdSageProvider : IIdentityServiceProxy, IIdentityUserInfos
    {
        private const string _defaultScopes = "openid email profile token access_token offline_access";
        /// <summary>
        /// Holds the source of the operation in progress. StartCancelAuthorisationAsync cancels it
        /// before starting, so a new sign-in aborts one that is still waiting.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = null;
        private readonly Action<LogLevel, string> _loggingOverride;
        private readonly CloudIdEnvironment _platform;
        private readonly string _clientId;
        private readonly string _audience;
        private readonly string _extraScope;
        /// <summary>
        /// May be null, so every read of it goes through null-conditional access first.
        /// </summary>
        private readonly SageCloudIdOptions _options;
        private IWebProxy _proxy;
        /// <summary>
        /// Set by a successful authorisation and reset when stored access tokens are cleared at
        /// logout. The parameterless GetUserInfoAsync needs it.
        /// </summary>
        private Token _accessToken;
        private string _loginResultDetails;

        public IdentityCloudIdSageProvider(CloudIdEnvironment platform, string clientId, string audience, string scope, SageCloudIdOptions options, Action<LogLevel, string> loggingOverride)
        {
            _platform = platform;
            // A null client id or audience fails here. Blank values pass this check and are
            // rejected later, at authorisation.
            _clientId = clientId ?? throw new ArgumentNullException(nameof(clientId));
            _audience = audience ?? throw new ArgumentNullException(nameof(audience));
            _extraScope = scope;
            _options = options;
            _loggingOverride = loggingOverride;
        }

        public IdentityCloudIdSageProvider SetProxy(IWebProxy proxy)
        {
            _proxy = proxy;
            return this;
        }

        public async Task<string> GeAccessTokenAsync()
        {
            // A null result throws here. Cancellation and library exceptions raised during
            // authorisation propagate unchanged.
            AuthorisationResult auhisationResult = await StartCancelAuthorisationAsync();
            if (auhisationResult == null)
            {
                throw new OAuthCloudIdException("Impossible d'obtenir le token d'authorisation.");
            }
            // The raw token is held as a SecureString and is turned back into plain text here.
            return auhisationResult.AccessToken.RawToken.FromSecureString();
        }

        public async Task DisconnectAsync()
        {
            await LogoutAsync();
        }

        public string GeAccessToken()
        {
            return AsyncUtil.StartSTATaskInvoke(() =>
            {
                return GeAccessTokenAsync();
            }).Result;
        }

        public void Disconnect()
        {
            // Blocks until logout has finished, including the clearing of stored tokens.
            LogoutResult? logOutResult = AsyncUtil.StartSTATaskInvoke(() =>
            {
                return LogoutAsync();
            }).Result;
        }

        public string GetLoginResultDetails()
        {
            return _loginResultDetails;
        }

        #region Sage.CloudID.OAuthClient implementation

        private async Task<AuthorisationResult> StartCancelAuthorisationAsync()
        {
            // Cancelling the earlier source aborts whatever call is still awaiting it. Disposing
            // it before a new one is made avoids leaving it live.
            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource.Dispose();
                _cancellationTokenSource = null;
            }

            CancellationTokenSource cts = null;
            try
            {
                string clientId = _clientId;
                string scope = GetScope();
                string audience = _audience;

                if (string.IsNullOrWhiteSpace(clientId))
                {
                    throw new OAuthCloudIdException("Le client ID n'est pas défini.");
                }

                if (string.IsNullOrWhiteSpace(scope))
                {
                    throw new OAuthCloudIdException("Aucun scope n'est pas défini.");
                }

                if (string.IsNullOrWhiteSpace(audience))
                {
                    throw new OAuthCloudIdException("Aucune audience n'est pas définie.");
                }

                try
                {
                    // Cleared first so that a failed attempt leaves no details from an earlier
                    // run.
                    _loginResultDetails = string.Empty;
                    OAuthOptions oauthOptions = new OAuthOptions()
                    {
                        StoragePartition = _options?.StoragePartition,
                        UILocales = _options?.UiLocales,
                    };
                    // A null option leaves the OAuthOptions default for that flag in place.
                    if (_options?.ForceUserInteraction != null)
                    {
                        oauthOptions.ForceUserInteraction = (bool)_options.ForceUserInteraction;
                    }
                    if (_options?.SuppressUserInteraction != null)
                    {
                        oauthOptions.SupressUserInteraction = (bool)_options.SuppressUserInteraction;
                    }
                    if (!string.IsNullOrEmpty(_options?.DeviceName))
                    {
                        oauthOptions.DeviceName = _options.DeviceName;
                    }

                    IOAuth oauthClient = BuildOAuthClient();
                    // The factory carries the domain, client id and combined scope, while the
                    // audience is passed separately to AuthoriseAsync.
                    Auth0WPFClientFactory factory = BuildBrowserAuth0WPFClientFactory(scope);
                    cts = new CancellationTokenSource();
                    // Registered in the field so that a later call can cancel this authorisation.
                    _cancellationTokenSource = cts;
                    AuthorisationResult results = await oauthClient.AuthoriseAsync(factory, audience, oauthOptions, cts.Token);
                    if (results == null)
                    {
                        throw new OAuthCloudIdException("L'authorisation a echoué ou été rejetée.");
                    }
                    // Kept for the parameterless GetUserInfoAsync.
                    _accessToken = results.AccessToken;
                    var refreshToken = TokenStorage.RefreshTokenStorage.Read(clientId, scope, audience, _options?.StoragePartition).RawToken.FromSecureString();
                    // The refresh token is kept out of the details text.
                    _loginResultDetails = results.GetRawOutputText();
                    return results;
                }
                catch (OAuthCancelledException)
                {
                    // All good. Don't want to log that.
                    throw;
                }
                catch (OAuthCloudIDWebException)
                {
                    // All good. Don't want to log that.
                    throw;
                }
                catch (OAuthException)
                {
                    // All good. Don't want to log that.
                    throw;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            finally
            {
                // Cancels and disposes only the source this call installed. If another call has
                // already replaced it, that newer source is left alone.
                if (cts != null && _cancellationTokenSource == cts)
                {
                    _cancellationTokenSource.Cancel();
                    _cancellationTokenSource.Dispose();
                    _cancellationTokenSource = null;
                }
            }
        }

        public async Task<UserInfoResult> GetUserInfoAsync()
        {
            if (_accessToken == null)
            {
                throw new OAuthCloudIdException("Un access token est nécessaire.");
            }
            return await GetUserInfoAsync(_accessToken);
        }

        public async Task<UserInfoResult> GetUserInfoAsync(Token accessToken)
        {
            if (accessToken == null)
            {
                throw new ArgumentNullException(nameof(accessToken));
            }
            CancellationTokenSource cts = null;
            try
            {
                IOAuth oauthClient = BuildOAuthClient();
                // Uses the factory without a browser window and with the default scopes only,
                // leaving out the extra scope.
                Auth0WPFClientFactory factory = BuildAuth0WPFClientFactory(_defaultScopes);
                cts = new CancellationTokenSource();
                _cancellationTokenSource = cts;
                UserInfoResult results = await oauthClient.GetUserInfoAsync(factory, accessToken, cts.Token);
                // Overwrites the login details with the text of the user-info result.
                _loginResultDetails = results.ToString();

                return results;
            }
            finally
            {
                if (cts != null && _cancellationTokenSource == cts)
                {
                    _cancellationTokenSource.Cancel();
                    _cancellationTokenSource.Dispose();
                    _cancellationTokenSource = null;
                }
            }
        }

        public async Task<IEnumerable<Claim>> GetUserInfoAsync(string accessToken)
        {
            // The expiry is read from the token itself. When none can be read, the type's default
            // value is used instead.
            var validToDateTime = OpenIdHelper.GetValidToFromAccessToken(accessToken).GetValueOrDefault();
            // Wraps the plain string in a Token so it follows the same path as a stored token.
            Token tkn = new Token(accessToken.ToSecureString(), new Expiry(validToDateTime));
            var userInfo = await GetUserInfoAsync(tkn);

            return userInfo.Claims;
        }

        public IEnumerable<Claim> GetUserInfo(string accessToken)
        {
            // AsyncUtil.StartSTATaskResult hands the claims straight back to the synchronous
            // caller.
            return AsyncUtil.StartSTATaskResult(async () =>
            {
                return await GetUserInfoAsync(accessToken);
            });
        }

        #endregion

        private async Task<LogoutResult?> LogoutAsync()
        {
            CancellationTokenSource cts = null;
            try
            {
                string scope = GetScope();
                IOAuth oauthClient = BuildOAuthClient();
                Auth0WPFClientFactory factory = BuildBrowserAuth0WPFClientFactory(scope);
                cts = new CancellationTokenSource();
                _cancellationTokenSource = cts;
                LogoutResult results = await oauthClient.LogoutAsync(factory, false, cts.Token);
                // Stored tokens are cleared only after the library logout returns. An exception
                // from LogoutAsync skips the clearing.
                DoClearStoredAccessTokens();
                DoClearStoredRefreshTokens();
                NativeMethods.EndBrowserSession();
                return results;
            }
            finally
            {
                if (cts != null && _cancellationTokenSource == cts)
                {
                    _cancellationTokenSource.Cancel();
                    _cancellationTokenSource.Dispose();
                    _cancellationTokenSource = null;
                }
            }
        }

        private void DoClearStoredAccessTokens()
        {
            var clientId = _clientId;
            var scope = GetScope();
            var audience = _audience;
            // Storage keys use trimmed values. When the client id or audience is blank, the clear
            // is skipped and _accessToken and the details keep their values.
            if (!string.IsNullOrWhiteSpace(clientId) && !string.IsNullOrWhiteSpace(scope) && !string.IsNullOrWhiteSpace(audience))
            {
                clientId = clientId.Trim();
                scope = scope.Trim();
                audience = audience.Trim();
                TokenStorage.AccessTokenStorage.Clear(clientId, scope, audience, _options?.StoragePartition);
                _accessToken = null;
                _loginResultDetails = string.Empty;
            }
        }

        /// <summary>
        /// Follows the same key rules as the access-token clear, but it touches no in-memory state.
        /// </summary>
        private void DoClearStoredRefreshTokens()
        {
            var clientId = _clientId;
            var scope = GetScope();
            var audience = _audience;

            if (!string.IsNullOrWhiteSpace(clientId) && !string.IsNullOrWhiteSpace(scope) && !string.IsNullOrWhiteSpace(audience))
            {
                clientId = clientId.Trim();
                scope = scope.Trim();
                audience = audience.Trim();
                TokenStorage.RefreshTokenStorage.Clear(clientId, scope, audience, _options?.StoragePartition);
            }
        }

        /// <summary>
        /// A new client is built for each operation, and they all share the stores held in
        /// TokenStorage.
        /// </summary>
        private IOAuth BuildOAuthClient()
        {
            return new OAuth(_loggingOverride, TokenStorage.AccessTokenStorage, TokenStorage.RefreshTokenStorage);
        }

        /// <summary>
        /// Used for authorisation and logout, which show a 1024 by 768 sign-in window.
        /// </summary>
        private Auth0WPFClientFactory BuildBrowserAuth0WPFClientFactory(string scope)
        {
            return new Auth0WPFClientFactory(_platform.GetCloudIdDomain(), _clientId, scope, new SignInWebBrowser("Authentification EDI Online", 1024, 768));
        }

        /// <summary>
        /// A factory without a browser window, used only for user-info calls.
        /// </summary>
        private Auth0WPFClientFactory BuildAuth0WPFClientFactory(string scope)
        {
            return new Auth0WPFClientFactory(_platform.GetCloudIdDomain(), _clientId, scope);
        }

        /// <summary>Set the scope list</summary>
        private string GetScope()
        {
            // Extra scopes are appended after the defaults. For example, an _extraScope of "read
            // write" gives the default list followed by " read write". Since the builder already
            // holds the defaults, every extra entry gets a leading space. Consecutive spaces in
            // _extraScope produce empty entries, which add extra spaces.
            string result = _defaultScopes;
            if (!string.IsNullOrWhiteSpace(_extraScope))
            {
                string[] scopes = _extraScope.Split(' ');
                StringBuilder builder = new StringBuilder(result);
                foreach (string scope in scopes)
                {
                    if (builder.Length > 0)
                    {
                        builder.Append(" ");
                    }
                    builder.Append(scope);
                }
                result = builder.ToString();
            }
            return result;
        }

        /// <summary>
        /// Optional authorisation settings, where a null property keeps the library default.
        /// StoragePartition also selects the partition used to read and clear stored tokens.
        /// </summary>
        public class SageCloudIdOptions
        {
            public bool? ForceUserInteraction { get; set; }

            public bool? SuppressUserInteraction { get; set; }

            public string StoragePartition { get; set; }

            public string UiLocales { get; set; }

            public string DeviceName { get; set; }
        }
    }
}
