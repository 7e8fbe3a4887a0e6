/*
 * COM entry point exposing the environment, the last error message and HTTP code, a settable API
 * client, and the TauxAT and BPIJ helpers.
 */
using System.Runtime.InteropServices;
using PmePaieApiClient.COMModels;

namespace PmePaieEdiHelper.ComModels.EdiHelper
{
    [Guid("C6E32C56-011D-43C4-AC2D-B98267F70C74")]
    [ComVisible(true)]
    public interface IEdiHelperManager
    {
        EnEnvironement Environement { get; }
        string LastErrorMessage { get; }
        int LastHttpErrorCode { get; }
        IAPIClient ApiClient { get; set; }
        ITauxATHelper TauxATHelper { get; }
        IBpijHelper BpijHelper { get; }
    }
}
