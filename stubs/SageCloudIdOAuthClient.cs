// Stands in for Sage.CloudID.OAuthClient (with its .WPF part), the CloudID sign-in library, which
// can't be had here. Only the members Sage.EdiPostFront calls. A plain stand-in: tokens are kept
// in memory; a stored access token is returned while valid, and anything else would need the
// library's sign-in window, which is not here, so it fails with OAuthException.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Sage.CloudID.OAuthClient.Exceptions;
using Sage.CloudID.OAuthClient.Storage;
using Sage.CloudID.OAuthClient.WPF;

namespace Sage.CloudID.OAuthClient
{
    public enum LogLevel { Debug, Information, Warning, Error }

    public class Expiry
    {
        public DateTime ExpiresAt { get; }
        public Expiry(DateTime expiresAt) { ExpiresAt = expiresAt; }
    }

    public class Token
    {
        public SecureString RawToken { get; }
        public Expiry Expiry { get; }
        public Token(SecureString rawToken, Expiry expiry) { RawToken = rawToken; Expiry = expiry; }
    }

    public class OAuthOptions
    {
        public string StoragePartition { get; set; }
        public string UILocales { get; set; }
        public bool ForceUserInteraction { get; set; }
        public bool SupressUserInteraction { get; set; }
        public string DeviceName { get; set; }
    }

    public class AuthorisationResult
    {
        public Token AccessToken { get; set; }
        public string GetRawOutputText() => "Access Token: " + AccessToken?.RawToken.FromSecureString();
    }

    public class UserInfoResult
    {
        public IEnumerable<Claim> Claims { get; set; } = new Claim[0];
    }

    public struct LogoutResult
    {
        public bool Success { get; set; }
    }

    public interface IOAuth
    {
        Task<AuthorisationResult> AuthoriseAsync(Auth0WPFClientFactory factory, string audience, OAuthOptions options, CancellationToken cancellationToken);
        Task<UserInfoResult> GetUserInfoAsync(Auth0WPFClientFactory factory, Token accessToken, CancellationToken cancellationToken);
        Task<LogoutResult> LogoutAsync(Auth0WPFClientFactory factory, bool federated, CancellationToken cancellationToken);
    }

    public class OAuth : IOAuth
    {
        private readonly Action<LogLevel, string> _log;
        private readonly TokenStorage.Store _access;
        private readonly TokenStorage.Store _refresh;

        public OAuth(Action<LogLevel, string> log, TokenStorage.Store accessTokenStorage, TokenStorage.Store refreshTokenStorage)
        {
            _log = log;
            _access = accessTokenStorage;
            _refresh = refreshTokenStorage;
        }

        public Task<AuthorisationResult> AuthoriseAsync(Auth0WPFClientFactory factory, string audience, OAuthOptions options, CancellationToken cancellationToken)
        {
            var token = _access.Read(factory.ClientId, factory.Scope, audience, options?.StoragePartition);
            if (token != null && token.Expiry.ExpiresAt > DateTime.UtcNow && !(options?.ForceUserInteraction ?? false))
            {
                return Task.FromResult(new AuthorisationResult { AccessToken = token });
            }
            _log?.Invoke(LogLevel.Warning, "sign-in window needed");
            throw new OAuthException("CloudID sign-in window not available");
        }

        public Task<UserInfoResult> GetUserInfoAsync(Auth0WPFClientFactory factory, Token accessToken, CancellationToken cancellationToken)
        {
            // This stub always throws here, so no claims ever come back. The library's call
            // instead answers with the signed-in user's claims for the given access token.
            throw new OAuthCloudIDWebException("CloudID user info not available");
        }

        public Task<LogoutResult> LogoutAsync(Auth0WPFClientFactory factory, bool federated, CancellationToken cancellationToken)
        {
            return Task.FromResult(new LogoutResult { Success = true });
        }
    }

    public static class SecureStringExtensions
    {
        public static string FromSecureString(this SecureString value)
        {
            if (value == null) return null;
            var ptr = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(value);
            try { return System.Runtime.InteropServices.Marshal.PtrToStringUni(ptr); }
            finally { System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(ptr); }
        }

        public static SecureString ToSecureString(this string value)
        {
            var s = new SecureString();
            foreach (var c in value ?? string.Empty) s.AppendChar(c);
            s.MakeReadOnly();
            return s;
        }
    }
}

namespace Sage.CloudID.OAuthClient.Exceptions
{
    public class OAuthException : Exception
    {
        public OAuthException(string message) : base(message) { }
    }

    public class OAuthCancelledException : OAuthException
    {
        public OAuthCancelledException(string message) : base(message) { }
    }

    public class OAuthCloudIDWebException : OAuthException
    {
        public OAuthCloudIDWebException(string message) : base(message) { }
    }
}

namespace Sage.CloudID.OAuthClient.Storage
{
    public static class TokenStorage
    {
        public static Store AccessTokenStorage { get; } = new Store();
        public static Store RefreshTokenStorage { get; } = new Store();

        /// <summary>Tokens by client, scope, audience and partition (kept for the process here).</summary>
        public class Store
        {
            private readonly ConcurrentDictionary<string, Token> _tokens = new ConcurrentDictionary<string, Token>();

            private static string Key(string clientId, string scope, string audience, string partition) => string.Join("|", clientId, scope, audience, partition);

            public Token Read(string clientId, string scope, string audience, string partition) => _tokens.TryGetValue(Key(clientId, scope, audience, partition), out var t) ? t : null;

            public void Clear(string clientId, string scope, string audience, string partition) => _tokens.TryRemove(Key(clientId, scope, audience, partition), out _);
        }
    }
}

namespace Sage.CloudID.OAuthClient.WPF
{
    public class SignInWebBrowser
    {
        public string Title { get; }
        public int Width { get; }
        public int Height { get; }
        public SignInWebBrowser(string title, int width, int height) { Title = title; Width = width; Height = height; }
    }

    public class Auth0WPFClientFactory
    {
        public string Domain { get; }
        public string ClientId { get; }
        public string Scope { get; }
        public SignInWebBrowser Browser { get; }

        public Auth0WPFClientFactory(string domain, string clientId, string scope, SignInWebBrowser browser = null)
        {
            Domain = domain; ClientId = clientId; Scope = scope; Browser = browser;
        }
    }

    /// <summary>The library's window keeps a browser session; this stand-in has none to end.</summary>
    public static class NativeMethods
    {
        public static void EndBrowserSession()
        {
        }
    }
}
