/*
 * Read-only answer to a CRM request, holding the query parameters and a CrmID string.
 */
using System.Runtime.InteropServices;
using Sage.EdiPostFront.ComModels.Pas;

namespace Sage.EdiPostFront.ComModels.Pas.PasRequest
{
    [ComVisible(true)]
    [Guid("B749C395-A6B9-4391-AE32-284A73D03B36")]
    public interface IPasRequestResponse
    {
        IPasQueryParameters Parameters
        {
            get;
        }

        string CrmID
        {
            get;
        }
    }
}
