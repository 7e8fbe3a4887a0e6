/*
 * Declarant part of a listing response, filled in by deserialization. The interface returns the
 * same declares array, typed as IBpijDeclare.
 */
using PmePaieEdiHelper.ComModels.EdiHelper.Bpij;

namespace PmePaieEdiHelper.Models.EdiHelper.Bpij
{
    internal class BpijDeclarant : IBpijDeclarant
    {
        public string siret { get; set; }

        public BpijDeclare[] declares { get; set; }

        string IBpijDeclarant.siret => this.siret;

        IBpijDeclare[] IBpijDeclarant.Declares => this.declares;
    }
}
