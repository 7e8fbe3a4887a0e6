/*
 * One result entry of a rate query, filled by JSON deserialization. Its text fields stay strings,
 * and DatePublication is not parsed here. Resultat and Compression are enum values read as
 * delivered, and FileName and FileContent carry the file returned with the entry. The explicit
 * interface members only read the same values for COM callers.
 */
using PmePaieEdiHelper.ComModels.EdiHelper.TauxAT;

namespace PmePaieEdiHelper.Models.EdiHelper.TauxAT
{
    internal class TauxAtResultTicket : ITauxAtResultTicket
    {
        public string IdEnvoi { get; set; }

        public string DatePublication { get; set; }

        public string Regime { get; set; }

        public string Fraction { get; set; }

        public CrmResultatTauxAT Resultat { get; set; }

        public CrmCompressionTauxAT Compression { get; set; }

        public string FileName { get; set; }

        public string FileContent { get; set; }

        string ITauxAtResultTicket.IdEnvoi => this.IdEnvoi;

        string ITauxAtResultTicket.DatePublication => this.DatePublication;

        string ITauxAtResultTicket.Regime => this.Regime;

        string ITauxAtResultTicket.Fraction => this.Fraction;

        CrmResultatTauxAT ITauxAtResultTicket.Resultat => this.Resultat;

        CrmCompressionTauxAT ITauxAtResultTicket.Compression => this.Compression;

        string ITauxAtResultTicket.FileName => this.FileName;

        string ITauxAtResultTicket.FileContent => this.FileContent;
    }
}
