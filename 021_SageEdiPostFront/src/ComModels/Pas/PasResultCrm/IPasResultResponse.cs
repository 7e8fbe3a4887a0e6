/*
 * Read-only answer to a CRM result query: parameters, CrmID, a Running or Done status, and a Count
 * beside the Data array of IPasResultCrm.
 */
using System.Runtime.InteropServices;
using Sage.EdiPostFront.PasModel.PasResultCrm;

namespace Sage.EdiPostFront.ComModels.Pas.PasResultCrm
{
    [ComVisible(true)]
    [Guid("C22D94EE-3C35-4780-AAB1-DF85B16DC11C")]
    public interface IPasResultResponse
    {
        IPasQueryParameters Parameters
        {
            get;
        }

        PasResultStatus Status
        {
            get;
        }

        string CrmID
        {
            get;
        }

        int Count
        {
            get;
        }

        IPasResultCrm[] Data
        {
            get;
        }
    }
}
