/*
 * Holds the query parameters and CrmID of a request response, and exposes them through
 * IPasRequestResponse with the parameters seen as IPasQueryParameters.
 */
using Sage.EdiPostFront.ComModels.Pas;
using Sage.EdiPostFront.ComModels.Pas.PasRequest;

namespace Sage.EdiPostFront.PasModels.PasRequest
{
    public class PasRequestResponse : IPasRequestResponse
    {
        public PasQueryParameters Parameters { get; set; }

        public string CrmID { get; set; }

        IPasQueryParameters IPasRequestResponse.Parameters => Parameters;
        string IPasRequestResponse.CrmID => CrmID;
    }
}
