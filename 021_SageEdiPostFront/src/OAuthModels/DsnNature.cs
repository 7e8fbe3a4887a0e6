/*
 * Four natures numbered 0 to 3; DsnFilter gives the same names the bits 1, 2, 4 and 8.
 */
using System.Runtime.InteropServices;

namespace Sage.EdiPostFront.OAuthModels
{
    [Guid("B8D0F2AC-4BAB-4E89-8994-29899F7408A9")]
    [ComVisible(true)]
    public enum DsnNature
    {
        Monthly = 0,
        WorkStopping = 1,
        EndOfContract = 2,
        BackToWork = 3
    }
}
