/*
 * One TauxAT result entry exposed to COM: send id, publication date as a string, regime, fraction,
 * availability, compression, and the file's name and content as strings.
 */
using System.Runtime.InteropServices;

namespace PmePaieEdiHelper.ComModels.EdiHelper.TauxAT
{
    [Guid("0548A901-AADC-4D47-8927-66AB2463AE8A")]
    [ComVisible(true)]
    public interface ITauxAtResultTicket
    {
        string IdEnvoi { get; }
        string DatePublication { get; }
        string Regime { get; }
        string Fraction { get; }
        CrmResultatTauxAT Resultat { get; }
        CrmCompressionTauxAT Compression { get; }


        string FileName { get; }
        string FileContent { get; }
    }
}
