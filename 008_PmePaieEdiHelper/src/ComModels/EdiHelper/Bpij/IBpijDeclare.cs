/*
 * COM-visible, read-only result for one siret: an OK or KO status, a message, and the BPIJ items
 * listed for it.
 */
using System;
using System.Runtime.InteropServices;

namespace PmePaieEdiHelper.ComModels.EdiHelper.Bpij
{
    [Guid("64FC755E-762F-4963-BF6A-DF14FFCFE4CE")]
    [ComVisible(true)]
    public interface IBpijDeclare
    {
        
        string siret { get; }
        BpijDeclareStatus status { get; }
        string message { get; }
        IBpijItem[] bpijItems { get; }
    }
}
