using System.Net.Http;
using System.Net.Http.Headers;

namespace PmePaieApiClient.ApiClient
{
    /// <summary>
    /// Signs each request with a bearer token obtained by the caller.
    /// </summary>
    public class AuthorizationExternalBearerToken
    {
        private readonly string _token;

        public AuthorizationExternalBearerToken(string token)
        {
            _token = token;
        }

        internal void ApplyTo(HttpRequestMessage request)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);
        }
    }
}
