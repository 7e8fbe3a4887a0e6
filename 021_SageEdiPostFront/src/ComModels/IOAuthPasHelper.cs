/*
 * COM interface for CRM calls: RequestCrm takes a Siret and answers with a response holding a
 * CrmID; GetCrm takes a CrmId string and answers with a result response.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Sage.EdiPostFront.ComModels.Pas.PasRequest;
using Sage.EdiPostFront.ComModels.Pas.PasResultCrm;

namespace Sage.EdiPostFront.ComModels
{
    [ComVisible(true)]
    [Guid("2D70C732-4A9D-4C34-AC62-9051EBE6DA0E")]
    public interface IOAuthPasHelper
    {
        IPasRequestResponse RequestCrm(string Siret);

        IPasResultResponse GetCrm(string CrmId);
    }
}
