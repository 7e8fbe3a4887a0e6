/*
 * COM contract with two calls: RequestCrm submits a siret and returns a ticket, and GetCrm fetches
 * results by id.
 */
using System.Runtime.InteropServices;

namespace PmePaieEdiHelper.ComModels.EdiHelper
{
    using TauxAT;

    [Guid("0B2E092B-644D-442F-B9C2-C819974953CD")]
    [ComVisible(true)]
    public interface ITauxATHelper
    {
        ITauxAtRequestResponse RequestCrm(string Siret);
        ITauxAtResultResponse GetCrm(string CrmId);
    }
}
