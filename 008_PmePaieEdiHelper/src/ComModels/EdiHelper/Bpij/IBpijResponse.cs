/*
 * COM-visible page of a BPIJ listing: the declarant data plus currentPage and countPage for paging
 * through results.
 */
using System.Runtime.InteropServices;

namespace PmePaieEdiHelper.ComModels.EdiHelper.Bpij
{
    [Guid("AE6D6921-6C33-4BFD-A318-936578FD97AE")]
    [ComVisible(true)]
    public interface IBpijResponse
    {
        IBpijDeclarant declarant { get; }
        int currentPage { get; }
        int countPage { get; }
    }
}
