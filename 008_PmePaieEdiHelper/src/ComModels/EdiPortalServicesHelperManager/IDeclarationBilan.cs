using System;
using System.Runtime.InteropServices;

namespace PmePaieEdiHelper.ComModels.EdiPortalServicesHelperManager
{
    /// <summary>
    /// Read-only view of the merged JSON and the latest stamp, which is MinValue until a stamped
    /// report is added.
    /// COM-visible result of a status query; the GUID must stay fixed for registered clients.
    /// </summary>
    [Guid("1EAEDCD8-147C-455A-AE06-743FEDDD9811")]
    [ComVisible(true)]
    public interface IDeclarationBilan
    {
        string Bilan { get; }

        DateTime LastModificationDateTime { get; }
    }
}
