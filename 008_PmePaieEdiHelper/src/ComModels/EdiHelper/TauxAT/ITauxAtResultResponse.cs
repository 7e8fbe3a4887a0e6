/*
 * TauxAT result for one ticket: its parameters, a running or done status, a count, and the result
 * tickets in Data.
 */
using System.Runtime.InteropServices;

namespace PmePaieEdiHelper.ComModels.EdiHelper.TauxAT
{
    [Guid("18FF27E2-B460-4F84-A31D-BC7DE39F889C")]
    [ComVisible(true)]
    public interface ITauxAtResultResponse
    {
        string ticketId { get; }
        ITauxAtQueryParameters parameters { get; }
        ResultStatusTauxAT Status { get; }
        int Count { get; }
        ITauxAtResultTicket[] Data { get; }
    }
}
