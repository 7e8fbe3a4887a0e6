/*
 * Fiscal declaration types: DeclarationFiscal adds a campaign, version strings, a declaration
 * period and a recipient list to Declaration. Six concrete classes derive from it, and five add
 * nothing, so only their type tells them apart.
 */
using System.Collections.Generic;

namespace Sage.Edi.Declarations.Data.Fiscal
{
    public abstract class DeclarationFiscal : Common.Declaration
    {
        public string Campagne { get; set; }
        public string VersionEdifact { get; set; }
        public string AXVersion { get; set; }
        public string ProcessVersion { get; set; }
        public Common.Periode PeriodeDeclaration { get; set; }
        public IList<Common.Destinataire> Destinataires { get; set; }
    }

    public class EdiDsi : DeclarationFiscal
    {
    }

    public class EdiIR : DeclarationFiscal
    {
    }

    public class EdiPaiement : DeclarationFiscal
    {
    }

    public class EdiRequete : DeclarationFiscal
    {
    }

    public class EdiTdfc : DeclarationFiscal
    {
    }

    public class EdiTva : DeclarationFiscal
    {
        public string JourTva { get; set; }
    }
}
