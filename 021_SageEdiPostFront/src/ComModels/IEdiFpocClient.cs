/*
 * COM interface with one lookup returning IFpoc records for a siren; the manager exposes it as
 * EdiFpocClient.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Sage.EdiPostFront.ComModels;

namespace Sage.EdiPostFront.ComModels
{
    [ComVisible(true)]
    [Guid("D5EC25BF-D15D-498C-BDFB-97BAECF36758")]
    public interface IEdiFpocClient
    {
        IFpoc[] GetLastsForSiren(string siren);
    }
}
