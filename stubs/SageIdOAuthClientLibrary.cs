// Stands in for SageID.OAuthClientLibrary, the SageID sign-in library, which can't be had here.
// Only the members Sage.EdiPostFront calls. A plain stand-in: it keeps tokens in memory and has
// no sign-in page, so a sign-in that needs the browser fails with OAuthWebException.
using System;
using System.Collections.Concurrent;
using System.Security;
using SageID.OAuthClientLibrary.Interfaces;
using SageID.OAuthClientLibrary.Interfaces.Exceptions;

namespace SageID.OAuthClientLibrary.Interfaces
{
    public enum LogLevel { Debug, Information, Warning, Error }

    public class OAuthOptions
    {
    }

    public interface IOAuth
    {
        AuthorisationResult AuthoriseSync(string clientId, string scope);
    }
}

namespace SageID.OAuthClientLibrary.Interfaces.Exceptions
{
    public class OAuthWebException : Exception
    {
        public OAuthWebException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class OAuthSageIDWebException : OAuthWebException
    {
        public string ErrorDescription { get; }

        public OAuthSageIDWebException(string errorDescription) : base(errorDescription)
        {
            ErrorDescription = errorDescription;
        }
    }
}

namespace SageID.OAuthClientLibrary
{
    public static class OAuthConstants
    {
        public const string SageIDClientLibraryVersionHeaderValue = "stand-in";
    }

    public class AccessToken
    {
        public SecureString RAWToken { get; set; }
    }

    public class AuthorisationResult
    {
        public AccessToken AccessToken { get; set; }
    }

    /// <summary>Hosts the sign-in page; the library calls OpenWebBrowser when it needs the user.</summary>
    public abstract class BaseOAuthWebBrowserOverride : IDisposable
    {
        internal bool Cancelled { get; private set; }

        protected abstract void OpenWebBrowser(Uri initialURL, OAuthOptions options);
        protected abstract void CloseWebBrowser(OAuthOptions options);

        protected void CancelExisting()
        {
            Cancelled = true;
        }

        protected bool OnBeforeNavigateToURL(Uri url)
        {
            return !Cancelled;
        }

        internal void Open(Uri url, OAuthOptions options) => OpenWebBrowser(url, options);
        internal void Close(OAuthOptions options) => CloseWebBrowser(options);

        public void Dispose()
        {
            Close(new OAuthOptions());
        }
    }

    public class OAuth : IOAuth
    {
        private readonly BaseOAuthWebBrowserOverride _browser;

        public OAuth(BaseOAuthWebBrowserOverride browser)
        {
            _browser = browser;
        }

        /// <summary>
        /// Returns the token kept in memory for this client; otherwise the browser is asked to open
        /// (it throws when interaction is off) and, with no sign-in page here, the sign-in fails.
        /// </summary>
        public AuthorisationResult AuthoriseSync(string clientId, string scope)
        {
            var token = Storage.InMemoryOAuthAccessTokenStorage.Read(clientId, scope);
            if (token != null)
            {
                return new AuthorisationResult { AccessToken = new AccessToken { RAWToken = token.ToSecureString() } };
            }
            _browser?.Open(new Uri("about:blank"), new OAuthOptions());
            throw new OAuthWebException("SageID sign-in page not available");
        }
    }
}

namespace SageID.OAuthClientLibrary.Extensions
{
    public static class SecureStringExtensions
    {
        public static string FromSecureString(this SecureString value)
        {
            if (value == null) return null;
            var ptr = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(value);
            try { return System.Runtime.InteropServices.Marshal.PtrToStringUni(ptr); }
            finally { System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(ptr); }
        }
    }
}

namespace SageID.OAuthClientLibrary
{
    internal static class SecureStringHelper
    {
        internal static SecureString ToSecureString(this string value)
        {
            var s = new SecureString();
            foreach (var c in value) s.AppendChar(c);
            s.MakeReadOnly();
            return s;
        }
    }
}

namespace SageID.OAuthClientLibrary.Storage
{
    /// <summary>Refresh tokens by client and scope (kept for the process here).</summary>
    public class PersistentOAuthRefreshTokenStorage
    {
        private static readonly ConcurrentDictionary<string, string> _tokens = new ConcurrentDictionary<string, string>();

        public string Read(string clientId, string scope) => _tokens.TryGetValue(clientId + "|" + scope, out var t) ? t : null;

        public void Write(string clientId, string scope, string refreshToken) => _tokens[clientId + "|" + scope] = refreshToken;

        public void Clear(string clientId, string scope) => _tokens.TryRemove(clientId + "|" + scope, out _);
    }

    public class InMemoryOAuthAccessTokenStorage
    {
        private static readonly ConcurrentDictionary<string, string> _tokens = new ConcurrentDictionary<string, string>();

        internal static string Read(string clientId, string scope) => _tokens.TryGetValue(clientId + "|" + scope, out var t) ? t : null;

        public void Clear() => _tokens.Clear();
    }
}
