/*
 * Read-only Siret that both the request and the result responses expose through their Parameters
 * property.
 */
using System.Runtime.InteropServices;
using Sage.EdiPostFront.ComModels.Pas.PasRequest;
using Sage.EdiPostFront.ComModels.Pas.PasResultCrm;

namespace Sage.EdiPostFront.ComModels.Pas
{
    [ComVisible(true)]
    [Guid("F7B99C6F-6855-46ED-BEEE-EC262C3F3E5C")]
    public interface IPasQueryParameters
    {
        string Siret
        {
            get;
        }
    }
}
