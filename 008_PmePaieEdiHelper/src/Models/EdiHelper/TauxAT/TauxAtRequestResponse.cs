/*
 * Reply to RequestCrm. Its ticketId is the value later passed to GetCrm, and Parameters echoes the
 * query.
 */
using PmePaieEdiHelper.ComModels.EdiHelper.TauxAT;

namespace PmePaieEdiHelper.Models.EdiHelper.TauxAT
{
    internal class TauxAtRequestResponse : ITauxAtRequestResponse
    {
        public string ticketId { get; set; }

        public TauxAtQueryParameters Parameters { get; set; }

        ITauxAtQueryParameters ITauxAtRequestResponse.Parameters => this.Parameters;

        string ITauxAtRequestResponse.ticketId => this.ticketId;
    }
}
