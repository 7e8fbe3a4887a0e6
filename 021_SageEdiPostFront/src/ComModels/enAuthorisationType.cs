/*
 * Four ways to authenticate, numbered 0 to 3 in order; SageIDOAUth is 0 and the default.
 */
using System.Runtime.InteropServices;

namespace Sage.EdiPostFront.ComModels
{
    [Guid("F4BCF741-0604-438E-BC10-27AEF41E80B8")]
    [ComVisible(true)]
    public enum enAuthorisationType
    {
        SageIDOAUth,
        CloudIDOAUthStd,
        CloudIDOAUthSage,
        PlatformCertificate
    }
}
