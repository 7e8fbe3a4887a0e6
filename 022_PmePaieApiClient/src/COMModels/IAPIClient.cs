using System.Runtime.InteropServices;
using PmePaieApiClient.ApiClient;

namespace PmePaieApiClient.COMModels
{
    /// <summary>
    /// COM view of the payroll REST client: a GET that returns the response text, and the status
    /// and message of the last failed call.
    /// </summary>
    [ComVisible(true)]
    public interface IAPIClient
    {
        /// <summary>
        /// Throws HttpRequestException (or an AggregateException around it) on failure, after
        /// LastHttpCode and LastHttpErrorMessage are set.
        /// </summary>
        string Get(string url, ApiStandardHeader headers);

        int LastHttpCode { get; }

        string LastHttpErrorMessage { get; }
    }
}
