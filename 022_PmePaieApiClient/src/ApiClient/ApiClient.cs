/*
 * Sends synchronous GET requests to the payroll REST services and returns the response text. Each
 * call clears the last status and message, adds the bearer token and then the optional headers,
 * and records the status and error text before any exception leaves, so a COM caller can read them
 * after catching.
 */
using System;
using System.Net.Http;
using PmePaieApiClient.COMModels;

namespace PmePaieApiClient.ApiClient
{
    /// <summary>
    /// REST client of the payroll data services. Calls are synchronous; a failed call records its
    /// status and message before it throws.
    /// </summary>
    public class ApiClient : IAPIClient
    {
        /// <summary>
        /// One client is shared by every instance.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();

        private readonly AuthorizationExternalBearerToken _authorization;

        public int LastHttpCode { get; private set; }

        public string LastHttpErrorMessage { get; private set; }

        public ApiClient(AuthorizationExternalBearerToken authorization)
        {
            _authorization = authorization;
        }

        public string Get(string url, ApiStandardHeader headers)
        {
            // Reset so a success does not report the previous call's failure.
            LastHttpCode = 0;
            LastHttpErrorMessage = string.Empty;
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                _authorization.ApplyTo(request);
                headers?.ApplyTo(request);
                HttpResponseMessage response;
                try
                {
                    response = _httpClient.SendAsync(request).Result;
                }
                catch (AggregateException e)
                {
                    // No answer at all: the message of the connection failure is kept.
                    LastHttpErrorMessage = e.InnerException?.Message ?? e.Message;
                    // LastHttpCode stays 0 here, since no response arrived.
                    throw;
                }
                using (response)
                {
                    LastHttpCode = (int)response.StatusCode;
                    string content = response.Content.ReadAsStringAsync().Result;
                    if (!response.IsSuccessStatusCode)
                    {
                        // The error body is preferred; a 404 with an empty body keeps the reason
                        // phrase instead.
                        LastHttpErrorMessage = string.IsNullOrEmpty(content) ? response.ReasonPhrase : content;
                        // Throws HttpRequestException only after both fields are set.
                        response.EnsureSuccessStatusCode();
                    }
                    return content;
                }
            }
        }
    }
}
