/*
 * Obtains an access token through a synchronous authorisation call of the OAuth client library,
 * using a browser override whose user interaction is on unless the options suppress it. The
 * asynchronous methods only wrap the synchronous ones. Disconnecting clears the persisted refresh
 * token for the client and scope, and the in-memory access tokens.
 */
using Sage.EdiPostFront.ComModels;
using Sage.EdiPostFront.OAuthProviders.Contracts;
using SageID.OAuthClientLibrary;
using SageID.OAuthClientLibrary.Extensions;
using SageID.OAuthClientLibrary.Interfaces;
using SageID.OAuthClientLibrary.Storage;
using System;
using System.Net;
using System.Threading.Tasks;

namespace Sage.EdiPostFront.OAuthProviders
{
    /// <summary>
    /// Sign-in through the SageID library, its page shown in the WebBrowserWindow.
    /// </summary>
    public class IdentitySageIdStdProvider : IIdentityServiceProxy
    {
        private readonly string _clientId;
        private readonly string _scope;
        private readonly SageSageIdOptions _options;

        public IdentitySageIdStdProvider(enEnvironement environment, IWebProxy proxy, string clientId, string scope, SageSageIdOptions options, Action<LogLevel, string> loggingOverride)
        {
            _clientId = clientId;
            _scope = scope;
            _options = options;
        }

        public string GeAccessToken()
        {
            // Interaction stays allowed when the options or their SuppressUserInteraction flag are
            // null. The override is disposed once the token is read.
            using (var webBrowserOverride = new TestWebBrowserOverride(!(_options?.SuppressUserInteraction ?? false)))
            {
                var result = new OAuth(webBrowserOverride).AuthoriseSync(clientId: _clientId, scope: _scope);
                // The raw token is held as a SecureString and is converted to a plain string for
                // callers.
                return result.AccessToken.RAWToken.FromSecureString();
            }
        }

        public Task<string> GeAccessTokenAsync()
        {
            return Task.Run(() => GeAccessToken());
        }

        public void Disconnect()
        {
            new PersistentOAuthRefreshTokenStorage().Clear(clientId: _clientId, scope: _scope);
            new InMemoryOAuthAccessTokenStorage().Clear();
        }

        public Task DisconnectAsync()
        {
            Disconnect();
            return Task.CompletedTask;
        }

        public class SageSageIdOptions
        {
            public bool? ForceUserInteraction { get; set; }

            public bool? SuppressUserInteraction { get; set; }
        }
    }
}
