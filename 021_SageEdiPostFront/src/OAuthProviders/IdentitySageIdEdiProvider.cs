using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using Sage.EdiPostFront.ComModels;
using Sage.EdiPostFront.OAuthProviders.Contracts;
using SageID.OAuthClientLibrary.Interfaces.Exceptions;
using SageID.OAuthClientLibrary.Storage;
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Sage.EdiPostFront.OAuthProviders
{
    /// <summary>
    /// Sign-in through Edi Online (the authority at UrlEdiOnlinePortal) with the default browser:
    /// OpenID authorization code flow, the browser coming back to a loopback address. The refresh
    /// token is kept per client and scope, so a later sign-in needs no browser.
    /// </summary>
    public class IdentitySageIdEdiProvider : IIdentityServiceProxy
    {
        private const string UserNotLogged = "User not logged";
        private readonly string _authority;
        private readonly IWebProxy _proxy;
        private readonly string _clientId;
        private readonly string _scope;
        private readonly bool _userInteract;
        private readonly Func<string, string> _getUrlEdiOnline;

        public IdentitySageIdEdiProvider(enEnvironement environment, IWebProxy proxy, string clientId, string scope, bool userInteract, Func<string, string> getUrlEdiOnline)
        {
            _authority = new EnvironmentConfigs(environment).UrlEdiOnlinePortal;
            _proxy = proxy;
            _clientId = clientId;
            _scope = scope;
            _userInteract = userInteract;
            _getUrlEdiOnline = getUrlEdiOnline;
        }

        /// <summary>
        /// Uses the stored refresh token first. Without one (or when it is refused), a browser
        /// sign-in follows if interaction is allowed; otherwise the user is not logged. A provider
        /// that can't be reached gives an exception whose inner one is an OAuthWebException.
        /// </summary>
        public async Task<string> GeAccessTokenAsync()
        {
            var storage = new PersistentOAuthRefreshTokenStorage();
            var client = BuildClient();
            var refreshToken = storage.Read(_clientId, _scope);
            if (!string.IsNullOrEmpty(refreshToken))
            {
                var refreshed = await client.RefreshTokenAsync(refreshToken).ConfigureAwait(false);
                if (!refreshed.IsError)
                {
                    storage.Write(_clientId, _scope, refreshed.RefreshToken ?? refreshToken);
                    return refreshed.AccessToken;
                }
                if (refreshed.Error != "invalid_grant")
                {
                    throw new Exception(refreshed.Error, new OAuthWebException(refreshed.Error));
                }
                storage.Clear(_clientId, _scope);
            }

            if (!_userInteract)
            {
                throw new Exception(UserNotLogged);
            }

            var login = await client.LoginAsync(new LoginRequest()).ConfigureAwait(false);
            if (login.IsError)
            {
                throw new Exception(login.Error, new OAuthSageIDWebException(login.ErrorDescription ?? login.Error));
            }
            if (!string.IsNullOrEmpty(login.RefreshToken))
            {
                storage.Write(_clientId, _scope, login.RefreshToken);
            }
            return login.AccessToken;
        }

        public string GeAccessToken()
        {
            return GeAccessTokenAsync().GetAwaiter().GetResult();
        }

        public Task DisconnectAsync()
        {
            new PersistentOAuthRefreshTokenStorage().Clear(_clientId, _scope);
            return Task.CompletedTask;
        }

        public void Disconnect()
        {
            DisconnectAsync().Wait();
        }

        private OidcClient BuildClient()
        {
            var handler = new HttpClientHandler { Proxy = _proxy, UseProxy = _proxy != null };
            var browser = new SystemBrowser();
            return new OidcClient(new OidcClientOptions
            {
                Authority = _authority,
                ClientId = _clientId,
                Scope = _scope,
                RedirectUri = browser.RedirectUri,
                Browser = browser,
                BackchannelHandler = handler,
                // The identity token comes straight from the token endpoint (back channel), so its
                // issuer is the one the client called.
                Policy = new Policy { RequireIdentityTokenSignature = false }
            });
        }

        /// <summary>
        /// The default browser, coming back to a listener on a free loopback port.
        /// </summary>
        private class SystemBrowser : IBrowser
        {
            public string RedirectUri { get; }

            public SystemBrowser()
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                RedirectUri = $"http://127.0.0.1:{port}/";
            }

            public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
            {
                using (var listener = new HttpListener())
                {
                    listener.Prefixes.Add(RedirectUri);
                    listener.Start();
                    Process.Start(new ProcessStartInfo(options.StartUrl) { UseShellExecute = true });
                    var context = await listener.GetContextAsync().ConfigureAwait(false);
                    var bytes = Encoding.UTF8.GetBytes("<html><body>Vous pouvez fermer cette fenêtre.</body></html>");
                    context.Response.ContentType = "text/html; charset=utf-8";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                    return new BrowserResult { ResultType = BrowserResultType.Success, Response = context.Request.Url.ToString() };
                }
            }
        }
    }
}
