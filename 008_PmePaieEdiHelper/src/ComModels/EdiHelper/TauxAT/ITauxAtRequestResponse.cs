/*
 * Answer to a TauxAT request: the parameters that were sent and the ticketId issued for them.
 */
using System.Runtime.InteropServices;

namespace PmePaieEdiHelper.ComModels.EdiHelper.TauxAT
{
    [Guid("03D475AD-AD2B-418A-9C53-C2019091065F")]
    [ComVisible(true)]
    public interface ITauxAtRequestResponse
    {
        ITauxAtQueryParameters Parameters { get; }
        string ticketId { get; }
    }
}
