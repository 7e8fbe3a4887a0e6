/*
 * COM contract: the caller sets the declarant's siret and names, then lists BPIJ for a Sirets
 * string and date range, or downloads a file by token.
 */
using System;
using System.Runtime.InteropServices;

namespace PmePaieEdiHelper.ComModels.EdiHelper
{
    using Bpij;

    [Guid("58DD52E9-6DA2-4738-98F2-2AEDF2E16924")]
    [ComVisible(true)]
    public interface IBpijHelper
    {
        string SiretDeclarant { get; set; }
        string NomDeclarant { get; set; }
        string PrenomDeclarant { get; set; }
        IBpijResponse GetListBpij(string Sirets, DateTime StartDate, DateTime EndDate);
        string DownloadFile(string FileToken);
    }
}
