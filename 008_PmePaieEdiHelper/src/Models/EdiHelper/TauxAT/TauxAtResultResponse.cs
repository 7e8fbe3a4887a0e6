/*
 * Reply to GetCrm for one ticket: the ticket with its parameters, a status, a count and the result
 * entries. It is filled by JSON deserialization in WebServiceHelper, and the interface hands out
 * the same Data array typed as ITauxAtResultTicket.
 */
using PmePaieEdiHelper.ComModels.EdiHelper.TauxAT;

namespace PmePaieEdiHelper.Models.EdiHelper.TauxAT
{
    internal class TauxAtResultResponse : ITauxAtResultResponse
    {
        public string ticketId { get; set; }

        public TauxAtQueryParameters parameters { get; set; }

        public ResultStatusTauxAT Status { get; set; }

        /// <summary>
        /// Count is taken as sent and is not checked against the length of Data.
        /// </summary>
        public int Count { get; set; }

        public TauxAtResultTicket[] Data { get; set; }

        string ITauxAtResultResponse.ticketId => this.ticketId;

        ITauxAtQueryParameters ITauxAtResultResponse.parameters => this.parameters;

        ResultStatusTauxAT ITauxAtResultResponse.Status => this.Status;

        int ITauxAtResultResponse.Count => this.Count;

        ITauxAtResultTicket[] ITauxAtResultResponse.Data => this.Data;
    }
}
