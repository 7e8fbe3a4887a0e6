// Stands in for Auth0.OidcClient.WPF, which the package registry here does not serve. Only the
// members Sage.EdiPostFront calls: an OpenID client (IdentityModel.OidcClient) on https://{Domain}/;
// its WPF browser window is not here, so a sign-in that needs it ends as a browser error.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using IdentityModel.OidcClient.Results;

namespace Auth0.OidcClient
{
    public class Auth0ClientOptions
    {
        public string Domain { get; set; }
        public string ClientId { get; set; }
        public IBrowser Browser { get; set; }
        public string Scope { get; set; }
        public System.Net.Http.HttpMessageHandler BackchannelHandler { get; set; }
    }

    public class Auth0Client
    {
        private readonly IdentityModel.OidcClient.OidcClient _client;

        public Auth0Client(Auth0ClientOptions options)
        {
            _client = new IdentityModel.OidcClient.OidcClient(new OidcClientOptions
            {
                Authority = "https://" + options.Domain + "/",
                ClientId = options.ClientId,
                Scope = options.Scope ?? "openid profile email",
                RedirectUri = "https://" + options.Domain + "/mobile",
                Browser = options.Browser,
                BackchannelHandler = options.BackchannelHandler
            });
        }

        public Task<LoginResult> LoginAsync(object extraParameters = null)
        {
            var request = new LoginRequest();
            if (extraParameters is IDictionary<string, string> values)
            {
                request.FrontChannelExtraParameters = new Parameters(values);
            }
            return _client.LoginAsync(request);
        }

        public async Task<BrowserResultType> LogoutAsync()
        {
            var result = await _client.LogoutAsync(new LogoutRequest()).ConfigureAwait(false);
            return result.IsError ? BrowserResultType.UnknownError : BrowserResultType.Success;
        }

        public Task<UserInfoResult> GetUserInfoAsync(string accessToken)
        {
            return _client.GetUserInfoAsync(accessToken);
        }
    }

    public class WebBrowserBrowser : IBrowser
    {
        public WebBrowserBrowser(string title, int width, int height)
        {
        }

        /// <summary>
        /// This always returns an UnknownError result without opening a window, and it ignores the
        /// title and size given to the constructor. The Auth0 WPF browser instead shows a sign-in
        /// window and returns the address it reaches.
        /// </summary>
        public Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(new BrowserResult { ResultType = BrowserResultType.UnknownError, Error = "WPF sign-in window not available" });
        }
    }
}
