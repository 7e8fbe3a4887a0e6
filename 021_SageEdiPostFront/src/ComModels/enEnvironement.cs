/*
 * Five target environments numbered 0 to 4 in order; Dev is the default.
 */
using System.Runtime.InteropServices;

namespace Sage.EdiPostFront.ComModels
{
    [Guid("565CDA01-D552-45AC-BD2B-1A09B70C9048")]
    [ComVisible(true)]
    public enum enEnvironement
    {
        Dev, 
        PreProd, 
        Prod, 
        Qa, 
        Localhost,
    }
}
