/*
 * Statuses numbered 0 to 3; the same names in DsnFilter carry bits 16, 32, 64 and 128.
 */
using System.Runtime.InteropServices;

namespace Sage.EdiPostFront.OAuthModels
{
    [Guid("2D947641-9280-4B03-9220-04D0E2D9ABF7")]
    [ComVisible(true)]
    public enum DsnStatus
    {
        InProgress = 0,
        Faithful = 1,
        Accepted = 2,
        Rejected = 3
    }
}
