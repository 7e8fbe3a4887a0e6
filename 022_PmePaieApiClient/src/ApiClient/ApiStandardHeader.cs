using System.Net;
using System.Net.Http;

namespace PmePaieApiClient.ApiClient
{
    /// <summary>
    /// Headers sent with one request. A header whose value is null is not sent.
    /// </summary>
    public class ApiStandardHeader
    {
        private readonly WebHeaderCollection _headers = new WebHeaderCollection();

        public void AddHeader(HttpRequestHeader header, string value)
        {
            if (value != null)
                _headers.Add(header, value);
        }

        public void AddHeader(string name, string value)
        {
            if (value != null)
                _headers.Add(name, value);
        }

        internal void ApplyTo(HttpRequestMessage request)
        {
            foreach (string name in _headers.AllKeys)
                request.Headers.TryAddWithoutValidation(name, _headers[name]);
        }
    }
}
