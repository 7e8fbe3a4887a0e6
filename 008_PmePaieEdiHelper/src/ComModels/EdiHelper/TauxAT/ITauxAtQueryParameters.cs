/*
 * COM-visible query parameters of a TauxAT request, holding only the siret.
 */
using System.Runtime.InteropServices;

namespace PmePaieEdiHelper.ComModels.EdiHelper.TauxAT
{
    [Guid("6C2CADEF-2945-466A-AE91-29A19B62AB76")]
    [ComVisible(true)]
    public interface ITauxAtQueryParameters
    {
        string Siret { get; }
    }
}
