/*
 * Query parameters echoed back in rate service responses, read-only through the interface.
 */
using PmePaieEdiHelper.ComModels.EdiHelper.TauxAT;

namespace PmePaieEdiHelper.Models.EdiHelper.TauxAT
{
    internal class TauxAtQueryParameters : ITauxAtQueryParameters
    {
        public string Siret { get; set; }

        string ITauxAtQueryParameters.Siret => this.Siret;
    }
}
